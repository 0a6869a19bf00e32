using System.Collections.Generic;
using UnityEngine;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;

/// <summary>
/// Drives the music stage: up to six looping character tracks plus one vocal source, all kept in
/// step with a shared beat clock started by the first character placed.
/// </summary>
public class MusicGameManager
{
	// Fields
	private MusicStageController _musicStageController;
	private List<MusicCharacterAudioSource> _audioSources = new List<MusicCharacterAudioSource>();
	private MusicCharacterAudioSource _vocalAudioSource;
	private MusicGameAnimationQueue _musicGameAnimationQueue;
	private MusicGameVocalQueue _musicGameVocalQueue;

	// Tempo test variables
	private double _bpm = 123;
	/// <summary>
	/// DSP time of the first downbeat; every later character is aligned to beats counted from here.
	/// </summary>
	private double _startTime;
	/// <summary>
	/// Set when the first track starts and cleared only when no track source is still playing.
	/// </summary>
	private bool _musicPlaying;

	public void Initialize()
	{
		_musicStageController = new MusicStageController();
		_musicStageController.Initialize(this);
		_musicStageController.PlaySound += OnPlaySound;
		_musicStageController.StopSound += OnStopSound;

		GameObject animationQueueObject = new GameObject("MusicGameAnimationQueue");
		_musicGameAnimationQueue = animationQueueObject.AddComponent<MusicGameAnimationQueue>();
		_musicGameAnimationQueue.Initialize();
		_musicGameAnimationQueue.AnimateCharacter += OnAnimateCharacter;

		GameObject vocalQueueObject = new GameObject("MusicGameVocalQueue");
		_musicGameVocalQueue = vocalQueueObject.AddComponent<MusicGameVocalQueue>();
		_musicGameVocalQueue.Initialize();
		_musicGameVocalQueue.PlayVocal += OnPlayVocal;

		// Create 6 audio sources for playing the music tracks
		GameObject audioObject = new GameObject("MusicGameAudio");
		// Six sources cap how many characters can play at once; a seventh gets no free source.
		for (int i = 0; i < 6; i++)
			_audioSources.Add(new MusicCharacterAudioSource(audioObject));

		// One shared vocal source, so a new vocal character takes it over from the previous one.
		_vocalAudioSource = new MusicCharacterAudioSource(audioObject);
	}

	public void CleanUp()
	{
		_musicStageController.CleanUp();
		_musicGameAnimationQueue.CleanUp();
		_musicGameVocalQueue.CleanUp();
	}

	/// <summary>
	/// Returns false with an empty array when there is no unlocked list; otherwise true even if no
	/// entry resolves.
	/// </summary>
	public bool GetUnlockedCharacters(out UnlockableContentDataEntry[] characters)
	{ 
		// Get the unlocked characters for the active license
		var unlockedCharacters = AppManager.GetUnlockedContentForActiveLicense(ContentDataEntry.EntryType.MusicCharacter);
		
		if (unlockedCharacters == null)
		{
			characters = new UnlockableContentDataEntry[0];
			return false;
		}

		var license = AppManager.ActiveLicense;
		var entries = new List<UnlockableContentDataEntry>(unlockedCharacters.Count);

		// Get content entries from the unlocked character ids
		foreach (var unlockedCharacter in unlockedCharacters)
		{
			// Unlocked ids with no content entry for the license are dropped.
			ContentDataEntry contentEntry;

			// Grab the character content entries
			if (ContentManager.GetContentEntryForLicenseById(license.ID, unlockedCharacter.ID, out contentEntry))
				entries.Add(new UnlockableContentDataEntry()
				{
					contentData = contentEntry, 
					unlockableData = unlockedCharacter
				});
		}

		// Now sort the characters (latest unlocked at the top)
		entries.Sort((left, right) => right.unlockableData.UnlockTimeStamp.CompareTo(left.unlockableData.UnlockTimeStamp));

		// Now create the array
		characters = entries.ToArray();

		// Take all the unlocked characters and mark them as 'seen'
		for (int i = 0; i < characters.Length; i++)
		{
			// Only the last call passes true, so any batched work in MarkUnlockedItemAsViewed can
			// run once.
			bool isLast = (i == characters.Length - 1);
			AppManager.MarkUnlockedItemAsViewed(characters[i].unlockableData.ID, isLast);
		}

		return true;
	}

