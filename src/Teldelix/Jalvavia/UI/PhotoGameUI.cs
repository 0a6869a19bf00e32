using UnityEngine;
using System.Collections;
using System;
using Teldelix.Core;
using System.Collections.Generic;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Core.Utilities;

namespace Teldelix.Jalvavia.UI
{
	/// <summary>
	/// Photo screen view. It turns button presses and sticker drags into events and hides its own
	/// UI while a screenshot is taken.
	/// </summary>
	public class PhotoGameUI : Teldelix.UI.View 
	{
		#region Member Variables
		
		[SerializeField]
		
		// Buttons
		private UIButton closeButton;
		
		[SerializeField]
		private UIButton snapshotButton;
		
		[SerializeField]
		private UIButton choosePhotoButton;

		[SerializeField]
		private RecordButton recordButton;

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
		private UITexture photoBackground;

		[SerializeField]
		private UIDragDropRoot dragDropRoot;

		[SerializeField]
		private UITexture flash;

		[SerializeField]
		private float flashDuration = 1.0f;

		[SerializeField] 
		private RecordTimerWidget recordTimerWidget;

		private BookBackground _background;
		
		private PhotoGameController controller;

		private ScreenshotUtility _screenshotUtility;

		private List<StickerItem> _stickerList = new List<StickerItem>();

		#endregion Member Variables
		
		#region Events
		
		public event Action ClosePressed;
		
		public event Action ChoosePhotoPressed;

		public event Action<Texture> SnapshotTaken;

		public event Action ScanMorePressed;
		
		public event Action<StickerItem> StickerCloned;
		
		public event Action<CarouselItem> StickerDragStarted;
		
		public event Action<CarouselItem> StickerDragStopped;
		
		public event Action<CarouselItem,GameObject> StickerReleased;

		public event Action<bool> RecordVideo;
		
		#endregion Events

		#region Properties

		public RecordTimerWidget RecordTimerWidget
		{
			get
			{
				return recordTimerWidget;
			}
		}

		public ScreenshotUtility ScreenShotUtility
		{
			get
			{
				return _screenshotUtility;
			}
		}
		
		// Gives access to the carousel container in the inspector so it can 
		// be assigned to the tween toggles within conditional state for the carousel story transitions
		public UIPanel StickerContainer
		{
			get
			{
				return stickerContainer;
			}
		}
		#endregion Properties

		#region View Overrides

		// Transitions can be changed by modifying the alpha values in the tween toggles assigned to the story states
		protected override void OnViewStart()
		{
			// The utility is looked up on a parent object and may be absent. In that case the
			// snapshot button only disables itself and then re-enables.
			_screenshotUtility = GetComponentInParent<ScreenshotUtility>();
			
			if(_screenshotUtility != null)
			{
				_screenshotUtility.ScreenshotAboutToBeTaken += PrepareForSnapshot;
				_screenshotUtility.ScreenshotTaken += SnaphotDone;
			}

			// Disable the video recording on Android devices
			if( Application.platform == RuntimePlatform.Android )
			{
				// Toggle video Recording off
				recordButton.gameObject.SetActive(false);
				recordTimerWidget.gameObject.SetActive(false);

				// Change anchor, moving the photo button to the place of the video recording
				var photoWidget = choosePhotoButton.GetComponent<UIWidget>();
				// The choose-photo button is anchored to the snapshot button so it sits in the
				// space left by the hidden record button.
				photoWidget.SetAnchor( snapshotButton.gameObject );
			}
			else  // Otherwise set up the video recording toggle event delegate
			{
				// Add real delegate
				EventDelegate.Add(recordButton.Button.onClick, OnRecordButtonClicked);
			}

			EventDelegate.Add(closeButton.onClick, OnClosePressed);
			EventDelegate.Add(choosePhotoButton.onClick, OnChoosePhotoPressed);
			EventDelegate.Add(snapshotButton.onClick, OnSnapshotPressed);
			EventDelegate.Add(scanMoreButton.onClick, OnScanMoreButtonPressed);
		}
		
