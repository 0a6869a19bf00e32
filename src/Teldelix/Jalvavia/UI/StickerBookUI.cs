using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Teldelix.Core.IO;
using Teldelix.Core.Utilities;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;

namespace Teldelix.Jalvavia.UI
{
	/// <summary>
	/// Sticker book page view, the sticker book's counterpart of PhotoGameUI: it shows the chosen
	/// background page with its binary objects, rebuilds the stickers saved on the page, fills the
	/// carousel with the unlocked stickers still to place and the locked ones greyed out, turns
	/// button presses and sticker drags into events and hides its own UI while a screenshot is
	/// taken.
	/// </summary>
	public class StickerBookUI : Teldelix.UI.View
	{
		#region Member Variables

		private const string STICKER_BUTTON_PATH = "UI/Carousel/StickerButton";

		[SerializeField]
		private UIButton closeButton;

		[SerializeField]
		private UIButton snapshotButton;

		[SerializeField]
		private UIButton scanMoreButton;

		[SerializeField]
		private UIGrid carouselGrid;

		[SerializeField]
		private UIPanel carouselPanel;

		[SerializeField]
		private BoxCollider carouselCollider;

		[SerializeField]
		private UIPanel stickerContainer;

		[SerializeField]
		private UIPanel userInterface;

		[SerializeField]
		private UIWidget carouselContainer;

		[SerializeField]
		private UIWidget backgroundContainer;

		[SerializeField]
		private UIDragDropRoot dragDropRoot;

		[SerializeField]
		private UITexture flash;

		[SerializeField]
		private float flashDuration = 1.0f;

		[SerializeField]
		private Color lockedColor = new Color(0f, 0f, 0f, 0.5f);

		private BookBackground _background;

		private ScreenshotUtility _screenshotUtility;

		private StickerBookBinaryEntry[] _savedBinaryObjects = new StickerBookBinaryEntry[0];

		private StickerBookEntry[] _savedStickers = new StickerBookEntry[0];

		private readonly List<StickerItem> _stickerList = new List<StickerItem>();

		#endregion Member Variables

		#region Events

		public event Action closePressed;

		public event Action scanMorePressed;

		public event Action<Texture> snapshotTaken;

		public event Action<CarouselItem> stickerDragStarted;

		public event Action<CarouselItem> stickerDragStopped;

		public event Action<CarouselItem, GameObject> stickerReleased;

		#endregion Events

		#region Properties

		/// <summary>
		/// Parent of the stickers placed on the page; its children are the page's stickers.
		/// </summary>
		public UIPanel StickerContainer
		{
			get
			{
				return stickerContainer;
			}
		}

		#endregion Properties

		#region View Overrides

		protected override void OnViewStart()
		{
			_screenshotUtility = GetComponentInParent<ScreenshotUtility>();

			if(_screenshotUtility != null)
			{
				_screenshotUtility.ScreenshotAboutToBeTaken += PrepareForSnapshot;
				_screenshotUtility.ScreenshotTaken += SnapshotDone;
			}

			EventDelegate.Add(closeButton.onClick, OnClosePressed);
			EventDelegate.Add(snapshotButton.onClick, OnSnapshotPressed);
			EventDelegate.Add(scanMoreButton.onClick, OnScanMorePressed);
		}

		protected override void OnViewDestroy()
		{
			if(_screenshotUtility != null)
			{
				_screenshotUtility.ScreenshotAboutToBeTaken -= PrepareForSnapshot;
				_screenshotUtility.ScreenshotTaken -= SnapshotDone;
			}

			EventDelegate.Remove(closeButton.onClick, OnClosePressed);
			EventDelegate.Remove(snapshotButton.onClick, OnSnapshotPressed);
			EventDelegate.Remove(scanMoreButton.onClick, OnScanMorePressed);

			for(int i = 0; i < _stickerList.Count; i++)
			{
				_stickerList[i].dragStarted -= OnDragStarted;
				_stickerList[i].dragStopped -= OnDragStopped;
				_stickerList[i].released -= OnReleased;
				_stickerList[i].cloned -= OnStickerCloned;
			}
		}

		#endregion View Overrides

		#region Public Functions

		/// <summary>
		/// Puts the page prefab of the background (license/StickerBook/Backgrounds/assetPath), which
		/// carries the BookBackground and its binary objects, into the background container.
		/// </summary>
		public void SetBackground(UnlockableContentDataEntry background)
		{
			string path = FileHelper.PathCombine(AppManager.ActiveLicense.Name, "StickerBook", "Backgrounds", background.contentData.AssetPath);
			GameObject page = NGUITools.AddChild(backgroundContainer.gameObject, Resources.Load<GameObject>(path));
			_background = page.GetComponentInChildren<BookBackground>();
		}