	/// <summary>
	/// Occurs when a character sound should play
	/// </summary>
	private void OnPlaySound(MusicCharacterItem musicCharacterItem, MusicStageTier stageTier)
	{
		MusicCharacter musicCharacter = musicCharacterItem.MusicCharacter;
		ContentLicense license = AppManager.ActiveLicense;
		// The path is license name, MusicGame, Audio, then the audio name with the lower-case
		// tier, e.g. "X_top".
		string audioFilePath = Teldelix.Core.IO.FileHelper.PathCombine(license.Name, "MusicGame", "Audio", string.Format("{0}_{1}", musicCharacter.AudioName, stageTier.ToString().ToLower()));
		AudioClip audioClip = Resources.Load(audioFilePath, typeof(AudioClip)) as AudioClip;
		if (audioClip == null)
			Debug.LogError("Audio Null");

		// A source counts as free when it is not playing, so a stopped character's source is
		// reused.
		MusicCharacterAudioSource audioSource = GetFreeAudioSource();
		if (audioSource == null)
			Debug.LogError("Audio Source is Null");
		
		audioSource.MusicCharacter = musicCharacter;
		audioSource.Audio.loop = true;
		audioSource.Audio.clip = audioClip;

		// Setup the animations
		int totalFrames = musicCharacter.Animator.TotalFrames;
		// Reset before measuring size so the size comes from the first frame.
		musicCharacter.Animator.GoToKeyframe(0);

		// Grab the current size of the animation (unfortunately we need to do this since trimming can change the size)
		(musicCharacter.Widget as UIAnimationWidget).UpdateAnimationSize();
		musicCharacterItem.UpdateAnimationSize(true);

		// Handle setting up the looping
		switch (stageTier)
		{
			case MusicStageTier.Top:
				// Top tier should play the "idle" animation with loop disabled so that it only plays once and animates till the end
				musicCharacter.Animator.LoopAnimation = false;
				break;
			case MusicStageTier.Middle:
				// Middle is the full animation loop
				musicCharacter.Animator.LoopAnimation = true;
				musicCharacter.Animator.GoToKeyframe(0);
				musicCharacter.Animator.LoopFromKeyframe = 0;
				musicCharacter.Animator.LoopToKeyframe = musicCharacter.Animator.TotalFrames;
				break;
			case MusicStageTier.Bottom:
				// Bottom is the "dance" half of the animation
				musicCharacter.Animator.LoopAnimation = true;
				// Bottom uses the second half; with 96 frames it starts at frame 48 and loops 48
				// to 96.
				musicCharacter.Animator.GoToKeyframe(totalFrames / 2);
				musicCharacter.Animator.LoopFromKeyframe = totalFrames / 2;
				musicCharacter.Animator.LoopToKeyframe = totalFrames;
				break;
		}

		// Setup the tempo tracking
		double timeSinceLastDownBeat = AudioSettings.dspTime - _startTime;
		// At 123 BPM one beat is about 0.488 s, and the 16-beat loop is about 7.8 s.
		double timePerBeat = 60.0 / _bpm;

		// If the music hasn't been started yet then we should start playing the music now. Otherwise we
		// need to sync the character up with where the music is at
		if (!_musicPlaying)
		{
			// Set the global start time
			_startTime = AudioSettings.dspTime;
			timeSinceLastDownBeat = 0.0;

			// Start the music from the beginning
			audioSource.Audio.timeSamples = 0;
			audioSource.Audio.Play();
			musicCharacter.Animator.Play();
			_musicPlaying = true;

			if (stageTier == MusicStageTier.Top)
			{
				// The animation duration will be dependent upon the BPM, number of sections (Musical Measures) in a loop, the number of DownBeats in a measure,
				// and the number of sub frame (sub beats) in a beat
				double waitDuration = timePerBeat * 16.0;
				// Time left until the next 16-beat boundary, e.g. 2 s into a 7.8 s loop waits
				// about 5.8 s.
				double animationWaitTime = waitDuration - (timeSinceLastDownBeat % waitDuration);
				
				if (musicCharacter.HasVocal)
				{
					// Start the vocals to play at the same time as the music
					string vocalAudioFilePath = string.Format("{0}_vocal", audioFilePath);
					AudioClip vocalAudioClip = Resources.Load(vocalAudioFilePath, typeof(AudioClip)) as AudioClip;
					if (vocalAudioClip == null)
						Debug.LogError("Vocal Audio Null");
					
					_vocalAudioSource.MusicCharacter = musicCharacter;
					_vocalAudioSource.Audio.loop = false;
					_vocalAudioSource.Audio.clip = vocalAudioClip;
					_vocalAudioSource.Audio.timeSamples = 0;
					_vocalAudioSource.Audio.Play();

					// Now schedule the vocal to start back up on a later beat
					float vocalWaitTime = (float)waitDuration * 4.0f; // Schedule it a few beats in the future since there is a bit of processing happening
					// Four loops ahead, about 31 s at 123 BPM.
					_musicGameVocalQueue.AddCharacter(musicCharacterItem, vocalWaitTime);
				}
				
				_musicGameAnimationQueue.AddCharacter(musicCharacterItem, stageTier, (float)animationWaitTime);
			}
		}
		else
		{
			// Determine how far to wait to start playing the new character - This is a calculation based on DownBeats
			double timeToNextDownBeat = timePerBeat - (timeSinceLastDownBeat % timePerBeat);

			// 1) Compute the global time when the next *song‐wrap* will occur
			double nextWrap = AudioSettings.dspTime + timeToNextDownBeat;

			// 2) figure out where in the full song you would be at that moment
			//    and compute your offset into the clip:
			double songElapsedAtWrap = (nextWrap - _startTime) % (timePerBeat * 16);
			
			// 3) normalize
			float normalizedElapsedTime = (float)songElapsedAtWrap / (float)(timePerBeat * 16);

			// 4) Get the audio source clips total samples - We need to do this since the clips are different lengths
			int totalMusicSamples = audioSource.Audio.clip.samples;
			// The fraction is mapped onto this clip's own length, so clips of different lengths
			// line up at the same point in the loop.
			int offsetSamples = (int)(normalizedElapsedTime * totalMusicSamples);
			
			// 5) Set the music sample positions
			audioSource.Audio.timeSamples = offsetSamples;
			
			// 6) Start the music up together on the next DownBeat
			audioSource.Audio.PlayScheduled(nextWrap);

			// Setup the animation offsets
			int animationFromFrame = 0;

			switch (stageTier)
			{
				case MusicStageTier.Top:
					// Approx seconds the wait will need to offset an animation to make it sync it up to the audio playing
					float fps = musicCharacter.Animator.FPS / 48f;
					float totalAnimationFlipTime = (totalFrames * normalizedElapsedTime);
					float totalDelayTime = totalAnimationFlipTime * fps;
					// A frame past the end of the animation falls back to frame 0.
					animationFromFrame = Mathf.RoundToInt(totalDelayTime > totalFrames ? 0 : totalDelayTime);

					// Schedule the vocals to play at just the right time
					if (musicCharacter.HasVocal)
					{
						string vocalAudioFilePath = string.Format("{0}_vocal", audioFilePath);
						AudioClip vocalAudioClip = Resources.Load(vocalAudioFilePath, typeof(AudioClip)) as AudioClip;
						if (vocalAudioClip == null)
							Debug.LogError("Vocal Audio Null");
						
						_vocalAudioSource.MusicCharacter = musicCharacter;
						_vocalAudioSource.Audio.loop = false;
						_vocalAudioSource.Audio.clip = vocalAudioClip;
						
						// Now schedule the vocal to start back up on a later beat
						double vocalWaitDuration = timePerBeat * 16.0;
						// Waits until the next 16-beat boundary so the vocal restarts at the top
						// of the loop.
						float vocalWaitTime = (float)vocalWaitDuration - (float)timeSinceLastDownBeat % (float)vocalWaitDuration;
						_musicGameVocalQueue.AddCharacter(musicCharacterItem, vocalWaitTime);
					}
					break;
				case MusicStageTier.Middle:
					// Full animation forward
					animationFromFrame = Mathf.RoundToInt(totalFrames * normalizedElapsedTime);
					break;
				case MusicStageTier.Bottom:
					// Only half of the animation forward
					float halfFrames = totalFrames / 2f;
					// Bottom maps progress into the second half, e.g. 96 frames at 0.5 gives frame
					// 72.
					animationFromFrame = Mathf.RoundToInt((halfFrames * normalizedElapsedTime) + halfFrames);
					break;
			}

			musicCharacter.Animator.GoToKeyframe(animationFromFrame);

			// Play (which will schedule the animation to start up on the next downbeat)
			_musicGameAnimationQueue.AddCharacter(musicCharacterItem, stageTier, (float)timeToNextDownBeat);
		}
	}

