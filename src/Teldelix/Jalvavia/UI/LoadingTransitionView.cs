using Teldelix.UI;

namespace Teldelix.Jalvavia.UI
{
	/// <summary>
	/// Full-screen loading cover shown while a scene or a photo request is pending; it only animates
	/// in and out through the View base and needs nothing from its controller.
	/// </summary>
	public class LoadingTransitionView : View
	{
	}
}