		public BookBackground GetBookBackground()
		{
			return _background;
		}

		/// <summary>
		/// Keeps the page's saved binary objects and stickers (ordered bottom-most first); they are
		/// rebuilt by AddStickers, which brings the sticker art.
		/// </summary>
		public void ApplySavedData(StickerBookBinaryEntry[] binaryObjects, StickerBookEntry[] stickers)
		{
			_savedBinaryObjects = binaryObjects;
			_savedStickers = stickers;
		}

		/// <summary>
		/// Rebuilds the saved stickers of the page, then adds one carousel stack per unlocked sticker
		/// holding the copies not already on the page.
		/// </summary>
		public void AddStickers(KeyValuePair<UnlockableContentDataEntry, UI2DSprite>[] stickers)
		{
			StickerItem baseStickerPrefab = Resources.Load<StickerItem>(STICKER_BUTTON_PATH);

			Dictionary<Guid, int> placedCounts = PlaceSavedStickers(baseStickerPrefab, stickers);

			for(int i = 0; i < stickers.Length; ++i)
			{
				Guid contentId = stickers[i].Key.contentData.ID;
				int placed;
				placedCounts.TryGetValue(contentId, out placed);
				int count = stickers[i].Key.unlockableData.Count - placed;
				if(count < 1)
				{
					continue;
				}

				StickerItem stickerItem = CreateStickerItem(baseStickerPrefab, stickers[i].Value, contentId, i);
				stickerItem.IsNew = stickers[i].Key.unlockableData.IsNew;
				HookSticker(stickerItem);
				AddToCarousel(stickerItem, count);
			}

			carouselGrid.Reposition();
		}

		/// <summary>
		/// Locked stickers follow the unlocked ones in the carousel, tinted and not draggable.
		/// </summary>
		public void AddLockedStickers(KeyValuePair<UnlockableContentDataEntry, UI2DSprite>[] stickers)
		{
			StickerItem baseStickerPrefab = Resources.Load<StickerItem>(STICKER_BUTTON_PATH);
			int firstSortId = carouselGrid.transform.childCount;

			for(int i = 0; i < stickers.Length; ++i)
			{
				StickerItem stickerItem = CreateStickerItem(baseStickerPrefab, stickers[i].Value, stickers[i].Key.contentData.ID, firstSortId + i);
				stickerItem.IsNew = false;
				AddToCarousel(stickerItem, 0);
				stickerItem.Item.color = lockedColor;
				stickerItem.enabled = false;
			}

			carouselGrid.Reposition();
		}

		public void Flash()
		{
			LeanTween.value(flash.gameObject, FlashUpdate, 1, 0, flashDuration);
		}

		public void EnableUI()
		{
			closeButton.enabled = true;
			snapshotButton.enabled = true;
			scanMoreButton.enabled = true;
			dragDropRoot.enabled = true;
		}

		public void DisableUI()
		{
			closeButton.enabled = false;
			snapshotButton.enabled = false;
			scanMoreButton.enabled = false;
			dragDropRoot.enabled = false;
		}

		#endregion Public Functions

		#region Private Functions

		/// <summary>
		/// Saved stickers go on the page in the saved order, so the last one ends up on top; a
		/// sticker held by a binary object is handed to it. Returns how many of each content are
		/// placed. Stickers whose content is no longer unlocked are left out.
		/// </summary>
		private Dictionary<Guid, int> PlaceSavedStickers(StickerItem prefab, KeyValuePair<UnlockableContentDataEntry, UI2DSprite>[] stickers)
		{
			var placedCounts = new Dictionary<Guid, int>();

			var binaryObjectOfSticker = new Dictionary<Guid, int>();
			for(int i = 0; i < _savedBinaryObjects.Length; i++)
			{
				if(!_savedBinaryObjects[i].Sticker.Equals(Guid.Empty))
				{
					binaryObjectOfSticker[_savedBinaryObjects[i].Sticker] = i;
				}
			}

			foreach(StickerBookEntry entry in _savedStickers)
			{
				Guid contentId = entry.ContentID;
				int index = Array.FindIndex(stickers, sticker => sticker.Key.contentData.ID.Equals(contentId));
				if(index < 0)
				{
					continue;
				}

				StickerItem stickerItem = CreateStickerItem(prefab, stickers[index].Value, contentId, index);
				stickerItem.InstanceId = entry.InstanceID;
				stickerItem.IsNew = false;
				stickerItem.transform.parent = stickerContainer.transform;
				stickerItem.transform.localPosition = new Vector3(entry.Position.x, entry.Position.y, 0f);
				stickerItem.transform.localScale = new Vector3(entry.Scale, entry.Scale, entry.Scale);
				stickerItem.Initialize(true);
				stickerItem.Count = 1;
				HookSticker(stickerItem);

				int objectIndex;
				if(binaryObjectOfSticker.TryGetValue(entry.InstanceID, out objectIndex) && objectIndex < _background.BinaryObjects.Count)
				{
					_background.BinaryObjects[objectIndex].OnItemDropped(stickerItem);
				}

				int placed;
				placedCounts.TryGetValue(contentId, out placed);
				placedCounts[contentId] = placed + 1;
			}

			return placedCounts;
		}

