/*
 * Sets up and drives the music stage screen. Initialize shows the stage view, loads one character
 * asset per unlocked entry, hooks every stage slot and, outside Android, wires up video recording.
 * When a slot starts or stops a character, the controller rescales and repositions it for its
 * tier, tracks how many characters are on stage, and re-raises the slot's event as PlaySound or
 * StopSound. Recording events update the view's record state and timer, show a message dialog, and
 * log analytics that include the character count. Closing the stage, or choosing to scan from the
 * scan-more popup, loads another scene.
 */
using System;
using Teldelix.Core;
using Teldelix.Core.IO;
using Teldelix.UI;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Controllers;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using UnityEngine;
using System.Collections.Generic;

public class MusicStageController
{
    #region Delegates
    #endregion

    #region Events
    /// <summary>
    /// Raised after the tier scaling and the on-stage count have been updated; CleanUp drops all
    /// subscribers.
    /// </summary>
    public event Action<MusicCharacterItem, MusicStageTier> PlaySound;
    public event Action<MusicCharacterItem, MusicStageTier> StopSound;
    #endregion

    #region Fields

    private ScanMoreController _scanPopupController;

    private VideoRecordingController _videoRecordingController;

    private ViewManager _viewManager;
    private MusicStageView _musicStageView;

    /// <summary>
    /// Set at the end of Initialize; any later call to Initialize logs an error and returns without
    /// doing anything.
    /// </summary>
    private bool _init;

    /// <summary>
    /// Incremented by each slot PlaySound and decremented by each StopSound; it is used only as a
    /// parameter in the recording analytics.
    /// </summary>
    private int _charactersOnStage;
    #endregion

    #region Properties
    #endregion

    #region Public Methods

    public void Initialize(MusicGameManager manager)
    {
        if (_init)
        {
            Debug.LogError("This MusicStageController has already been initialized. Won't initialize again.");
            return;
        }

        _viewManager = UnityHelper.FindComponentWithTag<ViewManager>("ViewManager");
        // The code after this call reads _musicStageView directly, so it relies on this callback
        // having run before ShowView returns. If view is null, none of the view events are hooked.
        _viewManager.ShowView<MusicStageView>("MusicStageView", 1, (MusicStageView view) =>
        {
            if(view != null)
            {
                // Set the local _musicStageView so we can access it later
                _musicStageView = view;
                _musicStageView.RecordVideo += OnRecordVideo;
                _musicStageView.CloseRequested += OnCloseRequested;
                _musicStageView.ScanMore += OnScanMore;

                // Logs entry to the game and starts the timed session event, which
                // OnCloseRequested ends with the same parameters.
                Dictionary<string, string> parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name);
                FlurryAnalyticsManager.LogEvent(Analytics.MUSIC_GAME_ENTERED, parameters);
                FlurryAnalyticsManager.LogEvent(Analytics.MUSIC_GAME_TIME, parameters, true);
            }
        }, false);

        // Create the stage items and insert them into the StageView:
        ContentLicense license = AppManager.ActiveLicense;
        UnlockableContentDataEntry[] contentEntries = null;

        // With no unlocked characters, no stage characters are created, but any slots the view
        // already has are still hooked below.
        if(manager.GetUnlockedCharacters(out contentEntries) == true)
        {
            string licenseFolderPath = FileHelper.PathCombine(license.Name, "MusicGame", "Characters");

            // Characters are loaded in the same order as contentEntries, so the view receives two
            // collections that line up index by index. Each resource path is the license's
            // MusicGame/Characters folder combined with the entry's asset path.
            List<MusicCharacter> characters = new List<MusicCharacter>(contentEntries.Length);
            foreach (UnlockableContentDataEntry contentEntry in contentEntries)
            {
                characters.Add(UnityEngine.Resources.Load<MusicCharacter>(FileHelper.PathCombine(licenseFolderPath, contentEntry.contentData.AssetPath)));
            }
            _musicStageView.CreateMusicCharacters(characters, contentEntries);
        }
        
        // catch the playsound/stopsound events from the new slots

        if(_musicStageView.StageSlots != null)
        {
            foreach(MusicStageSlot slot in _musicStageView.StageSlots)
            {
                slot.PlaySound += stageSlot_PlaySound;
                slot.StopSound += stageSlot_StopSound;
            }
        }


		// On Android no recording controller is created, so its events are never wired and the
		// view receives no availability updates from it.
		if ( Application.platform != RuntimePlatform.Android )
		{
        	_videoRecordingController = new VideoRecordingController();
        	_videoRecordingController.RecordingAvailabilityChanged += OnRecordingAvailabilityChanged;
        	_videoRecordingController.RecordingStarted += OnRecordingStarted;
        	_videoRecordingController.RecordingFinished += OnRecordingFinished;
        	_videoRecordingController.RecordingFailed += OnRecordingFailed;
		}

