/*
 * Dialog that shows a title and a message, can switch message dragging on or off, and plays a
 * click sound before raising CloseDialog when the close button is pressed.
 */
using System;
using System.Collections.Generic;
using Teldelix.UI;
using Teldelix.Core;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
using UnityEngine;

namespace Teldelix.Jalvavia.UI
{
	public class MessageDialogView : View
	{
		public event Action CloseDialog;

		[SerializeField]
		private UIButton _closeButton;
		[SerializeField]
		private UILabel _title;
		[SerializeField]
		private UILabel _message;
		[SerializeField]
		private UIPanel _scroller;
		[SerializeField]
		private GameObject _dragArea;
	
		protected override void OnViewStart()
		{
			// Gives the scroller panel a fixed depth each time the view starts.
			_scroller.depth = 16;
			EventDelegate.Add(_closeButton.onClick, OnCloseButtonClicked);
		}

		protected override void OnViewDestroy()
		{
			EventDelegate.Remove(this._closeButton.onClick, OnCloseButtonClicked);
		}

		public string TitleLabel
		{
			get { return _title.text; }
			set
			{
				// Setters skip a missing label, but getters do not check for one.
				if (_title != null)
					_title.text = value;
			}
		}

		public string MessageLabel
		{
			get { return _message.text; }
			set
			{
				if (_message != null)
					_message.text = value;
			}
		}

		public void CenterMessage()
		{
			// Centres the label on its pivot and moves it to its parent's origin.
			_message.pivot = UIWidget.Pivot.Center;
			_message.gameObject.transform.localPosition = Vector3.zero;
		}

		public void SetScrollable(bool scrollable)
		{
			// Dragging is possible only while the drag area is active.
			_dragArea.SetActive(scrollable);
		}

		private void OnCloseButtonClicked()
		{
			SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.GENERAL_BUTTON_CLICK, "SFX", false);

			if (CloseDialog != null)
				CloseDialog();
		}
	}
}
