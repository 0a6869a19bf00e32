using UnityEngine;

namespace Teldelix.Jalvavia
{
	/// <summary>
	/// Device questions answered by the platform.
	/// </summary>
	public static class Native
	{
		/// <summary>
		/// The user's camera permission for this app, as the device's settings hold it.
		/// </summary>
		public static bool CameraAccessDenied { get; set; }

		/// <summary>
		/// Deny when the user has turned camera access off or the device has no camera.
		/// </summary>
		public static CameraStatus GetCameraAccessStatus()
		{
			if (CameraAccessDenied || WebCamTexture.devices.Length == 0)
			{
				return CameraStatus.Deny;
			}
			return CameraStatus.Allow;
		}
	}
}
