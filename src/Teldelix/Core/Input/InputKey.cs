/*
 * Holds one key code and its press and release subscribers. InputManager polls the key each frame
 * and calls TriggerPressed and TriggerReleased.
 */
using UnityEngine;

namespace Teldelix.Core.Input
{
	public class InputKey {
	
		/// <summary>
		/// Scene is the default scope, so flushing the Scene scope removes the key; a Global flush
		/// removes every key.
		/// </summary>
		public InputManager.InputScope scope = InputManager.InputScope.Scene;
		
		public KeyCode key;
		public event InputKeyCallback Pressed;
		public event InputKeyCallback Released;
	
		public InputKey(KeyCode keyCode) {
			key = keyCode;
		}
		
		public void Dispose() {
			Clear();
		}
		
		public void TriggerPressed() {
			if(Pressed != null) {
				Pressed(this);
			}
		}

		public void TriggerReleased() {
			if(Released != null) {
				Released(this);
			}
		}
		
		public void Clear() {
			Pressed = null;
			Released = null;
		}
		
		public delegate void InputKeyCallback(InputKey inputKey);
	}
}
