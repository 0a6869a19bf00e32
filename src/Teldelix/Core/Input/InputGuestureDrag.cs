/*
 * Multi-finger drag gesture. It starts once every listed finger is down and their averaged
 * position lies inside the given area. Until any finger lifts, it reports that average as position
 * and its change per frame as delta.
 */
using UnityEngine;

namespace Teldelix.Core.Input
{
	public class InputGuestureDrag : InputGuesture {
		
		#region PUBLIC ============================================
		
		public Vector3 	position 	= new Vector3();
		public Vector3 	delta		= new Vector3();
		
		/// <summary>
		/// fingerIndices are positions in the current touches array, not finger ids. The array must
		/// not be empty, because positions are averaged over its length.
		/// </summary>
		public InputGuestureDrag(int[] fingerIndices, Rect area) {
			_fingerIndices = fingerIndices;
			_area = area;
			_positions = new Vector3[_fingerIndices.Length];
		}
		#endregion
		
		#region INTERNAL ==========================================
		
		private Vector3 _previousPosition = new Vector3();
		
		private int[] 		_fingerIndices;
		private Rect		_area;
		
		private Vector3[] 	_positions;

		protected override void ProcessIdle() {
			base.ProcessIdle();
			
			bool isDown = true;
			
			for(int i = 0; i < _fingerIndices.Length; ++i) {
				if(InputHelper.IsTapDown(_fingerIndices[i])) {
					InputHelper.GetTapPosition(ref _positions[i], _fingerIndices[i]);
					ProcessPosition();
					isDown = _area.Contains(position);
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
					InputHelper.GetTapPosition(ref _positions[i], _fingerIndices[i]);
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
			base.Start();
			ProcessPosition();
			_previousPosition = position;
		}
		
		protected override void Update() {
			ProcessPosition();
			base.Update();
		}
		
		/// <summary>
		/// Averages the tracked positions and subtracts the previous average. Example: fingers at
		/// (100,200) and (300,400) give (200,300); moving both 10 to the right gives (210,300) and
		/// a delta of (10,0).
		/// </summary>
		protected void ProcessPosition() {
			
			_previousPosition = position;
			position = Vector3.zero;
			
			for(int i = 0; i < _fingerIndices.Length; ++i) {
				position += _positions[i];
			}	
			
			position /= _fingerIndices.Length;
			
			delta = position - _previousPosition;
		}
		#endregion
	}
}
