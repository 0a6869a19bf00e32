/*
 * Shows a message dialog with a title and a body, optionally scrollable and centered. It logs
 * analytics when the dialog is displayed and again when the player closes it, after which the
 * controller completes. Callers in this document create it with new and keep no reference to it.
 */
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using System.Collections.Generic;
using UnityEngine;


namespace Teldelix.Jalvavia.Controllers
{
    public class MessageDialogController : Controller<MessageDialogView>
    {
        public MessageDialogController(string title, string message, bool allowScroll, bool center = false)
            : base("MessageDialogUI", (int)GameDefines.ViewDepths.POPUPS_OVERLAY, true)
        {
            _view.TitleLabel = title;
            _view.MessageLabel = message;

            _view.SetScrollable(allowScroll);

            if (center)
                _view.CenterMessage();

            // Display and close events use the same "title: message" text, for example "Maximum
            // Reached: Come back tomorrow and scan more."
            Dictionary<string, string> parameters = Analytics.CreateParamDictionary(string.Empty, title + ": " + message);
            FlurryAnalyticsManager.LogEvent(Analytics.NOTIFICATION_DISPLAYED, parameters);
        }

        #region MVC: Updates

        protected override void OnViewAdded()
        {
            _view.CloseDialog += OnClose;
        }

        protected override void OnViewOutStarted()
        {
            _view.CloseDialog -= OnClose;
        }

        #endregion

        #region Event Handlers

        protected void OnClose()
        {
            // The text is read back from the view, so it matches what was logged when the dialog
            // was displayed.
            Dictionary<string, string> parameters = Analytics.CreateParamDictionary(string.Empty, _view.TitleLabel + ": " + _view.MessageLabel);
            FlurryAnalyticsManager.LogEvent(Analytics.NOTIFICATION_ACCEPTED, parameters);

            TriggerComplete();
        }

        #endregion
    }
}
