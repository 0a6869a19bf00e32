/*
 * Popup with close and scan buttons whose clicks are re-raised as the close and scan events. The
 * handlers are attached in OnViewStart and detached in OnViewDestroy, and a click with no
 * subscriber does nothing.
 */
using Teldelix.UI;
using System;
using UnityEngine;

namespace Teldelix.Jalvavia.UI
{
	public class ScanMorePopup : View
	{
        [SerializeField]
        private UIButton _closeButton;

        [SerializeField]
        private UIButton _scanButton;

        [SerializeField]
        private UILabel _title;

        public event Action close;
        public event Action scan;

        protected override void OnViewStart()
        {
            EventDelegate.Add(_closeButton.onClick, OnCloseClick);
            EventDelegate.Add(_scanButton.onClick, OnScanClick);
        }

        protected override void OnViewDestroy()
        {
            EventDelegate.Remove(_closeButton.onClick, OnCloseClick);
            EventDelegate.Remove(_scanButton.onClick, OnScanClick);
        }

        /// <summary>
        /// Both click handlers raise their event only when it has subscribers.
        /// </summary>
        private void OnCloseClick()
        {
            if (close != null)
            {
                close();
            }
        }

        private void OnScanClick()
        {
            if (scan != null)
            {
                scan();
            }
        }
	}
}