	/// <summary>
	/// Occurs when a character sound should be stopped
	/// </summary>
	private void OnStopSound(MusicCharacterItem musicCharacterItem, MusicStageTier stageTier)
	{
		MusicCharacter musicCharacter = musicCharacterItem.MusicCharacter;

		// Clear both queues first so a pending callback cannot restart this character after it
		// stops.
		_musicGameAnimationQueue.RemoveCharacter(musicCharacterItem);
		_musicGameVocalQueue.RemoveCharacter(musicCharacterItem);

		// Reset the animation back to the idle state
		musicCharacter.Animator.Stop(musicCharacter.CarouselPauseKeyframe);

		// Grab the current size of the animation (unfortunately we need to do this since trimming can change the size)
		(musicCharacter.Widget as UIAnimationWidget).UpdateAnimationSize();
		musicCharacterItem.UpdateAnimationSize(true);
		
		// Stop the live vocal source
		if (_vocalAudioSource.MusicCharacter == musicCharacter)
			_vocalAudioSource.Audio.Stop();
		
		// Stop the music playing
		MusicCharacterAudioSource audioSource = GetAudioSource(musicCharacter);
		if (audioSource != null)
			audioSource.Audio.Stop();

		// When the last track stops, the next character restarts the beat clock from scratch.
		if (!GetMusicPlayState())
			_musicPlaying = false;
	}

