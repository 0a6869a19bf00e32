using UnityEngine;
using System.Collections.Generic;

using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.UI;
using Teldelix.Jalvavia.Managers;

namespace Teldelix.Jalvavia.Controllers
{
	/// <summary>
	/// A modal notice at POPUPS depth. Closing it logs the acceptance and completes with no
	/// result value.
	/// </summary>
	public class PrivacyDialogController : Controller<PrivacyDialogView>
	{
		//===========================
		//	PrivacyDialogController Public Methods
		//===========================
		public PrivacyDialogController():base("PrivacyDialogUI", (int)GameDefines.ViewDepths.POPUPS, true)
		{
		}
		
		//===========================
		//	PrivacyDialogController Protected Methods
		//===========================
		protected override void OnViewAdded()
		{
			_view.CloseDialog += OnClose;
		}
		
		protected override void OnViewOutStarted()
		{
			_view.CloseDialog -= OnClose;
		}
		
		//===========================
		//	PrivacyDialogController Handlers
		//===========================
		protected void OnClose()
		{
			// The license name is left empty here. The notice title and message, joined by ": ",
			// identify which notice was accepted.
			Dictionary<string, string> param = Analytics.CreateParamDictionary(string.Empty, _view.TitleLabel + ": " + _view.MessageLabel, string.Empty, string.Empty);
			FlurryAnalyticsManager.LogEvent(Analytics.NOTIFICATION_ACCEPTED, param, false);
			TriggerComplete();
		}
	}
}
