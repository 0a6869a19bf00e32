/*
 * Startup scene that initializes the app, the UI layer, analytics and the audio buses. It then
 * shows the loading transition view and runs a loading flow with a single timed step. When the
 * flow completes, it logs analytics, loads the main menu scene and starts the app session; a
 * failure is only logged.
 */
using Teldelix.Core;
using Teldelix.Core.Flow;
using Teldelix.Core.Scenes;
using Teldelix.UI;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Flow;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using UnityEngine;

namespace Teldelix.Jalvavia.Controllers
{
    public class LoadingController : Teldelix.Core.Scenes.Scene
    {
        #region Fields

        FlowController _loadingFlow = new FlowController();

        #endregion

        public LoadingController()
            : base()
        {
        }

        protected override void OnSceneStart()
        {
            // Multi-touch is turned off globally from this point on.
            Input.multiTouchEnabled = false;
            AppManager.Initialize();
            UIManager.InitializeViewManagerUI(false, 8, 1, true, UIRoot.Scaling.Constrained, 1536);

            AudioController audioController = SingletonMonoBehaviour<AudioController>.instance;
            FlurryAnalyticsManager.StartSession("YOUR_FLURRY_API_KEY");

            audioController.CreateBus("SFX", 5);
            audioController.CreateBus("BGM", 1);
            audioController.CreateBus("VOICE", 2);
            // Each bus is created before its volume is set below; the MG bus uses the music volume
            // setting, the same one as BGM.
            audioController.CreateBus("MG", 6);

            audioController.BusVolume("SFX", AppManager.Settings.SoundEffectsVolume);
            audioController.BusVolume("BGM", AppManager.Settings.MusicVolume);
            audioController.BusVolume("VOICE", AppManager.Settings.VoiceVolume);
            audioController.BusVolume("MG", AppManager.Settings.MusicVolume);

            // Handlers are attached here, but the flow only starts executing once the loading view
            // has been shown in OnSceneLoaded.
            _loadingFlow.Completed += OnLoadComplete;
            _loadingFlow.Failed += OnLoadFailed;
            _loadingFlow.AddStep(new TimedFlowStep(0.1f));
        }

        protected override void OnSceneLoaded()
        {
            // Cached here so the welcome voice line and the button click sound are ready on the
            // VOICE and SFX buses.
            SingletonMonoBehaviour<AudioController>.instance.CacheAudioClip(AudioClips.VO_WELCOME_TO_MY_IXLEVIA_REWARDS, AudioClips.VO_WELCOME_TO_MY_IXLEVIA_REWARDS, "VOICE");
            SingletonMonoBehaviour<AudioController>.instance.CacheAudioClip(AudioClips.GENERAL_BUTTON_CLICK, AudioClips.GENERAL_BUTTON_CLICK, "SFX");

            ViewManager viewManager = UnityHelper.FindComponentWithTag<ViewManager>("ViewManager");

            viewManager.ShowView<LoadingTransitionView>("LoadingTransitionUI", 1, view => _loadingFlow.Execute(), false);
        }

        protected override void OnSceneDestroy()
        {
            _loadingFlow.Dispose();
        }

        private void OnLoadFailed()
        {
            Debug.Log("Failed Loading");
        }

        private void OnLoadComplete()
        {
            FlurryAnalyticsManager.LogEvent(Analytics.MAIN_LOAD_COMPLETED, false);
            Application.LoadLevel("MainMenuScene");
            // The session is started after the main menu load has been requested.
            AppManager.StartSession();
        }
    }
}
