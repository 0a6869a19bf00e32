using System;
using UnityEngine;

namespace Teldelix.Core.Input
{
	/// <summary>
	/// Registers its object's collider with InputManager, seen through the camera above it, and
	/// reports a touch released on it.
	/// </summary>
	public class InputColliderTouchButton : BaseBehaviour {
		
		public event Action<InputColliderTouchButton> Released;
		
		private InputColliderTouch _touch;
		
		protected override void OnBehaviourStart() {
			Camera targetCamera = UnityHelper.FindCameraUpTree(gameObject);
			_touch = InputManager.AddCollider(collider, targetCamera != null ? targetCamera : Camera.main, OnInputReleased);
		}
		
		protected override void OnBehaviourDestroy() {
			InputManager.RemoveCollider(_touch);
		}
		
		private void OnInputReleased() {
			if(Released != null) {
				Released(this);
			}
		}
	}
}
