/*
 * Error popup with a settable description and one close button whose clicks raise the close event;
 * the handler is attached on view start and removed on destroy.
 */
using Teldelix.UI;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Teldelix.Jalvavia.UI
{
	public class ScannerErrorPopup : View
	{
        [SerializeField]
        private UILabel _descLabel;

        [SerializeField]
        private UIButton _closeButton;

        public event Action close;

        /// <summary>
        /// Write-only; the text is dropped when no label is assigned.
        /// </summary>
        public string DescriptionTextLabel
        {
            set
            {
                if (_descLabel != null)
                {
                    _descLabel.text = value;
                }
            }
        }

        protected override void OnViewStart()
        {
            EventDelegate.Add(_closeButton.onClick, OnCloseClick);
        }

        protected override void OnViewDestroy()
        {
            EventDelegate.Remove(_closeButton.onClick, OnCloseClick);
        }

        /// <summary>
        /// Raises close only when it has subscribers.
        /// </summary>
        private void OnCloseClick()
        {
            if (close != null)
            {
                close();
            }
        }
	}
}
