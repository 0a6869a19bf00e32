/*
 * Drives the settings screen. Three toggles switch music, sound-effect and voice volume between
 * full (1) and off (0), and the other buttons open the legal, support and credits dialogs or the
 * products web page. Button states are set from the stored volumes when the view appears. Each
 * handler is removed when the view starts to leave.
 */
using UnityEngine;
using Teldelix.Jalvavia.UI;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;


namespace Teldelix.Jalvavia.Controllers
{
	public class SettingsController : Controller<SettingsView>
	{
		public SettingsController() : base("SettingsUI",(int)GameDefines.ViewDepths.DEFAULT,true)
		{
		}
		
		protected override void OnViewAdded ()
		{
			_view.musicReleased += OnMusicReleased;
			_view.soundReleased += OnSoundReleased;
			_view.voiceOverReleased += OnVoiceOverReleased;
			
			_view.termsReleased += OnTermsOfUseReleased;
			_view.privacyPolicyReleased += OnPrivacyPolicyReleased;
			_view.creditsReleased += OnCreditsReleased;
			_view.supportReleased += OnSupportReleased;
			
			_view.compatibleProductsReleased += OnProductsReleased;
			
			
			// A button shows as on only when its stored volume is approximately 1. Any other
			// value, such as 0.5, shows as off.
			_view.SetMusicButtonState(Mathf.Approximately(AppManager.Settings.MusicVolume,1));
			_view.SetSoundButtonState(Mathf.Approximately(AppManager.Settings.SoundEffectsVolume,1));
			_view.SetVoiceOverButtonState(Mathf.Approximately(AppManager.Settings.VoiceVolume,1));
		}
		
		

		protected override void OnViewOutStarted ()
		{
			_view.musicReleased -= OnMusicReleased;
			_view.soundReleased -= OnSoundReleased;
			_view.voiceOverReleased -= OnVoiceOverReleased;
			
			_view.termsReleased -= OnTermsOfUseReleased;
			_view.privacyPolicyReleased -= OnPrivacyPolicyReleased;
			_view.creditsReleased -= OnCreditsReleased;
			_view.supportReleased -= OnSupportReleased;
			
			_view.compatibleProductsReleased -= OnProductsReleased;
		}
		
		protected void OnMusicReleased()
		{
			// A volume near 1 becomes 0, and anything else becomes 1, so 0.5 turns into 1 and 1
			// turns into 0. The button state then follows the new value.
			float volume = 1F;
			
			if(Mathf.Approximately(AppManager.Settings.MusicVolume,1F))
				volume = 0F;
			
			AppManager.SetMusicVolume(volume);
			_view.SetMusicButtonState(volume == 1F);
			
			PlayUIButtonClickSound();
		}
		
		protected void OnSoundReleased()
		{
			// Same toggle as the music button, applied to sound effects.
			float volume = 1F;
			
			if(Mathf.Approximately(AppManager.Settings.SoundEffectsVolume,1F))
				volume = 0F;
			
			AppManager.SetSoundEffectsVolume(volume);
			_view.SetSoundButtonState(volume == 1F);
			
			PlayUIButtonClickSound();
		}
		
		protected void OnVoiceOverReleased()
		{
			// Same toggle as the music button, applied to voice-over.
			float volume = 1F;
			
			if(Mathf.Approximately(AppManager.Settings.VoiceVolume,1F))
				volume = 0F;
			
			AppManager.SetVoiceVolume(volume);
			_view.SetVoiceOverButtonState(volume == 1F);
			
			PlayUIButtonClickSound();
		}
		
		protected void OnProductsReleased()
		{
			Application.OpenURL("http://www.rewards.example/products/");
		}
		
		
		protected void OnTermsOfUseReleased()
		{
			new TermsDialogController();
		}
		
		protected void OnPrivacyPolicyReleased()
		{
			new PrivacyDialogController();

		}
		
		protected void OnCreditsReleased()
		{
			// The credits text is fixed and tab-indented, and it is shown in a
			// MessageDialogController.
			string content = "Published by: Example Pictures\n" +
				"\t\t\t\t    \n" +
				"\t\t\t\tDeveloped by: Sample Interactive\n\n" +
				"\t\t\t\tFeaturing the voice talents of:\n" +
				"\t\t\t\tJane Doe\n" +
				"\t\t\t\tJohn Roe\n" +
				"\t\t\t\tAlex Smith\n" +
				"\t\t\t\tSam Taylor\n" +
				"\t\t\t";
			
			new MessageDialogController("Credits",content, true);
		}
		
		protected void OnSupportReleased()
		{
			new SupportDialogController();
		}
	}
}