		protected override void OnViewDestroy()
		{
			if(_screenshotUtility!=null)
			{
				_screenshotUtility.ScreenshotAboutToBeTaken -= PrepareForSnapshot;
				_screenshotUtility.ScreenshotTaken -= SnaphotDone;
			}

			// The video record button is only hooked up when not on Android
			if( Application.platform != RuntimePlatform.Android )
			{
				EventDelegate.Remove(recordButton.Button.onClick, OnRecordButtonClicked);
			}

			EventDelegate.Remove(closeButton.onClick, OnClosePressed);
			EventDelegate.Remove(choosePhotoButton.onClick, OnChoosePhotoPressed);
			EventDelegate.Remove(snapshotButton.onClick, OnSnapshotPressed);
			EventDelegate.Remove(scanMoreButton.onClick, OnScanMoreButtonPressed);

			// These removals cover the stickers held in _stickerList.
			for(var i = 0; i < _stickerList.Count; i++)
			{
				_stickerList[i].dragStarted -= OnDragStarted;
				_stickerList[i].dragStopped -= OnDragStopped;
				_stickerList[i].released -= OnReleased;
			}
		}
		
		#endregion View Overrides

		#region Public Functions

		public void SetRecordingState( bool recording )
		{
			recordButton.SetRecording( recording );
			recordTimerWidget.SetRecording( recording );
		}

		public void SetRecordingAvailability( bool available )
		{
			recordButton.SetAvailability( available );
		}
		#endregion Public Functions

		#region Private Functions

		private void OnRecordButtonClicked()
		{
			// Invoke Recording Started/Stopped event, with a Recording toggle flag being true or false.
			if( RecordVideo != null )
			{
				// The request is the opposite of the timer's current state, so each click toggles
				// recording. While Recording is true, a click asks to stop.
				RecordVideo( !recordTimerWidget.Recording );
			}
		}

		///
		/// Sceenshot functions
		///

		public void PrepareForSnapshot()
		{
			// This hides the carousel, the nested panels and the controls so the capture shows
			// only the background and the placed stickers. SnaphotDone restores exactly these
			// items.
			carouselPanel.enabled = false;
			userInterface.enabled = false;
			carouselContainer.alpha  =0;

			var panels = carouselPanel.GetComponentsInChildren<UIPanel>();
			for (int i = 0; i < panels.Length; ++i)
			{
				panels[i].enabled = false;
			}

			DisableUI();
		}
		
		public void SnaphotDone(Texture screenshot)
		{
			// This is the mirror of PrepareForSnapshot, and it runs before SnapshotTaken so that
			// listeners see the UI already restored.
			carouselPanel.enabled = true;
			userInterface.enabled = true;
			carouselContainer.alpha  =1;

			var panels = carouselPanel.GetComponentsInChildren<UIPanel>();
			for (int i = 0; i < panels.Length; ++i)
			{
				panels[i].enabled = true;
			}

			EnableUI();

			if(SnapshotTaken!=null)
			{
				SnapshotTaken(screenshot);
			}
		}


		public void Flash()
		{
			// The flash overlay's alpha fades from 1 to 0 over flashDuration seconds.
			LeanTween.value(flash.gameObject, FlashUpdate,1,0,flashDuration);
		}
		
		private void FlashUpdate(float newValue)
		{
			flash.alpha = newValue;
		}

		
		public void EnableUI()
		{
			closeButton.enabled = true;
			snapshotButton.enabled = true;
			scanMoreButton.enabled = true;
			choosePhotoButton.enabled = true;
			dragDropRoot.enabled = true;
		}
		
		public void DisableUI()
		{
			closeButton.enabled = false;
			snapshotButton.enabled = false;
			scanMoreButton.enabled = false;
			choosePhotoButton.enabled = false;
			dragDropRoot.enabled = false;
		}


