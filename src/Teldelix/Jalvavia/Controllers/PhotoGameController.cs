using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Teldelix.Core;
using Teldelix.Core.IO;

using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.UI;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
using Teldelix.Talravex.UI.StickerBook;

namespace Teldelix.Jalvavia.Controllers
{
	public class PhotoGameController : Controller<PhotoGameUI>
	{
		//===========================
		//	PhotoGameController Public Enums
		//===========================
		public enum PhotoBookResult
		{
			BACK,
			SCAN,
			MAIN,
			RESELECT_BACKGROUND
		}

		//===========================
		//	PhotoGameController Public Properties
		//===========================
		public Texture SelectedTexture{ get { return _selectedBg; }}

		//===========================
		//	PhotoGameController Private Members
		//===========================
		Texture _photoBackground;
		ScanMoreController _scanPopupController;


		private readonly List<BinaryObject> _slots = new List<BinaryObject>();
		private List<StickerItem> _stickerDepth = new List<StickerItem>();

		private PhotoMapController _photoController;
		private Texture _selectedBg;
		private UnlockableContentDataEntry _selectedBackground;

		private VideoRecordingController _videoRecordingController;

		//===========================
		//	PhotoGameController Public Methods
		//===========================
		public PhotoGameController(Texture photoBackground):base("PhotoGameUI", 1, false)
		{
			Input.multiTouchEnabled = true;
			_photoBackground = photoBackground;
			AddView();
		}




		//===========================
		//	PhotoGameController Protected Methods
		//===========================
		protected override void OnViewAdded()
		{
			_view.ScanMorePressed += OnScanMore;
			_view.SnapshotTaken += OnSnapshotTaken;
			_view.ClosePressed += OnClose;
			_view.ChoosePhotoPressed += OnChoosePhoto;
			_view.RecordVideo += OnRecordVideo;

			_view.SetBackground(_photoBackground);

			var border = FileHelper.PathCombine(AppManager.ActiveLicense.Name, "TailActivity", "Border", "Border");
			_view.SetBorder(border);

			_view.StickerDragStarted += OnStickerDragStarted;
			_view.StickerDragStopped += OnStickerDragStopped;
			_view.StickerReleased += OnStickerReleased;
			_view.StickerCloned += OnStickerCloned;
			UnlockableContentDataEntry[] lockedStickerData, unlockedStickerData;
			PhotoBookManager.GetAllStickerUnlockableContentData(out lockedStickerData, out unlockedStickerData);

			var prefabList = new KeyValuePair<UnlockableContentDataEntry, GameObject>[unlockedStickerData.Length];
			var license = AppManager.ActiveLicense;
			var path = FileHelper.PathCombine(license.Name, "TailActivity", "Stickers");

			for(int i = 0; i < unlockedStickerData.Length; i++)
			{
				prefabList[i] = new KeyValuePair<UnlockableContentDataEntry, GameObject>(unlockedStickerData[i], Resources.Load<GameObject>(FileHelper.PathCombine(path, unlockedStickerData[i].contentData.AssetPath)));
			}

			_view.AddStickers(prefabList);

			if(Application.platform != RuntimePlatform.Android)
			{
				_videoRecordingController = new VideoRecordingController();
				_videoRecordingController.RecordingAvailabilityChanged += OnRecordingAvailabilityChanged;
				_videoRecordingController.RecordingStarted += OnRecordingStarted;
				_videoRecordingController.RecordingFinished += OnRecordingFinished;
				_videoRecordingController.RecordingFailed += OnRecordingFailed;
			}
		}

		protected override void OnViewOutStarted()
		{
			_view.ScanMorePressed -= OnScanMore;
			_view.SnapshotTaken -= OnSnapshotTaken;
			_view.ClosePressed -= OnClose;
			_view.ChoosePhotoPressed -= OnChoosePhoto;
			_view.RecordVideo -= OnRecordVideo;

			_view.StickerDragStarted -= OnStickerDragStarted;
			_view.StickerDragStopped -= OnStickerDragStopped;
			_view.StickerReleased -= OnStickerReleased;
			_view.StickerCloned -= OnStickerCloned;
			_slots.Clear();
		}

		protected override void OnDispose()
		{
			if(Application.platform != RuntimePlatform.Android)
			{
				_videoRecordingController.Dispose();
				_videoRecordingController = null;
			}
		}

		//===========================
		//	PhotoGameController Handlers
		//===========================
		private void OnRecordVideo(bool record)
		{
			if(record)
			{
				_videoRecordingController.StartRecording(16f);
				SingletonMonoBehaviour<CoroutineHelper>.instance.StartNonBehaviour(UpdateRecordingTime);
			}
			else
			{
				_videoRecordingController.StopRecording();
			}
		}

		private void OnRecordingAvailabilityChanged(bool available)
		{
			_view.SetRecordingAvailability(available);
		}

		private void OnRecordingStarted()
		{
			_view.SetRecordingState(true);
			
			Dictionary<string, string> param = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, string.Empty, "PhotoGame", string.Empty);
			FlurryAnalyticsManager.LogEvent(Analytics.VIDEO_RECORDING_STARTED, param, false);
		}

