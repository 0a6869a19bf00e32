/*
 * Popup at the POPUPS depth whose only action is closing. On the view's CloseDialog event it logs
 * a NOTIFICATION_ACCEPTED analytics event carrying the title and message joined as "title:
 * message", then completes. The handler exists only between the view being added and starting to
 * leave.
 */
using UnityEngine;
using Teldelix.Jalvavia.UI;
using Analytics = Teldelix.Jalvavia.Defines.Analytics;
using Teldelix.Jalvavia.Managers;

namespace Teldelix.Jalvavia.Controllers
{
    public class TermsDialogController : Controller<TermsDialogView>
    {
        public TermsDialogController()
            : base("TermsDialogUI", (int)Defines.GameDefines.ViewDepths.POPUPS, true)
        {
        }

        protected override void OnViewAdded()
        {
            _view.CloseDialog += OnClose;
        }

        protected override void OnViewOutStarted()
        {
            _view.CloseDialog -= OnClose;
        }

        protected void OnClose()
        {
		var parameters = Analytics.CreateParamDictionary(string.Empty,_view.TitleLabel +": "+ _view.MessageLabel , string.Empty, string.Empty);
           FlurryAnalyticsManager.LogEvent(Analytics.NOTIFICATION_ACCEPTED, parameters, false);
            TriggerComplete();
        }
    }
}
