/*
 * A modal yes/no dialog drawn at the popup overlay depth. It subscribes to the view's close and
 * confirm events when the view is added and unsubscribes them when the view starts leaving. It
 * reports CLOSE or CONFIRM through TriggerComplete as an int.
 */
using UnityEngine;
using Teldelix;
using Teldelix.Core;
using Teldelix.Core.IO;
using Teldelix.Jalvavia.UI;
using Teldelix.Jalvavia.Managers;


namespace Teldelix.Jalvavia.Controllers
{
    public class PottyConfirmDialogController : Controller<PottyConfirmDialogView>
    {
		public enum PottyConfirmDialogResult
		{
			/// <summary>
			/// CONFIRM is 0, so callers compare Result with the cast enum value.
			/// </summary>
			CONFIRM = 0,
			CLOSE,
		}
        public PottyConfirmDialogController()
            : base("PottyConfirmDialogUI", (int)Defines.GameDefines.ViewDepths.POPUPS_OVERLAY, true)
        {
        }

        protected override void OnViewAdded()
        {
            _view.close += OnClose;
            _view.confirm += OnConfirm;
        }

        protected override void OnViewOutStarted()
        {
            _view.close -= OnClose;
            _view.confirm -= OnConfirm;
        }

        /// <summary>
        /// Only closing plays the click sound; confirming completes silently.
        /// </summary>
        protected void OnClose()
        {
			PlayUIButtonClickSound();
            TriggerComplete((int)PottyConfirmDialogResult.CLOSE);
        }

        protected void OnConfirm()
        {
            TriggerComplete((int)PottyConfirmDialogResult.CONFIRM);
        }
    }
}
