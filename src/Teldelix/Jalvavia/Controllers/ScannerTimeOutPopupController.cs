/*
 * Runs the scanner time-out popup and logs the time-out as an error-message analytics event when
 * it is shown. It completes with HOME_PRESSED (0) or SCAN_PRESSED (1), the enum's implicit values,
 * which ScannerController casts back.
 */
using System.Collections.Generic;

using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;

namespace Teldelix.Jalvavia.Controllers
{
	public class ScannerTimeOutPopupController : Controller<ScannerTimeOutPopup>
	{
		public enum ScannerTimeOutResult
		{
			HOME_PRESSED,
			SCAN_PRESSED
		}

		public ScannerTimeOutPopupController() : base("ScannerTimeOutPopup", (int)GameDefines.ViewDepths.POPUPS, true)
		{

		}

		protected override void OnViewAdded ()
		{
			_view.OnHome += HandleOnHome;
			_view.OnScan += HandleOnScan;

			Dictionary<string,string> dict = Analytics.CreateParamDictionary(string.Empty,"Scanner Timeout");
			FlurryAnalyticsManager.LogEvent(Analytics.ERROR_MESSAGE,dict);

		}

		protected override void OnViewOutStarted ()
		{
			_view.OnHome -= HandleOnHome;
			_view.OnScan -= HandleOnScan;
		}

		private void HandleOnHome()
		{
			TriggerComplete((int)ScannerTimeOutResult.HOME_PRESSED);
		}

		private void HandleOnScan()
		{
			TriggerComplete((int)ScannerTimeOutResult.SCAN_PRESSED);
		}
	}
}
