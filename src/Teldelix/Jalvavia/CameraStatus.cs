namespace Teldelix.Jalvavia
{
	/// <summary>
	/// Whether the app may use the device camera.
	/// </summary>
	public enum CameraStatus
	{
		Allow,
		Deny
	}
}
