/*
 * Popup at the POPUPS depth that offers two contact links and a close button. The view's link1
 * opens an email address and link2 a support web page, both through Application.OpenURL, while
 * close completes the controller with no result value. Handlers are attached when the view is
 * added and removed when it starts leaving.
 */
using UnityEngine;
using Teldelix.Jalvavia.UI;
namespace Teldelix.Jalvavia.Controllers
{
    public class SupportDialogController : Controller<SupportDialogView>
    {
        public SupportDialogController()
            : base("SupportDialogUI", (int)Defines.GameDefines.ViewDepths.POPUPS, true)
        {

        }
        protected override void OnViewAdded()
        {
            _view.close += OnClose;
            _view.link1 += OnEmail;
            _view.link2 += OnSupportSite;
        }

        protected override void OnViewOutStarted()
        {
            _view.close -= OnClose;
            _view.link1 -= OnEmail;
            _view.link2 -= OnSupportSite;
        }

        protected void OnClose()
        {
            TriggerComplete();
        }

        protected void OnEmail()
        {
            Application.OpenURL("mailto:registration-support@helpdesk.example");
        }

        protected void OnSupportSite()
        {
            Application.OpenURL("http://support.helpdesk.example");
        }
    }
}
