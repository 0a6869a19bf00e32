using UnityEngine;

namespace Jalvavia.Tests
{
	/// <summary>
	/// Opens an activity from the main menu of the booted game (BootTestBase); its screens are
	/// driven with ten frames after each tap or drag.
	/// </summary>
	public abstract class ActivityTestBase : BootTestBase
	{
		protected ActivityTestBase()
		{
			SettleFrames = 10;
		}

		/// <summary>Taps the activity's button on the licence's tile of the main menu.</summary>
		protected void StartActivity(string licence, string activity, RuntimePlatform platform = RuntimePlatform.Android)
		{
			Boot(platform);
			Tap("MainMenuUI/ScrollView/Grid/" + licence + "(Clone)/" + activity);
		}
	}
}
