/*
 * Shows a scanner error popup with the given text and logs that text to analytics with a "Scanner
 * Error: " prefix. Closing the popup completes the controller with no result. mErrorText is set
 * before AddView and is read in OnViewAdded.
 */
using System.Collections.Generic;

using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;

namespace Teldelix.Jalvavia.Controllers
{
	public class ScannerErrorController : Controller<ScannerErrorPopup>
	{
		private string mErrorText;

		public ScannerErrorController(string errorText) : base("ScannerErrorPopup", (int)GameDefines.ViewDepths.POPUPS, false)
		{
			mErrorText = errorText;
			
			AddView();
		}
		
		protected override void OnViewAdded ()
		{
			_view.close += OnCloseClicked;
			_view.DescriptionTextLabel = mErrorText;
			
			Dictionary<string,string> dict = Analytics.CreateParamDictionary(string.Empty,"Scanner Error: " + mErrorText);
			FlurryAnalyticsManager.LogEvent(Analytics.ERROR_MESSAGE,dict);
			
		}
		
		protected override void OnViewOutStarted ()
		{
			_view.close -= OnCloseClicked;
		}

		private void OnCloseClicked()
		{
			TriggerComplete();
		}
	}
}
