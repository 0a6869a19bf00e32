/*
 * Time-out popup with home and scan buttons whose clicks raise OnHome or OnScan. The handlers are
 * added in OnViewStart and removed in OnViewDestroy, so they don't outlive the view.
 */
using System;
using UnityEngine;

using Teldelix.UI;

namespace Teldelix.Jalvavia.UI
{
    public class ScannerTimeOutPopup : View
    {
        [SerializeField]
        private UIButton _homeButton;

        [SerializeField]
        private UIButton _scanButton;

        public event Action OnHome;
        public event Action OnScan;

        protected override void OnViewStart()
        {
            EventDelegate.Add(_homeButton.onClick, OnHomeButtonPressed);
            EventDelegate.Add(_scanButton.onClick, OnScanButtonPressed);
        }

        protected override void OnViewDestroy()
        {
            EventDelegate.Remove(_homeButton.onClick, OnHomeButtonPressed);
            EventDelegate.Remove(_scanButton.onClick, OnScanButtonPressed);
        }

        /// <summary>
        /// Each handler raises its event only when it has subscribers; with none, the click does
        /// nothing.
        /// </summary>
        private void OnHomeButtonPressed()
        {
            if (OnHome != null)
            {
                OnHome();
            }
        }

        private void OnScanButtonPressed()
        {
            if (OnScan != null)
            {
                OnScan();
            }
        }
    }
}