	/// <summary>
	/// Occurs when we need to animate a character in the scene based on an appropriate tempo
	/// </summary>
	private void OnAnimateCharacter(MusicCharacterItem musicCharacterItem, MusicStageTier tier)
	{
		MusicCharacter musicCharacter = musicCharacterItem.MusicCharacter;

		MusicCharacterAudioSource audioSource = GetAudioSource(musicCharacter);
		int audioClipSamples = audioSource.Audio.clip.samples;
		float normalizedAudioProgress = (float)audioSource.Audio.timeSamples / (float)audioClipSamples;
		int totalFrames = musicCharacter.Animator.TotalFrames;
		int animationRestartFrame = 0;

		// Setup the tier specific frame counts
		switch (tier)
		{
			case MusicStageTier.Top:
				// Set the animation to playonce since the top tier will always start up the idle animation now
				musicCharacter.Animator.LoopAnimation = false;
				
				// Since we are starting at the top tier we need to reschedule the animation to restart at the next DownBeat
				double timeSinceLastDownBeat = AudioSettings.dspTime - _startTime;
				double timePerBeat = 60.0 / _bpm;
				double nextDownBeat = timePerBeat * 16.0;
				double animationWaitTime = nextDownBeat - (timeSinceLastDownBeat % nextDownBeat);
				// Top tier plays once, so it queues itself again for the next 16-beat boundary.
				_musicGameAnimationQueue.AddCharacter(musicCharacterItem, tier, (float)animationWaitTime);

				// Approx seconds the wait will need to offset an animation to make it sync it up to the audio playing
				float fps = musicCharacter.Animator.FPS / 48f;
				float totalAnimationFlipTime = (totalFrames * normalizedAudioProgress);
				float totalDelayTime = totalAnimationFlipTime * fps;
				animationRestartFrame = Mathf.RoundToInt(totalDelayTime > totalFrames ? 0 : totalDelayTime);
				break;
			case MusicStageTier.Middle:
				animationRestartFrame = Mathf.RoundToInt(totalFrames * normalizedAudioProgress);
				break;
			case MusicStageTier.Bottom:
				float halfFrames = totalFrames / 2f;
				animationRestartFrame = Mathf.RoundToInt((halfFrames * normalizedAudioProgress) + halfFrames);
				break;
		}

		musicCharacter.Animator.GoToKeyframe(animationRestartFrame);
		
		// Start the animation up again - this should support instances where the animation might be stopped
		musicCharacter.Animator.Play();
	}

	/// <summary>
	/// Occurs when we need to restart the vocal for a character
	/// </summary>
	private void OnPlayVocal(MusicCharacterItem musicCharacterItem)
	{
		double timePerBeat = 60.0 / _bpm;
		double waitDuration = timePerBeat * 16.0;
		float vocalWaitTime = (float)waitDuration * 4.0f; // Schedule it a few beats in the future
	
		// Restart the live vocal source
		_vocalAudioSource.Audio.timeSamples = 0;
		_vocalAudioSource.Audio.Play();
		
		// Now schedule the vocal to start back up on a later beat
		_musicGameVocalQueue.AddCharacter(musicCharacterItem, vocalWaitTime);
	}

	private MusicCharacterAudioSource GetFreeAudioSource()
	{
		for (int i = 0; i < _audioSources.Count; i++)
		{
			if (!_audioSources[i].Audio.isPlaying)
				return _audioSources[i];
		}

		Debug.LogError("There are no free audio sources");
		return null;
	}

	/// <summary>
	/// Matches by character reference; returns null when the character has no source.
	/// </summary>
	private MusicCharacterAudioSource GetAudioSource(MusicCharacter character)
	{
		for (int i = 0; i < _audioSources.Count; i++)
		{
			if (_audioSources[i].MusicCharacter == character)
				return _audioSources[i];
		}

		Debug.LogError("Can't find the AudioSource based on MusicCharacter");
		return null;
	}

	/// <summary>
	/// Checks to see if there are any characters currently active on the stage
	/// </summary>
	private bool GetMusicPlayState()
	{
		for (int i = 0; i < _audioSources.Count; i++)
		{
			if(_audioSources[i].Audio.isPlaying)
				return true;
		}

		return false;
	}
}
