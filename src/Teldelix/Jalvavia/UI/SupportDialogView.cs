/*
 * Turns clicks on three buttons into events. OnViewStart adds a handler to each button's onClick
 * list and OnViewDestroy removes the same handlers. Each handler raises its event only when
 * something listens.
 */
using System;
using UnityEngine;
using Teldelix.UI;

namespace Teldelix.Jalvavia.UI
{
	/// <summary>
	/// Support dialog with two link buttons (link1: email, link2: support site) and a close button;
	/// it only reports the presses.
	/// </summary>
	public class SupportDialogView : View
	{
		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UIButton _link1Button;

		[SerializeField]
		private UIButton _link2Button;

		public event Action close;
		public event Action link1;
		public event Action link2;

		protected override void OnViewStart()
		{
			EventDelegate.Add(_closeButton.onClick, OnCloseClick);
			EventDelegate.Add(_link1Button.onClick, OnLink1Click);
			EventDelegate.Add(_link2Button.onClick, OnLink2Click);
		}

		/// <summary>
		/// Removes exactly the handlers that OnViewStart adds, so a new button needs a line in both
		/// methods.
		/// </summary>
		protected override void OnViewDestroy()
		{
			EventDelegate.Remove(_closeButton.onClick, OnCloseClick);
			EventDelegate.Remove(_link1Button.onClick, OnLink1Click);
			EventDelegate.Remove(_link2Button.onClick, OnLink2Click);
		}

		private void OnCloseClick()
		{
			// With no listener, a press does nothing instead of invoking a null event.
			if (close != null)
			{
				close();
			}
		}

		private void OnLink1Click()
		{
			if (link1 != null)
			{
				link1();
			}
		}

		private void OnLink2Click()
		{
			if (link2 != null)
			{
				link2();
			}
		}
	}
}
