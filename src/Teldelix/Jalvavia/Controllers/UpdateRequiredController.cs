/*
 * Popup at the POPUPS_OVERLAY depth that turns the view's two buttons into a result. AppStore
 * completes with UPDATE and Close with BACK, each as the int value of UpdateRequiredResult,
 * leaving the caller to act on it. Handlers are attached on view added and removed when the view
 * starts leaving.
 */
using Teldelix.Jalvavia.UI;

namespace Teldelix.Jalvavia.Controllers
{
    public class UpdateRequiredController : Controller<UpdateRequiredPopup>
    {
        public enum UpdateRequiredResult
        {
            UPDATE,
            BACK
        }

        public UpdateRequiredController() :
                base("UpdateRequiredPopup", (int)Defines.GameDefines.ViewDepths.POPUPS_OVERLAY, true)
        {
        }

        protected override void OnViewAdded()
        {
            _view.Close += OnCloseClicked;
            _view.AppStore += OnAppStoreClicked;
        }

        protected override void OnViewOutStarted()
        {
            _view.Close -= OnCloseClicked;
            _view.AppStore -= OnAppStoreClicked;
        }

        private void OnAppStoreClicked()
        {
            TriggerComplete((int)UpdateRequiredResult.UPDATE);
        }

        private void OnCloseClicked()
        {
            TriggerComplete((int)UpdateRequiredResult.BACK);
        }
    }
}
