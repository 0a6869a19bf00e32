using System;
using UnityEngine;

namespace Teldelix.Core.Input
{
	/// <summary>
	/// One collider watched for touches: InputManager presses it when a touch begins over it,
	/// releases it when that touch ends over it and cancels it when the touch ends elsewhere.
	/// </summary>
	public class InputColliderTouch : IDisposable {
		
		public delegate void InputColliderTouchCallback();
		
		public event InputColliderTouchCallback Pressed;
		public event InputColliderTouchCallback Released;
		public event InputColliderTouchCallback Cancelled;
		
		private Collider _targetCollider;
		private bool _isDown;
		private int _touchIndex;
		
		public InputColliderTouch(Collider collider) {
			_targetCollider = collider;
		}
		
		public Collider TargetCollider { get { return _targetCollider; } }
		public bool IsDown { get { return _isDown; } }
		public int TouchIndex { get { return _touchIndex; } }
		
		/// <summary>
		/// Only a live, enabled collider on an active object can be hit.
		/// </summary>
		public bool IsActive {
			get { return _targetCollider != null && _targetCollider.enabled && _targetCollider.gameObject.activeInHierarchy; }
		}
		
		public void TriggerPressed(int touchIndex) {
			_isDown = true;
			_touchIndex = touchIndex;
			if(Pressed != null) {
				Pressed();
			}
		}
		
		public void TriggerReleased() {
			_isDown = false;
			if(Released != null) {
				Released();
			}
		}
		
		public void TriggerCancelled() {
			_isDown = false;
			if(Cancelled != null) {
				Cancelled();
			}
		}
		
		public void Dispose() {
			Pressed = null;
			Released = null;
			Cancelled = null;
			_isDown = false;
			_targetCollider = null;
		}
	}
}
