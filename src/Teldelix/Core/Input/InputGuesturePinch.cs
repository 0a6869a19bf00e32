/*
 * Pinch gesture over the listed fingers. It starts when all of them are down. While they stay down
 * it reports their center, their mean distance from that center as length, and the change in
 * length per frame as delta. Lifting any finger stops it.
 */
using UnityEngine;

namespace Teldelix.Core.Input
{
	public class InputGuesturePinch : InputGuesture {
		
		#region PUBLIC ============================================
		
		public Vector3 center 	= new Vector3();
		public float length				= 0f;
		public float delta				= 0f;
		
		public InputGuesturePinch(int[] fingerIndices) {
			_fingerIndices = fingerIndices;
			_currentPositions = new Vector3[_fingerIndices.Length];
		}
		#endregion
		
		#region INTERNAL ==========================================
		
		private int[] 			_fingerIndices;
		private float			_previousLength;
		private Vector3[] 		_currentPositions;
		
		protected override void ProcessIdle() {
			base.ProcessIdle();
			
			bool isDown = true;
			
			for(int i = 0; i < _fingerIndices.Length; ++i) {
				if(InputHelper.IsTapDown(_fingerIndices[i])) {
					InputHelper.GetTapPosition(ref _currentPositions[i], _fingerIndices[i]);
				} else {
					isDown = false;
					break;
				}
			}
			
			if(isDown) {
				Start();
			}
		}
		
		protected override void ProcessStarted() {
			base.ProcessStarted();
			
			bool isDown = true;
			
			for(int i = 0; i < _fingerIndices.Length; ++i) {
				if(InputHelper.IsTapDown(_fingerIndices[i])) {
					InputHelper.GetTapPosition(ref _currentPositions[i], _fingerIndices[i]);
				} else {
					isDown = false;
					break;
				}
			}
			
			if(isDown) {
				Update();
			} else {
				Stop();
			}
		}
		
		protected override void Start() {
			// Started subscribers run before the length is computed. Delta is then set to 0, so
			// the first reading counts as no change.
			base.Start();
			ProcessLength();
			_previousLength = length;
			delta = 0f;
		}
		
		protected override void Update() {
			ProcessLength();
			base.Update();
		}
		
		/// <summary>
		/// Example: fingers at (0,0) and (100,0) give center (50,0) and length 50. Spreading them
		/// to (0,0) and (200,0) gives center (100,0), length 100 and delta 50.
		/// </summary>
		protected void ProcessLength() {			
			
			int i;
			int count = _fingerIndices.Length;
			center = Vector3.zero;
			for(i = 0; i < count; ++i) {
				center += _currentPositions[i];
			}
			center /= count;
			
			_previousLength = length;
			length = 0;
			for(i = 0; i < count; ++i) {
				length += Vector3.Distance(_currentPositions[i], center);
			}
			length /= count;
			delta	= length - _previousLength;
		}
		#endregion
	}
}