		private void OnClosePressed()
		{
			if(ClosePressed!=null)
			{
				ClosePressed();
			}
		}
		
		private void OnChoosePhotoPressed()
		{
			if(ChoosePhotoPressed!=null)
			{
				ChoosePhotoPressed();
			}
		}
		
		private void OnSnapshotPressed()
		{
			// The button is re-enabled after a fixed 2.5 seconds, whatever the screenshot utility
			// is doing at that point.
			SetScreenshotAvailability(false);
			if(_screenshotUtility!=null)
			{
				_screenshotUtility.TakeScreenshot();
			}

			StartCoroutine( DelayScreenshot(2.5f, true) );
		}

		private IEnumerator DelayScreenshot( float delay, bool screenshotAvailable )
		{
			yield return new WaitForSeconds( delay );
			SetScreenshotAvailability( screenshotAvailable );
		}

		private void OnScanMoreButtonPressed()
		{
			if(ScanMorePressed!=null)
			{
				ScanMorePressed();
			}
		}
		
		// Pass the sticker to the interface, not to execute any other logic, but to pass it to the event to get the sticker into the propper editing state
		private void OnDragStarted(CarouselItem sticker)
		{
			if(StickerDragStarted!=null)
			{
				StickerDragStarted(sticker);
			}
		}
		
		// Pass the sticker to the interface, to get out of the editing state
		private void OnDragStopped(CarouselItem sticker)
		{
			if(StickerDragStopped!=null)
			{
				StickerDragStopped(sticker);
			}
		}
		
		// Pass the sticker to the interface, so the place it on whatever surface the result describes
		private void OnReleased(CarouselItem sticker, GameObject surface)
		{
			(sticker as StickerItem).MergeIntoCarousel();
			if(StickerReleased!=null)
			{
				StickerReleased(sticker, surface);
			}
		}
		
		private void OnStickerCloned(StickerItem sticker)
		{
			// A clone gets the same handlers as a carousel item, so drags of clones and clones of
			// clones are forwarded through the same events.
			sticker.dragStarted += OnDragStarted;
			sticker.dragStopped += OnDragStopped;
			sticker.released += OnReleased;
			sticker.cloned += OnStickerCloned;
			_stickerList.Add(sticker);

			if(StickerCloned!=null)
			{
				StickerCloned(sticker);
			}
		}

		private void SetScreenshotAvailability( bool available )
		{
			snapshotButton.isEnabled = available;
		}
		
		public void SetBackground(Texture photo)
		{
			photoBackground.mainTexture = photo;
			
			// The window size is floored to whole pixels before the fit is calculated.
			Vector2 windowSize = userInterface.GetWindowSize();
			int width = Mathf.FloorToInt(windowSize.x);
			int height = Mathf.FloorToInt(windowSize.y);
			
			
			// The photo is fitted inside the window while keeping its aspect ratio. For example, a
			// 2000x1000 photo (ratio 2.0) in a 1000x800 window (ratio 1.25) becomes 1000 wide and
			// 1000*1000/2000 = 500 high. Multiplying before dividing keeps integer precision.
			var photoAspectRatio = (float)(photo.width)/(float)(photo.height);
			var frameAspectRatio = ((float)width)/((float)(height));
			
			
			if(photoAspectRatio > frameAspectRatio)
			{		
				photoBackground.height = photo.height*width/photo.width;
				photoBackground.width = width;
			}
			else
			{				
				photoBackground.width = photo.width*height/photo.height;
				photoBackground.height = height;
			}
		}
		
		public void SetBorder(string prefabPath)
		{
			// The prefab is loaded from a Resources path, and the instance is added as a child of
			// this view.
			var borderPrefab = Resources.Load<GameObject>(prefabPath); 

			// Instantiate the border
			NGUITools.AddChild(gameObject, borderPrefab);
		}

		public BookBackground GetBookBackground()
		{
			return _background;
		}
		
