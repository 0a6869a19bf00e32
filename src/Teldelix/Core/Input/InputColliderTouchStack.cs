/*
 * Groups the touch colliders registered against one camera and caches that camera's depth so
 * stacks can be ordered. InputManager keeps one stack per camera, sorts them with Compare and
 * raycasts them in that order. Add reuses the entry for a collider that is already present. After
 * Dispose the stack is empty, and Add, Find and the TargetCamera setter do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Teldelix.Core.Input
{
	public class InputColliderTouchStack : IDisposable {
	
		private readonly List<InputColliderTouch> _colliders = new List<InputColliderTouch>();
	
		#region PROPERTIES ========================================
		
		private bool _isActive;
		private float _cameraDepth;
		private Camera _targetCamera;
		
		/// <summary>
		/// Returns null for an out-of-range index instead of throwing.
		/// </summary>
		public InputColliderTouch this[int index] {
			get {
				if(index < 0 || index >= _colliders.Count) return null;
				return _colliders[index];
			}
		}
		
		public int Count { get { return _colliders.Count; } }
		
		public bool IsActive { get { return _isActive; } set { _isActive = value; } }
		public float CameraDepth { get { return _cameraDepth; } }
		public Camera TargetCamera {
			get { 
				return _targetCamera; 
			}
			set {  
				if(_disposed) return;
				_targetCamera = value;
				// The cached depth is read from the new camera, so the value must not be null.
				_cameraDepth = _targetCamera.depth;
			}
		}
		#endregion
	
		#region PUBLIC ============================================
		
		/// <summary>
		/// Requires a non-null camera, whose depth is read immediately; new stacks start active.
		/// </summary>
		public InputColliderTouchStack(Camera camera) {
			_colliders = new List<InputColliderTouch>();
			_targetCamera = camera;
			_cameraDepth = camera.depth;
			_isActive = true;
		}
		
		public InputColliderTouch Add(Collider collider,
			InputColliderTouch.InputColliderTouchCallback pressedCallback,
			InputColliderTouch.InputColliderTouchCallback releasedCallback,
			InputColliderTouch.InputColliderTouchCallback cancelledCallback) {
			
			if(_disposed) return null;	
			
			InputColliderTouch touchCollider = Find(collider);
			if(touchCollider == null) {
				touchCollider = new InputColliderTouch(collider);
				_colliders.Add(touchCollider);
			}
			
			if(pressedCallback != null) {
				// Removing the handler before adding it stops a repeated Add with the same handler
				// from subscribing it twice.
				touchCollider.Pressed -= pressedCallback;
				touchCollider.Pressed += pressedCallback;
			}
		
			if(releasedCallback != null) {
				touchCollider.Released -= releasedCallback;
				touchCollider.Released += releasedCallback;
			}
			
			if(cancelledCallback != null) {
				touchCollider.Cancelled -= cancelledCallback;
				touchCollider.Cancelled += cancelledCallback;
			}
			
			return touchCollider;
		}
		
		/// <summary>
		/// Takes the entry out of the list without disposing it.
		/// </summary>
		public void Remove(InputColliderTouch touchCollider) {	
			_colliders.Remove(touchCollider);
		}
		
		public void Remove(Collider collider) {
			InputColliderTouch touchCollider = Find(collider);
			if(touchCollider != null) {
				 _colliders.Remove(touchCollider);
			}
		}
		
		public bool Contains(InputColliderTouch collider) {
			return _colliders.Contains(collider);
		}
		
		public InputColliderTouch Find(Collider collider) {
			if(_disposed) return null;
			
			InputColliderTouch result = null;
			for(int i = 0; i < _colliders.Count; ++i) { 
				if(_colliders[i].TargetCollider == collider) {
					result = _colliders[i];
					break;
				}
			}
			
			return result;
		}
		
		public void Flush() {
			
			if(_disposed) return;
			
			for(int i = 0; i < _colliders.Count; ++i) {
				_colliders[i].Dispose();
				_colliders[i] = null;
			}
			_colliders.Clear();
		}
		
		#endregion
	
		#region IDISPOSABLE =======================================
		
		private bool _disposed;
		public void Dispose() {
			
			if(_disposed) return;
			
			Flush();	
			
			_targetCamera = null;
			_colliders.Clear();
			
			_disposed = true;
		}
		#endregion
		
		#region STATIC ============================================
		
		/// <summary>
		/// Puts higher camera depth first and treats depths within 0.0001 as equal. Example: depths
		/// 2 and 1 give a diff of 1, so the result is -1 and the depth-2 stack sorts ahead.
		/// InputManager stops at the first stack with a hit, so that camera wins.
		/// </summary>
		public static int Compare(InputColliderTouchStack a, InputColliderTouchStack b) {
			
			float diff = a._cameraDepth - b._cameraDepth;
			
			int result = 0;
			if(diff > 0.0001f) {
				result = -1;	
			} else if(diff < -0.0001f) {
				result = 1;
			}
			
			return result;
		}
		#endregion
	}
}
