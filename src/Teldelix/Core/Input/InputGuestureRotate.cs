/*
 * Rotation gesture. It starts only when all listed fingers are down and physically far enough
 * apart. It then tracks, in degrees, the angle of the first finger around the fingers' center and
 * its signed change per frame, until a finger lifts.
 */
using UnityEngine;

namespace Teldelix.Core.Input
{
	public class InputGuestureRotate : InputGuesture {
		
		public Vector3 center 		= new Vector3();
		public float 			angleCurrent	= 0f;
		public float 			anglePrevious	= 0f;
		public float			angleDelta		= 0f;
		
		/// <summary>
		/// minPhysicalDistance is in inches. It is compared with the mean pixel gap between
		/// consecutive fingers divided by the screen dpi.
		/// </summary>
		public InputGuestureRotate(int[] fingers, float minPhysicalDistance) {
			
			this.fingers = fingers;
			this.minPhysicalDistance = minPhysicalDistance;
			
			positionsPrevious = new Vector3[fingers.Length];
			positionsCurrent = new Vector3[fingers.Length];
		}
		
		private float minPhysicalDistance;
		private int[] fingers;
		
		private Vector3[] positionsPrevious;
		private Vector3[] positionsCurrent;

		protected override void ProcessIdle() {
			base.ProcessIdle();
			
			int i;
			bool isDown = true;
			
			float distance = 0f;
			Vector3 d = new Vector3();
			
			for(i = 0; i < fingers.Length; ++i) {
				if(InputHelper.IsTapDown(fingers[i])) {
					InputHelper.GetTapPosition(ref positionsCurrent[i], fingers[i]);
				} else {
					isDown = false;
					break;
				}
			}
			
			if(isDown) {
				
				// Screen.dpi reports 0 when it cannot be determined, so 100 is assumed. Example:
				// two fingers 300 px apart at dpi 150 are 2 inches apart, which is enough to start
				// with a minimum of 1.
				float dpi = (Screen.dpi == 0f) ? 100f : Screen.dpi;
				
				for(i = 1; i < fingers.Length; ++i) {
					d.x = (positionsCurrent[i].x - positionsCurrent[i - 1].x) / dpi;
					d.y = (positionsCurrent[i].y - positionsCurrent[i - 1].y) / dpi;
					distance += d.magnitude;
				}
				distance /= (fingers.Length - 1);
				
				if(distance < minPhysicalDistance) {
					isDown = false;
				}
			}
			
			if(isDown) {
				Start();
			}
		}
		
		protected override void ProcessStarted() {
			base.ProcessStarted();
			
			int i;
			bool isDown = true;
			
			for(i = 0; i < fingers.Length; ++i) {
				// Keeps the last frame's positions before the new ones are read.
				positionsPrevious[i] = positionsCurrent[i];
			}
			
			for(i = 0; i < fingers.Length; ++i) {
				if(InputHelper.IsTapDown(fingers[i])) {
					InputHelper.GetTapPosition(ref positionsCurrent[i], fingers[i]);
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
			ProcessAngle();
		}
		
		protected override void Update() {
			ProcessAngle();
			base.Update();
		}
		
		protected void ProcessAngle() {
			
			center = Vector3.zero;
			
			for(int i = 0; i < fingers.Length; ++i) {
				center += positionsCurrent[i];
			}	
			
			center /= fingers.Length;
			
			anglePrevious = angleCurrent;
			// Touch coordinates grow upward, so positive angles run counterclockwise. DeltaAngle
			// takes the shortest signed difference, so going from 170 to -170 gives 20, not -340.
			angleCurrent = Mathf.Atan2(positionsCurrent[0].y - center.y, positionsCurrent[0].x - center.x) / Mathf.PI * 180f;
			angleDelta = Mathf.DeltaAngle(anglePrevious, angleCurrent);
		}
	}
}