		private void OnRecordingFinished(float time)
		{
			_view.SetRecordingState(false);
			_view.RecordTimerWidget.RecordTimeInSeconds = 0f;
			new MessageDialogController("Video recorded!", "You can view it at any time by going to your device’s video folder.", false, false);
			
			Dictionary<string, string> param = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, string.Empty, "PhotoGame", time.ToString());
			FlurryAnalyticsManager.LogEvent(Analytics.VIDEO_RECORDED, param, false);
		}

		private void OnRecordingFailed(string errorMessage)
		{
			_view.SetRecordingState(false);
			_view.SetRecordingAvailability(false);
			_view.RecordTimerWidget.RecordTimeInSeconds = 0f;
			new MessageDialogController("Video recording failed!", string.Format("Your video has failed to save. Error: {0}", errorMessage), false, false);
			
			Dictionary<string, string> param = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, string.Empty, "PhotoGame", errorMessage);
			FlurryAnalyticsManager.LogEvent(Analytics.VIDEO_RECORDING_FAILED, param, false);
		}

		private bool UpdateRecordingTime(float deltaTime)
		{
			if(_videoRecordingController == null)
			{
				return false;
			}

			if(_videoRecordingController.IsRecording)
			{
				_view.RecordTimerWidget.RecordTimeInSeconds = _videoRecordingController.RecordingCountdown;
				return true;
			}

			return false;
		}

		private void OnStickerDragStarted(CarouselItem sticker)
		{
			SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.SFX_STICKER_Drag, "SFX", false);

			//Remove the sticker from the placement group if needed
			for (int i = 0; i < _slots.Count; i++)
			{
				_slots[i].OnItemRemoved(sticker);
			}

			sticker.SetDepth(11);
			sticker.StopAnimation();
		}

		private void OnStickerDragStopped(CarouselItem sticker)
		{
			SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.SFX_STICKER_Drop, "SFX", false);

			if(sticker.IsOverCarousel)
			{
				sticker.StopAnimation();
			}
			else
			{
					Dictionary<string, string> param = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, sticker.Item.gameObject.name, string.Empty, string.Empty);
					FlurryAnalyticsManager.LogEvent(Analytics.PHOTO_SCENE_ITEM_ADJUSTED, param, false);
			}
		}

		private void OnStickerReleased(CarouselItem sticker, GameObject surface)
		{
			var hasDepthPosition = _stickerDepth.Contains(sticker as StickerItem);

			if(sticker.IsOverCarousel)
			{
					Dictionary<string, string> param = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, sticker.Item.gameObject.name, string.Empty, string.Empty);
					FlurryAnalyticsManager.LogEvent(Analytics.PHOTO_SCENE_ITEM_REMOVED, param, false);


				sticker.SetDepth(8);
				sticker.StopAnimation();

				if(hasDepthPosition)
				{
					_stickerDepth.Remove(sticker as StickerItem);
				}
			}
			else
			{
					Dictionary<string, string> param = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, sticker.Item.gameObject.name, string.Empty, string.Empty);
					FlurryAnalyticsManager.LogEvent(Analytics.PHOTO_SCENE_ITEM_PLACED, param, false);

				sticker.SetDepth(5);
				sticker.PlayAnimation();

				if(hasDepthPosition)
				{
					_stickerDepth.RemoveAt(_stickerDepth.IndexOf(sticker as StickerItem));
				}

				_stickerDepth.Insert(0, sticker as StickerItem);
			}
		}

		private void OnStickerCloned(StickerItem sticker)
		{
			sticker.SetDepth(10);
			sticker.StopAnimation();
		}

		protected void OnScanMore()
		{
			_view.DisableUI();
			PlayUIButtonClickSound();
			_scanPopupController = new ScanMoreController();
			_scanPopupController.complete += OnScanPopupComplete;
		}

		private void OnScanPopupComplete()
		{
			_view.EnableUI();

			_scanPopupController.complete -= OnScanPopupComplete;

			if(_scanPopupController.Result == (int)ScanMoreController.ScanMoreResult.SCAN)
			{
				TriggerComplete((int)PhotoBookResult.SCAN);
			}

			_scanPopupController = null;
		}

		protected void OnSnapshotTaken(Texture screenshot)
		{
			var photo = screenshot as Texture2D;

			if(photo != null)
			{
				byte[] bytes = photo.EncodeToPNG();
				UnityEngine.Object.Destroy(screenshot);
				var filepath = Application.temporaryCachePath + "/PhotoSnapshot.png";
				File.WriteAllBytes(filepath, bytes);

				//log photo taken in Photo Game with the number of stickers on the photo
				var stickerCount = _view.StickerContainer.transform.childCount;
				Dictionary<string, string> param = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, stickerCount.ToString(), string.Empty, string.Empty);
				FlurryAnalyticsManager.LogEvent(Analytics.PHOTO_SCENE_PHOTO_TAKEN, param, false);

				if(File.Exists(filepath))
				{
					SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.CAMERA_CLICK, "SFX", false);
					
					_view.Flash();
					#if UNITY_ANDROID
					EtceteraAndroid.saveImageToGallery(filepath, "JalvaviaPhoto.png");
					#endif
				}
			}
		}

		private void OnChoosePhoto()
		{
			Input.multiTouchEnabled = false;
			_view.DisableUI();
			PlayUIButtonClickSound();
			_photoController = new PhotoMapController();
			_photoController.complete += OnControllerComplete;
		}

		private void OnControllerComplete()
		{
			Input.multiTouchEnabled = true;
			_photoController.complete -= OnControllerComplete;

			switch(_photoController.Result)
			{
				case (int)PhotoMapController.PhotoMapResult.SELECT_BACKGROUND:
					_selectedBg = _photoController.SelectedPhoto;
					TriggerComplete((int)PhotoBookResult.RESELECT_BACKGROUND);
					break;

				case (int)PhotoMapController.PhotoMapResult.BACK:
					_photoController = null;
					_view.EnableUI();
					break;
			}
		}

		private void OnClose()
		{
			PlayUIButtonClickSound();
			TriggerComplete((int)PhotoBookResult.MAIN);
		}
	}
}