		/// <summary>
		/// A carousel sticker dressed with a copy of the sticker art.
		/// </summary>
		private StickerItem CreateStickerItem(StickerItem prefab, UI2DSprite sprite, Guid contentId, int sortId)
		{
			StickerItem stickerItem = Instantiate(prefab) as StickerItem;
			UI2DSprite item = Instantiate(sprite) as UI2DSprite;
			stickerItem.name = sprite.name;

			stickerItem.ContentId = contentId;
			stickerItem.Item = item;
			stickerItem.CarouselCollider = carouselCollider;
			stickerItem.CarouselGrid = carouselGrid;
			stickerItem.SortId = sortId;

			item.transform.parent = stickerItem.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;

			return stickerItem;
		}

		private void AddToCarousel(StickerItem sticker, int count)
		{
			sticker.transform.parent = carouselGrid.transform;
			sticker.InstanceId = Guid.NewGuid();
			sticker.transform.localPosition = Vector3.zero;
			sticker.transform.localScale = Vector3.one;
			sticker.Initialize(false);
			sticker.Count = count;
			sticker.SetDepth(9);
			sticker.StopAnimation();
		}

		private void HookSticker(StickerItem sticker)
		{
			sticker.dragStarted += OnDragStarted;
			sticker.dragStopped += OnDragStopped;
			sticker.released += OnReleased;
			sticker.cloned += OnStickerCloned;
			_stickerList.Add(sticker);
		}

		/// <summary>
		/// Hides the carousel and the controls so the capture shows only the page and its stickers.
		/// </summary>
		private void PrepareForSnapshot()
		{
			carouselPanel.enabled = false;
			userInterface.enabled = false;
			carouselContainer.alpha = 0;

			var panels = carouselPanel.GetComponentsInChildren<UIPanel>();
			for(int i = 0; i < panels.Length; ++i)
			{
				panels[i].enabled = false;
			}

			DisableUI();
		}

		private void SnapshotDone(Texture screenshot)
		{
			carouselPanel.enabled = true;
			userInterface.enabled = true;
			carouselContainer.alpha = 1;

			var panels = carouselPanel.GetComponentsInChildren<UIPanel>();
			for(int i = 0; i < panels.Length; ++i)
			{
				panels[i].enabled = true;
			}

			EnableUI();

			if(snapshotTaken != null)
			{
				snapshotTaken(screenshot);
			}
		}

		private void FlashUpdate(float newValue)
		{
			flash.alpha = newValue;
		}

		private void OnClosePressed()
		{
			if(closePressed != null)
			{
				closePressed();
			}
		}

		private void OnScanMorePressed()
		{
			if(scanMorePressed != null)
			{
				scanMorePressed();
			}
		}

		private void OnSnapshotPressed()
		{
			snapshotButton.isEnabled = false;
			if(_screenshotUtility != null)
			{
				_screenshotUtility.TakeScreenshot();
			}

			StartCoroutine(EnableSnapshotAfter(2.5f));
		}

		private IEnumerator EnableSnapshotAfter(float delay)
		{
			yield return new WaitForSeconds(delay);
			snapshotButton.isEnabled = true;
		}

		private void OnDragStarted(CarouselItem sticker)
		{
			if(stickerDragStarted != null)
			{
				stickerDragStarted(sticker);
			}
		}

		private void OnDragStopped(CarouselItem sticker)
		{
			if(stickerDragStopped != null)
			{
				stickerDragStopped(sticker);
			}
		}

		/// <summary>
		/// A sticker let go over the carousel springs onto the carousel item of the same sticker
		/// and merges into it.
		/// </summary>
		private void OnReleased(CarouselItem sticker, GameObject surface)
		{
			(sticker as StickerItem).MergeIntoCarousel();

			if(stickerReleased != null)
			{
				stickerReleased(sticker, surface);
			}
		}

		/// <summary>
		/// A copy dragged off a stack reports its drags through the same events.
		/// </summary>
		private void OnStickerCloned(StickerItem sticker)
		{
			HookSticker(sticker);
		}

		#endregion Private Functions
	}
}