        _init = true;
    }
    
    public void CleanUp ()
    {
        PlaySound = null;
        StopSound = null;

		// Mirrors the platform check in Initialize, because only non-Android runs have a recording
		// controller to dispose.
		if ( Application.platform != RuntimePlatform.Android )
		{
        	_videoRecordingController.Dispose();
        	_videoRecordingController = null;
		}
    }
    #endregion

    #region Private Methods
    private void OnRecordVideo(bool record)
    {
        if (record)
        {
            _videoRecordingController.StartRecording(16);
            // Starts calling UpdateRecordingTime repeatedly so that the timer widget follows the
            // recording countdown.
            CoroutineHelper.instance.StartNonBehaviour(UpdateRecordingTime);
        }
        else
        {
            _videoRecordingController.StopRecording();
        }
    }

    private void OnRecordingAvailabilityChanged(bool available)
    {
        _musicStageView.SetRecordingAvailability(available);
    }

    private void OnRecordingStarted()
    {
        _musicStageView.SetRecordingState(true);

        // Analytics
        Dictionary<string, string> parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, _charactersOnStage.ToString(), "MusicGame", string.Empty);
        FlurryAnalyticsManager.LogEvent(Analytics.VIDEO_RECORDING_STARTED, parameters);
    }

    private void OnRecordingFinished(float time)
    {
        _musicStageView.SetRecordingState(false);
        // Clears the timer display after a successful recording; the recorded time goes to
        // analytics as text.
        _musicStageView.RecordTimerWidget.RecordTimeInSeconds = 0;

        new MessageDialogController("Video recorded!", "You can view it at any time by going to your device’s video folder.", false);
        
        // Analytics
        Dictionary<string, string> parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, _charactersOnStage.ToString(), "MusicGame", time.ToString());
        FlurryAnalyticsManager.LogEvent(Analytics.VIDEO_RECORDED, parameters);
    }

    private void OnRecordingFailed(string errorMessage)
    {
        _musicStageView.SetRecordingState(false);
        // Unlike a normal finish, a failure also marks the view as unable to record until an
        // availability change sets it again.
        _musicStageView.SetRecordingAvailability(false);
        _musicStageView.RecordTimerWidget.RecordTimeInSeconds = 0;

        new MessageDialogController("Video recording failed!", string.Format("Your video has failed to save. Error: {0}", errorMessage), false);

        // Analytics
        Dictionary<string, string> parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name, _charactersOnStage.ToString(), "MusicGame", errorMessage);
        FlurryAnalyticsManager.LogEvent(Analytics.VIDEO_RECORDING_FAILED, parameters);
    }

    /// <summary>
    /// On each call, copies the controller's countdown into the timer widget and returns true while
    /// recording. It returns false once the controller is gone or recording has stopped.
    /// </summary>
    private bool UpdateRecordingTime(float deltaTime)
    {
        if (_videoRecordingController == null)
            return false;

        if (_videoRecordingController.IsRecording == true)
        {
            _musicStageView.RecordTimerWidget.RecordTimeInSeconds = _videoRecordingController.RecordingCountdown;
            return true;
        }

        return false;
    }

    private void OnCloseRequested()
    {
        Dictionary<string, string> parameters = Analytics.CreateParamDictionary(AppManager.ActiveLicense.Name);
        FlurryAnalyticsManager.LogEvent(Analytics.MUSIC_GAME_EXITED, parameters);
        // Closes the timed session event started in Initialize before the main menu scene is
        // loaded.
        FlurryAnalyticsManager.EndTimedEvent(Analytics.MUSIC_GAME_TIME, parameters);

        Teldelix.Jalvavia.Scenes.LoadingTransitionScene.LoadLevel("MainMenuScene");
    }

    private void OnScanMore()
    {
        // The popup controller is kept so that OnScanPopupComplete can read its Result and unhook
        // itself.
        _scanPopupController = new ScanMoreController();
        _scanPopupController.complete += OnScanPopupComplete;
    }

    private void OnScanPopupComplete()
    {
        _scanPopupController.complete -= OnScanPopupComplete;

        // Only a SCAN result leads to the scanner scene; any other result just drops the popup
        // controller.
        if (_scanPopupController.Result == (int)ScanMoreController.ScanMoreResult.SCAN)
            Teldelix.Jalvavia.Scenes.LoadingTransitionScene.LoadLevel("ScannerScene");

        _scanPopupController = null;
    }

    void stageSlot_PlaySound(MusicCharacterItem characterItem, MusicStageTier stageTier)
    {
        float scale = 1;
        int fps = 48;

        // Higher tiers draw the character smaller. Top is scale 0.8 at 54 fps, Middle 0.9 at 48,
        // Bottom 1.0 at 24, and any other tier 1.0 at 48.
        switch(stageTier)
        {
            case MusicStageTier.Top:
                scale = 0.8f;
                fps = 54;
                break;
            case MusicStageTier.Middle:
                scale = 0.9f;
                fps = 48;
                break;
            case MusicStageTier.Bottom:
                scale = 1.0f;
                fps = 24;
                break;
            default:
                scale = 1.0f;
                fps = 48;
                break;
        }

        // Change the scale and align based on what tier the character is at:
        var character = characterItem.MusicCharacter;
        character.Animator.FPS = fps;
        character.transform.localScale = new Vector3(scale, scale, scale);
        // The vertical offset is scaled along with the character so the sprite and its collider
        // stay aligned. For example, a VerticalOffset of 2 on the Top tier gives a local y and a
        // collider center y of 1.6.
        character.transform.localPosition = new Vector3(0, character.VerticalOffset * scale, 0); 
        characterItem.BoxCollider.center = new Vector3 (0, character.VerticalOffset * scale, 0);

        // Counted before the event is raised, so listeners and any later recording analytics
        // include this character.
        _charactersOnStage++;
        
        if (PlaySound != null)
            PlaySound.Invoke(characterItem, stageTier);
    }

    void stageSlot_StopSound(MusicCharacterItem characterItem, MusicStageTier stageTier)
    {
        // Reset the scale and align when the item is removed:
        characterItem.MusicCharacter.transform.localScale = Vector3.one;
        characterItem.MusicCharacter.transform.localPosition = Vector3.zero;
        characterItem.BoxCollider.center = Vector3.zero;

        // Decremented on each stop, with no lower bound.
        _charactersOnStage--;
        
        if(StopSound != null)
            StopSound.Invoke(characterItem, stageTier);
    }


    #endregion
}
