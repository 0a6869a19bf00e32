/*
 * Lets a collider be dragged along a straight track that runs from its starting local position to
 * that position plus Offset, and reports progress as a ratio from 0 to 1. Awake records the
 * origin, Start registers the collider with InputManager against a camera, and each frame while
 * the touch is down Update projects the finger onto the track, moves the transform and raises
 * Dragging. Pressing calls EventStart, and releasing or cancelling calls EventEnd. The lifecycle
 * overrides are sealed, so subclasses hook in through the OnTouchSlider methods.
 */
using UnityEngine;
using System;
using Teldelix.Core.Events;

namespace Teldelix.Core.Input
{
	public class InputColliderTouchSlider : BaseBehaviour {
	
		#region EVENTS ============================================
		#endregion ================================================
	
		#region EXPOSED ===========================================
		
		[SerializeField]
		private Camera _targetCamera;
		public Camera TargetCamera { get { return _targetCamera; } set { _targetCamera = value; } }
	
		[SerializeField]
		private Vector2 _offset;
		/// <summary>
		/// Track vector in the parent's local space; its length is the full travel, which is
		/// reached at ratio 1.
		/// </summary>
		public Vector2  Offset   { get { return _offset; } set { _offset = value; } }
		
		public event Action<float> Dragging;
		
		[NonSerialized]
		private float _ratio;
		/// <summary>
		/// Setting the ratio moves the transform directly and raises Dragging, as a drag does. For
		/// example, ratio 0.5 with offset (4,0) puts it 2 units right of the origin. It uses the
		/// origin recorded in Awake.
		/// </summary>
		public float Ratio { 
			get { return _ratio;  }
			set { 
				_ratio = value;
				_position.x = _origin.x + _ratio * _offset.x;
				_position.y = _origin.y + _ratio * _offset.y;
				_position.z = _origin.z;
				CachedTransform.localPosition = _position;
				if(Dragging != null) {
					Dragging(_ratio);
				}
			}
		}

		[SerializeField]
		private EventObjectData _eventStart;
		public EventObjectData EventStart {
			get {
				return _eventStart;
			}
			set {
				_eventStart = value;
			}
		}

		[SerializeField]
		private EventObjectData _eventEnd;
		public EventObjectData EventEnd {
			get {
				return _eventEnd;
			}
			set {
				_eventEnd = value;
			}
		}

		#endregion ================================================
	
		#region INTERNAL ==========================================

		[NonSerialized]
		private InputColliderTouch _touch;

		[NonSerialized]
		private Vector3 _origin;

		[NonSerialized]
		private Vector3 _position = new Vector3();
	
		[NonSerialized]
		private Vector3 _tempPosition = new Vector3();

		[NonSerialized]
		private Vector3 _tempOffset = new Vector3();
	
		#endregion ================================================
	
		#region MONOBEHAVIOUR =====================================

		protected sealed override void OnBehaviourAwake() 
		{		
			/* original position */ 
			_origin = CachedTransform.localPosition;

			/* on awake callback */
			OnTouchSliderAwake();
		}
	
		protected sealed override void OnBehaviourStart() 
		{
			/* check collider */
			if(collider == null) {
				// With no collider there is nothing to register, so the object is switched off and
				// SetInput never runs.
				gameObject.SetActive(false);
				return;
			}
			
			/* find camera */
			if(_targetCamera == null) {
				// Falls back to the nearest camera up the hierarchy and then to Camera.main, since
				// Camera.current is only set while rendering; both lookups may still leave it null.
				_targetCamera = UnityHelper.FindCameraUpTree(gameObject);
				_targetCamera = (_targetCamera == null) ? Camera.main : _targetCamera;
			}

			/* set touch callbacks */
			SetInput();
			
			/* on start callback */
			OnTouchSliderStart();
		}
	
		protected sealed override void OnBehaviourDestroy() 
		{
			/* clear touch callbacks */
			ClearInput();

			/* on destroy callback */
			OnTouchSliderDestroy();
		}

		/* primary events */
		protected virtual void OnTouchSliderAwake() {}
		protected virtual void OnTouchSliderStart() {}
		protected virtual void OnTouchSliderDestroy() {}
	
		/* input */
		protected virtual void SetInput() 
		{
			// The same handler serves release and cancel, so EventEnd fires however the touch
			// ends.
			_touch = InputManager.AddCollider(
				collider, _targetCamera, 
				OnInputPressed, OnInputReleased, OnInputReleased
			);
		}
		
		protected virtual void ClearInput() 
		{
			InputManager.RemoveCollider(_touch);
		}

		protected virtual void OnInputPressed()
		{
			if(_eventStart != null) {
				_eventStart.Call();
			}
		}
		
		protected virtual void OnInputReleased()
		{
			if(_eventEnd != null) {
				_eventEnd.Call();
			}
		}
		
		#endregion ================================================
		
		/* update */
		private void Update() {
			
			/* update position */
			if(_touch.IsDown) {
				
				/* calculate position */
				InputHelper.GetTapPosition(ref _position);
				// ScreenToWorldPoint reads z as the distance from the camera, so z is set to 0
				// first. The result's z is cleared again before the point is converted into the
				// parent's space, which requires a parent transform, and the original depth is
				// then restored.
				_position.z = 0f;
				_position = _targetCamera.ScreenToWorldPoint(_position);
				_position.z = 0f;
				_position = CachedTransform.parent.InverseTransformPoint(_position);
				_position.z = _origin.z;
				
				/* origin to orientation */
				_tempPosition.x = _position.x - _origin.x;
				_tempPosition.y = _position.y - _origin.y;
				_tempPosition.z = 0f;
				// Unit direction from the origin to the finger. Because the offset is also
				// normalised below, their dot product is the cosine of the angle between the
				// finger and the track.
				_tempPosition.Normalize();
				
				/* offset to orientation */
				_tempOffset.x = _offset.x;
				_tempOffset.y = _offset.y;
				_tempOffset.z = 0f;
				_tempOffset.Normalize();
				
				/* dot */
				float dot = Vector3.Dot(_tempOffset, _tempPosition);
				// The finger's distance from the origin is capped at the track length, so the
				// slider cannot pass the end.
				float distance = Mathf.Clamp(Vector3.Distance(_position, _origin), 0f, _offset.magnitude);
				
				Teldelix.Core.Math.Range xr = new Teldelix.Core.Math.Range(0f, _offset.x);
				Teldelix.Core.Math.Range yr = new Teldelix.Core.Math.Range(0f, _offset.y);
				
				// Projects the finger onto the track, then clamps each axis with a Range from zero
				// to that offset component. Example: origin (0,0), offset (4,0) and finger at
				// (3,3) give dot ≈ 0.707 and distance 4.24, which is capped to 4. That makes x ≈
				// 2.83 and y 0, so the ratio is ≈ 0.71 if the clamp leaves x unchanged.
				Vector2 temp = 
					new Vector2(xr.Clamp(_tempOffset.x * dot * distance), yr.Clamp(_tempOffset.y * dot * distance));
					
				_position.x = _origin.x + temp.x;
				_position.y = _origin.y + temp.y;
				// _ratio is written directly rather than through Ratio, so the position is applied
				// once here and Dragging fires below.
				_ratio = temp.magnitude / _offset.magnitude;
				CachedTransform.localPosition = _position;
				
				if(Dragging != null) {
					Dragging(_ratio);
				}
			}
		}
	}
}
