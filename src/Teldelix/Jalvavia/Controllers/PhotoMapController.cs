/*
 * Lets the player pick a background photo, either a new camera shot or one from the device album,
 * and reports it to the caller through a completion result. The constructor adds the view at depth
 * 11. OnViewAdded wires the view's buttons and the SnapshotManager callbacks, and OnViewOutStarted
 * unhooks them. On a device, TakePhoto and ChoosePhoto show a loading screen and hand off to
 * SnapshotManager. Its PhotoAvailable event later runs usePhoto, which stores the texture and
 * completes with SELECT_BACKGROUND. In the editor, both buttons skip the native pickers and
 * complete at once with a bundled texture.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Teldelix.Core;
using Teldelix.Core.IO;
using Teldelix.Core.Utilities;
using Teldelix.UI;

using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.UI;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;

namespace Teldelix.Jalvavia.Controllers
{
	public class PhotoMapController : Controller<PhotoMapView>
	{
		//===========================
		//	PhotoMapController Public Enums
		//===========================
		public enum PhotoMapResult
		{
			/// <summary>
			/// Result 0. PhotoGameController handles it by re-enabling its own UI and dropping this
			/// controller.
			/// </summary>
			BACK,
			SELECT_BACKGROUND
		}

		//===========================
		//	PhotoMapController Public Properties
		//===========================
		public Texture SelectedPhoto{ get { return _selectedPhoto; }}

		//===========================
		//	PhotoMapController Private Members
		//===========================
		private readonly Dictionary<Guid, UnlockableContentDataEntry> _bgList = new Dictionary<Guid, UnlockableContentDataEntry>(new SimpleEqualityComparer<Guid>());

		/// <summary>
		/// The caller reads this through SelectedPhoto after a SELECT_BACKGROUND completion.
		/// usePhoto destroys the texture held here before storing a new one.
		/// </summary>
		private Texture _selectedPhoto;

		//===========================
		//	PhotoMapController Public Methods
		//===========================
		public PhotoMapController():base("PhotoMapUI", 11, false)
		{
			AddView();
		}

		//===========================
		//	PhotoMapController Protected Methods
		//===========================
		protected override void OnViewAdded()
		{
			_view.closePressed += OnClose;
			_view.takePhotoPressed += TakePhoto;
			_view.choosePhotoPressed += ChoosePhoto;

			// PhotoAvailable fires when the native camera or album returns an image.
			// PhotoSelectCancelled only removes the loading screen, so the picker stays up for
			// another try.
			_view.SnapshotManager.PhotoAvailable += usePhoto;
			_view.SnapshotManager.PhotoSelectCancelled += RemoveLoadingScreen;

			UnlockableContentDataEntry[] backgroundArray = new UnlockableContentDataEntry[_bgList.Count];
			_bgList.Values.CopyTo(backgroundArray, 0);
			SingletonMonoBehaviour<AudioController>.instance.Play(AudioClips.MUSIC_STICKER, "BGM", true);
		}

		protected override void OnViewOutStarted()
		{
			_view.closePressed -= OnClose;
			_view.takePhotoPressed -= TakePhoto;
			_view.choosePhotoPressed -= ChoosePhoto;

			_view.SnapshotManager.PhotoAvailable -= usePhoto;
			_view.SnapshotManager.PhotoSelectCancelled -= RemoveLoadingScreen;
		}

		//===========================
		//	PhotoMapController Handlers
		//===========================
		private void OnClose()
		{
			PlayUIButtonClickSound();
			// Clears any loading screen still shown from a pending camera or album request before
			// completing.
			RemoveLoadingScreen();
			TriggerComplete((int)PhotoMapResult.BACK);
		}

		private void TakePhoto()
		{
			int launchCount = Analytics.GetData(Analytics.DATA_PHOTO_SCENE_LAUNCH_NUM);
			Dictionary<string, string> param = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, launchCount.ToString(), string.Empty, string.Empty);

			FlurryAnalyticsManager.LogEvent(Analytics.TAKE_NEW_PHOTO_SELECTED, param, false);
			if(Application.platform == RuntimePlatform.OSXEditor
				|| Application.platform == RuntimePlatform.WindowsEditor)
			{
				_selectedPhoto = Resources.Load<Texture>("Madagascar/PuzzleGame/Backgrounds/puzzle_activity_beach");
				TriggerComplete((int)PhotoMapResult.SELECT_BACKGROUND);
			}
			else
			{
				CameraStatus status = Native.GetCameraAccessStatus();
				// A denied camera shows a dialog and returns without completing, so the picker
				// stays open.
				if (status == CameraStatus.Deny)
				{
					string message = "Camera Access was denied to this App. \nWhen running on iOS8 devices, users must explicitly allow the App to access the camera.\nTo restore camera access on your device, go to: Settings > Privacy > Camera > [This App Name]\nand switch it ON.";
					new MessageDialogController("Camera Access", message, false, false);
					return;
				}
				else
				{
					// This loading screen at LOADING_SCREEN depth stays up until usePhoto, a
					// cancel or OnClose removes it.
					UnityHelper.FindComponentWithTag<ViewManager>("ViewManager").ShowView<LoadingTransitionView>("LoadingTransitionUI", (int)GameDefines.ViewDepths.LOADING_SCREEN, (view)=>{}, false);
					_view.SnapshotManager.GetCamera();
				}
			}
		}

		private void ChoosePhoto()
		{
			int launchCount = Analytics.GetData(Analytics.DATA_PHOTO_SCENE_LAUNCH_NUM);
			Dictionary<string, string> param = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, launchCount.ToString(), string.Empty, string.Empty);
			
			FlurryAnalyticsManager.LogEvent(Analytics.EXISTING_PHOTO_USED, param, false);
			if(Application.platform == RuntimePlatform.OSXEditor
				|| Application.platform == RuntimePlatform.WindowsEditor)
			{
				_selectedPhoto = Resources.Load<Texture>("Madagascar/PuzzleGame/Backgrounds/puzzle_activity_beach");
				TriggerComplete((int)PhotoMapResult.SELECT_BACKGROUND);
			}
			else
			{
				UnityHelper.FindComponentWithTag<ViewManager>("ViewManager").ShowView<LoadingTransitionView>("LoadingTransitionUI", (int)GameDefines.ViewDepths.LOADING_SCREEN, (view)=>{}, false);
				_view.SnapshotManager.GetPhotoAlbum();
			}
		}

		private void usePhoto()
		{
			RemoveLoadingScreen();
			if(_selectedPhoto != null)
			{
				UnityEngine.Object.Destroy(_selectedPhoto);
				_selectedPhoto = null;
			}

			// The texture comes from SnapshotManager after the native request ends, so it is read
			// here rather than in TakePhoto or ChoosePhoto.
			_selectedPhoto = _view.SnapshotManager.PhotoTexture;
			TriggerComplete((int)PhotoMapResult.SELECT_BACKGROUND);
		}

		private void RemoveLoadingScreen()
		{
			UnityHelper.FindComponentWithTag<ViewManager>("ViewManager").RemoveView((int)GameDefines.ViewDepths.LOADING_SCREEN, false);
		}
	}
}
