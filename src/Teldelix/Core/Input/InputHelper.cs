/*
 * Thin reads of UnityEngine.Input touches by their position in the touches array, not by finger
 * id. When fewer touches exist, the ref overloads leave the value unchanged, the returning ones
 * give zero and the tests give false.
 */
using UnityEngine;

namespace Teldelix.Core.Input
{
	public static class InputHelper {
		
		public static void GetTapPosition(ref Vector3 mousePosition) {
			GetTapPosition(ref mousePosition, 0);
		}
		
		public static void GetTapPosition(ref Vector3 mousePosition, int index) {
			if(UnityEngine.Input.touchCount > index) {
				// The touch's 2D position becomes a Vector3 with z set to 0.
				mousePosition = UnityEngine.Input.touches[index].position;
			}
		}
		
		public static Vector3 GetTapPosition() {
			return GetTapPosition(0);
		}
		
		public static Vector3 GetTapPosition(int index) {
			
			Vector3 tappedPosition = Vector3.zero;
			if(UnityEngine.Input.touchCount > index) {
				tappedPosition =	UnityEngine.Input.touches[index].position;
			}
			
			return tappedPosition;
		}
		
		public static bool IsTapPressed() {
			return IsTapPressed(0);
		}
		
		public static bool IsTapPressed(int fingerIndex) {
			
			bool pressed = false;
			
			if(UnityEngine.Input.touchCount > fingerIndex) {
				pressed= UnityEngine.Input.touches[fingerIndex].phase == TouchPhase.Began;
			}
			
			return pressed;
		}
		
		public static bool IsTapReleased() {
			return IsTapReleased(0);
		}
		
		public static bool IsTapReleased(int fingerIndex) {
			
			bool released = false;
			
			if(UnityEngine.Input.touchCount > fingerIndex) {
				// Only Ended counts as released; a Canceled touch does not.
				released = UnityEngine.Input.touches[fingerIndex].phase == TouchPhase.Ended;
			}
			
			return released;
		}
		
		public static bool IsTapDown(int fingerIndex) {
			
			bool down = false;
			
			if(UnityEngine.Input.touchCount > fingerIndex) {
				// Down covers Began, Moved and Stationary, meaning any phase that is not Ended or
				// Canceled.
				down = UnityEngine.Input.touches[fingerIndex].phase != TouchPhase.Ended;
				down = down && UnityEngine.Input.touches[fingerIndex].phase != TouchPhase.Canceled;
			}
			
			return down;
		}
	}
}
