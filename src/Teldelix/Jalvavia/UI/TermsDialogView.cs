using System;
using UnityEngine;
using Teldelix.UI;
using Teldelix.Core;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;

namespace Teldelix.Jalvavia.UI
{
	/// <summary>
	/// Terms of use dialog: the title and message come with the prefab and are read back by the
	/// controller; raises CloseDialog when the close button is pressed.
	/// </summary>
	public class TermsDialogView : View
	{
		[SerializeField]
		private UIButton _closeButton;
		[SerializeField]
		private UILabel _title;
		[SerializeField]
		private UILabel _message;

		public event Action CloseDialog;

		public string TitleLabel
		{
			get { return _title.text; }
		}

		public string MessageLabel
		{
			get { return _message.text; }
		}

		protected override void OnViewStart()
		{
			EventDelegate.Add(_closeButton.onClick, OnCloseButtonClicked);
		}

		protected override void OnViewDestroy()
		{
			EventDelegate.Remove(_closeButton.onClick, OnCloseButtonClicked);
		}

		private void OnCloseButtonClicked()
		{
			// As in the privacy dialog, the view plays the click itself.
			SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.GENERAL_BUTTON_CLICK, "SFX", false);

			if (CloseDialog != null)
			{
				CloseDialog();
			}
		}
	}
}
