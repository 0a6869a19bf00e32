/*
 * Forwards clicks from the settings screen's buttons to public events that a listener subscribes
 * to, and lets that listener set the on/off look of the music, sound and voice-over toggles.
 * OnViewStart registers one handler per button on its onClick list, and OnViewDestroy removes the
 * same eight handlers, so each pair must be kept in step when a button is added or removed. The
 * view keeps no on/off state of its own: clicks only raise events, and the toggle visuals change
 * only when a Set...ButtonState call arrives.
 */
using UnityEngine;
using System;
using Teldelix.UI;

namespace Teldelix.Jalvavia.UI
{
	public class SettingsView : View
	{
		#region Member Variables

		// Buttons
		[SerializeField]
		private UIButton _musicButton;

		[SerializeField]
		private UIButton _soundButton;
		
		[SerializeField]
		private UIButton _voiceOverButton;

		/// <summary>
		/// This toggle only displays the music state, apart from the music button; this view
		/// changes it only through SetMusicButtonState.
		/// </summary>
		[SerializeField]
		private ToggleButton _musicVisual;

		[SerializeField]
		private ToggleButton _soundVisual;
		
		[SerializeField]
		private ToggleButton _voiceOverVisual;

		[SerializeField]
		private UIButton _compatibleProductsButton;

		[SerializeField]
		private UIButton _termsButton;
		
		[SerializeField]
		private UIButton _privacyPolicyButton;
	
		[SerializeField]
		private UIButton _creditsButton;
		
		[SerializeField]
		private UIButton _supportButton;

		#endregion Member Variables

		#region Events
		
		public event Action musicReleased;
		
		public event Action soundReleased;
		
		public event Action voiceOverReleased;
		
		public event Action termsReleased;
		
		public event Action privacyPolicyReleased;
		
		public event Action creditsReleased;
		
		public event Action supportReleased;
		
		public event Action compatibleProductsReleased;
		
		#endregion Events

		#region View Overrides

		protected override void OnViewStart()
		{
			// The base View start runs before the buttons are hooked up; the destroy override
			// calls its base last, the reverse of this order.
			base.OnViewStart ();
			
			// Add delegates to button clicks
			EventDelegate.Add(_musicButton.onClick, OnMusicButtonReleased);
			EventDelegate.Add(_soundButton.onClick, OnSoundButtonReleased);
			EventDelegate.Add(_voiceOverButton.onClick, OnVoiceOverButtonReleased);
			
			EventDelegate.Add(_termsButton.onClick, OnTermsButtonReleased);
			EventDelegate.Add(_privacyPolicyButton.onClick, OnPrivacyPolicyButtonReleased);
			EventDelegate.Add(_creditsButton.onClick, OnCreditsButtonReleased);
			EventDelegate.Add(_supportButton.onClick, OnSupportButtonReleased);
			EventDelegate.Add(_compatibleProductsButton.onClick, OnProductsButtonReleased);
		}
		
		protected override void OnViewDestroy()
		{
			// Remove delegates from the button clicks
			EventDelegate.Remove(_musicButton.onClick, OnMusicButtonReleased);
			EventDelegate.Remove(_soundButton.onClick, OnSoundButtonReleased);
			EventDelegate.Remove(_voiceOverButton.onClick, OnVoiceOverButtonReleased);
			
			EventDelegate.Remove(_termsButton.onClick, OnTermsButtonReleased);
			EventDelegate.Remove(_privacyPolicyButton.onClick, OnPrivacyPolicyButtonReleased);
			EventDelegate.Remove(_creditsButton.onClick, OnCreditsButtonReleased);
			EventDelegate.Remove(_supportButton.onClick, OnSupportButtonReleased);
			EventDelegate.Remove(_compatibleProductsButton.onClick, OnProductsButtonReleased);
			// Base teardown runs only after every button handler has been removed.
			base.OnViewDestroy ();
		}
		#endregion View Overrides

		#region Public Functions
		
		// Set the music, sound and dialogue buttons to match what's in the save file
		public void SetMusicButtonState(bool on)
		{
			// Only the visual toggle is updated, and this method raises none of this view's
			// events, so applying saved settings does not fire musicReleased.
			_musicVisual.State = on;
		}
		
		// Set the music, sound and dialogue buttons to match what's in the save file
		public void SetSoundButtonState(bool on)
		{
			_soundVisual.State = on;
		}
		
		// Set the music, sound and dialogue buttons to match what's in the save file
		public void SetVoiceOverButtonState(bool on)
		{
			_voiceOverVisual.State = on;
		}
		
		#endregion Public Functions

		#region Private Functions

		private void OnMusicButtonReleased()
		{
			// Forwards the click with no arguments; the new on/off value is not passed, so the
			// listener has to track it and call SetMusicButtonState to update the toggle.
			musicReleased();
		}
		
		private void OnSoundButtonReleased()
		{
			soundReleased();
		}
		
		private void OnVoiceOverButtonReleased()
		{
			voiceOverReleased();
		}

		private void OnProductsButtonReleased()
		{
			// Raises the event only when a listener has subscribed.
			if (compatibleProductsReleased != null)
			{
			    compatibleProductsReleased();
			}
		}

		private void OnTermsButtonReleased()
		{
			if (_termsButton != null)
			{
				termsReleased();
			}
		}
		
		private void OnPrivacyPolicyButtonReleased()
		{
			if (_privacyPolicyButton != null) 
			{
				privacyPolicyReleased();
			}
		}
		
		private void OnCreditsButtonReleased()
		{
			if (_creditsButton != null)
			{
				creditsReleased();
			}
		}

		private void OnSupportButtonReleased()
		{
			supportReleased();
		}
		
		#endregion Private Functions
	}
} // EOF
