using System;
using UnityEngine;
using Teldelix.Jalvavia.UI.Common;

namespace Teldelix.Jalvavia.UI
{
	/// <summary>
	/// Top menu bar. Home, settings and parents are toggles whose startsActive marks the current
	/// section; each raises its event when it is switched on. The scanner is a plain button.
	/// </summary>
	public class MenuHUD : HUD
	{
		[SerializeField]
		private UIToggle _homeButton;

		[SerializeField]
		private UIToggle _settingsButton;

		[SerializeField]
		private UIToggle _parentsButton;

		[SerializeField]
		private UIButton _scannerButton;

		// Public because the controller shows, hides and writes them directly.
		public UISprite _logoSprite;
		public UILabel _hudLabel;

		public event Action home;
		public event Action settings;
		public event Action parents;
		public event Action scanner;

		public UIToggle HomeButton
		{
			get { return _homeButton; }
		}

		public UIToggle SettingsButton
		{
			get { return _settingsButton; }
		}

		public UIToggle ParentsButton
		{
			get { return _parentsButton; }
		}

		protected override void OnHUDStart()
		{
			EventDelegate.Add(_homeButton.onChange, OnHomeChanged);
			EventDelegate.Add(_settingsButton.onChange, OnSettingsChanged);
			EventDelegate.Add(_parentsButton.onChange, OnParentsChanged);
			EventDelegate.Add(_scannerButton.onClick, OnScannerClicked);
		}

		protected override void OnHUDDestroy()
		{
			EventDelegate.Remove(_homeButton.onChange, OnHomeChanged);
			EventDelegate.Remove(_settingsButton.onChange, OnSettingsChanged);
			EventDelegate.Remove(_parentsButton.onChange, OnParentsChanged);
			EventDelegate.Remove(_scannerButton.onClick, OnScannerClicked);
		}

		// A toggle being switched off is the other half of a section change and is not reported.
		private void OnHomeChanged()
		{
			if (UIToggle.current.value && home != null)
			{
				home();
			}
		}

		private void OnSettingsChanged()
		{
			if (UIToggle.current.value && settings != null)
			{
				settings();
			}
		}

		private void OnParentsChanged()
		{
			if (UIToggle.current.value && parents != null)
			{
				parents();
			}
		}

		private void OnScannerClicked()
		{
			if (scanner != null)
			{
				scanner();
			}
		}
	}
}
