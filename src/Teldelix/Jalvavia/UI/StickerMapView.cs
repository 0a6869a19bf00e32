using System;
using UnityEngine;
using Teldelix.UI;
using Teldelix.Jalvavia.Data;

namespace Teldelix.Jalvavia.UI
{
	/// <summary>
	/// Map of the sticker book pages: one button per background, in the order given, showing the
	/// page number and, for a locked background, its lock. Pressing a page raises backgroundSelected
	/// with the page index and the background; the controller decides what a locked page does.
	/// </summary>
	public class StickerMapView : View
	{
		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UIGrid _pageGrid;

		/// <summary>
		/// Page button template: a UIButton with a UILabel below it and a child named "Lock".
		/// </summary>
		[SerializeField]
		private GameObject _pageButtonPrefab;

		public event Action closePressed;
		public event Action<int, UnlockableContentDataEntry> backgroundSelected;

		protected override void OnViewStart()
		{
			EventDelegate.Add(_closeButton.onClick, OnClosePressed);
		}

		protected override void OnViewDestroy()
		{
			EventDelegate.Remove(_closeButton.onClick, OnClosePressed);
		}

		public void InitializeMap(UnlockableContentDataEntry[] backgrounds)
		{
			for (int i = 0; i < backgrounds.Length; ++i)
			{
				int pageIndex = i;
				UnlockableContentDataEntry background = backgrounds[i];

				GameObject page = NGUITools.AddChild(_pageGrid.gameObject, _pageButtonPrefab);
				page.name = "Page" + (pageIndex + 1);
				page.GetComponentInChildren<UILabel>().text = (pageIndex + 1).ToString();
				page.transform.Find("Lock").gameObject.SetActive(!background.unlockableData.IsUnlocked);

				EventDelegate.Add(page.GetComponent<UIButton>().onClick, () => OnPagePressed(pageIndex, background));
			}

			_pageGrid.Reposition();
		}

		private void OnPagePressed(int pageIndex, UnlockableContentDataEntry background)
		{
			if (backgroundSelected != null)
			{
				backgroundSelected(pageIndex, background);
			}
		}

		private void OnClosePressed()
		{
			if (closePressed != null)
			{
				closePressed();
			}
		}
	}
}
