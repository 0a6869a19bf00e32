/*
 * Turns presses of the popup's close and play-video buttons into its OnClose and OnPlayVideo
 * events, each raised only when it has a subscriber.
 */
using System;
using UnityEngine;

using Teldelix.UI;

namespace Teldelix.Jalvavia.UI
{
	/// <summary>
	/// Scanner help popup; raises OnClose or OnPlayVideo for the chosen button.
	/// </summary>
	public class ScannerHelpPopup : View
	{
		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UIButton _playVideoButton;

		public event Action OnClose;
		public event Action OnPlayVideo;

		/// <summary>
		/// Button handlers are attached when the view starts, and OnViewDestroy removes the same
		/// two, so each is added and removed once per view lifetime.
		/// </summary>
		protected override void OnViewStart()
		{
			EventDelegate.Add(_closeButton.onClick, OnCloseButtonPressed);
			EventDelegate.Add(_playVideoButton.onClick, OnPlayVideoButtonPressed);
		}

		protected override void OnViewDestroy()
		{
			EventDelegate.Remove(_closeButton.onClick, OnCloseButtonPressed);
			EventDelegate.Remove(_playVideoButton.onClick, OnPlayVideoButtonPressed);
		}

		private void OnCloseButtonPressed()
		{
			if (OnClose != null)
			{
				OnClose();
			}
		}

		private void OnPlayVideoButtonPressed()
		{
			if (OnPlayVideo != null)
			{
				OnPlayVideo();
			}
		}
	}
}