		public void AddStickers( KeyValuePair<UnlockableContentDataEntry, GameObject>[] stickers )
		{

			// Every carousel item is built from this one prefab, which is then dressed with the
			// sticker's own content.
			StickerItem baseStickerPrefab = Resources.Load<StickerItem>("UI/Carousel/TailButton");
			var unlockableEntries = new List<UnlockableContentEntry>(stickers.Length);

			// Isolate only the unlockable entries ( Which is all the entries which need to be processed )
			foreach( KeyValuePair<UnlockableContentDataEntry, GameObject> stickerKvp in stickers )
			{
				var stickerContentDataEntry = stickerKvp.Key;
				// Only unlocked entries are collected, and the counts are looked up among these.
				if( stickerContentDataEntry.unlockableData.IsUnlocked ) // Only add the unlockable sticker data if it should appear in the carousel
				{
					unlockableEntries.Add( stickerContentDataEntry.unlockableData );
				}
			}

			for (int i = 0; i < stickers.Length; ++i) 
			{
				// Need to locate the correct unlockable data based on the sitckers guid
				var stickerContentEntry = stickers[i].Key;
				var stickerId = stickerContentEntry.contentData.ID;
				// The matching entry is found by the sticker's content ID.
				UnlockableContentEntry unlockableEntry =
					unlockableEntries.Find( entry => entry.ID.Equals(stickerId ) );

				// Create the sticker item using the reference sticker item prefab for the arrow scroller item
				StickerItem stickerItem = CreateBasicStickerItem(baseStickerPrefab, stickers[i], i);
				
				InitializeSticker(stickerItem, i, unlockableEntry.Count);
			}

		}

		private StickerItem CreateBasicStickerItem( StickerItem prefab, KeyValuePair<UnlockableContentDataEntry, GameObject> stickerContent, int index)
		{
			StickerItem stickerItem = Instantiate(prefab) as StickerItem;
			stickerItem.name = stickerContent.Value.name;
			
			// Create the item wiget to attach to the stickerItem as the content that "dresses" the sticker item
			GameObject item = Instantiate(stickerContent.Value) as GameObject;
			// A UI2DSprite on the root is used first; otherwise the first UIWidget found in the
			// children is used.
			UIWidget itemWidget = item.GetComponent<UI2DSprite>();
			if(itemWidget == null)
			{
				itemWidget = item.GetComponentInChildren<UIWidget>();
			}
			
			// Set sticker item type
			stickerItem.ContentId = stickerContent.Key.contentData.ID;
			
			// Setup sticker item properties
			stickerItem.Item = itemWidget;
			stickerItem.CarouselCollider = carouselCollider;
			stickerItem.CarouselGrid = carouselGrid;
			// The sort order is the sticker's index in the input array.
			stickerItem.SortId = index;
			stickerItem.IsNew = stickerContent.Key.unlockableData.IsNew;
			
			// Add sticker events
			stickerItem.dragStarted += OnDragStarted;
			stickerItem.dragStopped += OnDragStopped;
			stickerItem.released += OnReleased;
			stickerItem.cloned += OnStickerCloned;
			_stickerList.Add(stickerItem);
			
			// Re-parent.
			item.transform.parent = stickerItem.transform;
			item.transform.localPosition = Vector3.zero;
			item.transform.localScale = Vector3.one;

			return stickerItem;
		}

		private void InitializeSticker(StickerItem sticker, int sortId, int count)
		{
			// Re-parent.
			sticker.transform.parent = carouselGrid.transform;
			
			// Setup content specific props
			sticker.InstanceId = Guid.NewGuid();
			sticker.transform.localPosition = Vector3.zero;
			sticker.transform.localScale = Vector3.one;
			sticker.Initialize(false);
			sticker.Count = count;
			// The depth is fixed at 9 for every carousel sticker.
			sticker.SetDepth(9);
			sticker.StopAnimation();
		}
		
		#endregion Private Functions


	}
} // EOF
