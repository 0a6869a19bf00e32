using System;
using UnityEngine;

using Teldelix.UI;

namespace Teldelix.Jalvavia.UI
{
	/// <summary>
	/// Popup telling the player that this marker needs a newer version of the app; raises AppStore
	/// or Close for the chosen button.
	/// </summary>
	public class UpdateRequiredPopup : View
	{
		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UIButton _appStoreButton;

		public event Action Close;
		public event Action AppStore;

		protected override void OnViewStart()
		{
			EventDelegate.Add(_closeButton.onClick, OnCloseClick);
			EventDelegate.Add(_appStoreButton.onClick, OnAppStoreClick);
		}

		protected override void OnViewDestroy()
		{
			EventDelegate.Remove(_closeButton.onClick, OnCloseClick);
			EventDelegate.Remove(_appStoreButton.onClick, OnAppStoreClick);
		}

		private void OnCloseClick()
		{
			if (Close != null)
			{
				Close();
			}
		}

		private void OnAppStoreClick()
		{
			if (AppStore != null)
			{
				AppStore();
			}
		}
	}
}
