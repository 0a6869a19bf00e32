/*
 * Runs the scanner help popup, which offers Close or Play Video and completes with the matching
 * ScannerHelpPopupResult. ScannerController reads that result to decide whether to play the
 * tutorial. Choosing the video also advances a stored viewed count and logs it.
 */
using UnityEngine;
using System.Collections.Generic;

using Teldelix.Jalvavia.UI;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;

namespace Teldelix.Jalvavia.Controllers
{
	public class ScannerHelpPopupController : Controller<ScannerHelpPopup>
	{
		public enum ScannerHelpPopupResult
		{
			CLOSE			= 0,
			PLAY_VIDEO		= 1
		}
		
		public ScannerHelpPopupController() : base("ScanHelpPopup",(int)GameDefines.ViewDepths.POPUPS,false)
		{
			AddView();
		}
		
		protected override void OnViewAdded ()
		{
			_view.OnClose += HandleOnClose;
			_view.OnPlayVideo += HandleOnPlayVideo;
		}
		
		protected override void OnViewOutStarted ()
		{
			_view.OnClose -= HandleOnClose;
			_view.OnPlayVideo -= HandleOnPlayVideo;
		}
		
		private void HandleOnClose()
		{
			PlayUIButtonClickSound();
			
			TriggerComplete((int)ScannerHelpPopupResult.CLOSE);
		}
		
		private void HandleOnPlayVideo()
		{
			PlayUIButtonClickSound();

			// One call returns the counter value and advances the stored count. The returned value
			// is sent as the event parameter.
			int tut = Analytics.GetDataAndIncrement(Analytics.DATA_SCAN_TUTORIAL_VIEWED_NUM);

			Dictionary<string,string> dict = Analytics.CreateParamDictionary(string.Empty,tut.ToString(),"Scanner Tutorial Video");
			FlurryAnalyticsManager.LogEvent(Analytics.TUTORIAL_DISPLAYED,dict);
			TriggerComplete((int)ScannerHelpPopupResult.PLAY_VIDEO);
		}
		
		
		
	}
}
