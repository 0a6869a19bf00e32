using System;
using System.Collections;
using System.Collections.Generic;
using Teldelix.Core;
using Teldelix.Jalvavia.Managers;
using UnityEngine;

namespace Teldelix.Jalvavia.Audio
{
	/// <summary>
	/// Controls the playback of sound and music as a series of player pools,
	/// each pool associated with a specific audio bus. The control class uses
	/// the concept of a fading value that is abstract of whatever the bus is 
	/// controlling, giving the controller control over whatever value. The control
	/// class updates the result of the fading value each frame and passes it back 
	/// to the module through a delegate action.
	/// </summary>
	public sealed class AudioController : SingletonMonoBehaviour<AudioController>
	{
		#region Const Vars

		public const string MASTER_BUS = "MASTER";

		#endregion

		#region Vars

		/// <summary>
		/// Pools of audio sources that sounds can be played through.
		/// </summary>
		[SerializeField]
		private List<AudioBusInfo> _buses = new List<AudioBusInfo>();

		/// <summary>
		/// Cached audio clips that are always loaded into memory.
		/// Includes all audio events and clips requested to be cached
		/// runtime.
		/// </summary>
		[SerializeField]
		private List<CachedAudioClip> _cachedAudioClips = new List<CachedAudioClip>();

		/// <summary>
		/// Caches bus-associated fade coroutines so they can be
		/// terminated when they are no longer needed.
		/// </summary>
		private readonly Dictionary<string, LTDescr> _busFadeActions = new Dictionary<string, LTDescr>();

		#endregion

		#region Initialization

		/// <summary>
		/// Runs once per controller. The master bus gets no players here, so playing on it does
		/// nothing until CreateBus adds some.
		/// </summary>
		private void Awake()
		{
			// Insert master bus first
			_buses.Insert(0, new AudioBusInfo() { 
				name = MASTER_BUS,
				volume = 1f,
				pitch = 1f
			});

			// Finalize all bus audio source references
			_buses.ForEach(bus => {
				for(int i = 0; i < bus.audioSources.Count; i++)
				{
					// Null slots in the serialized list are filled with new players. The slot
					// index keeps each player's name unique within its bus.
					if(bus.audioSources[i] == null)
					{
						bus.audioSources[i] = CreateAudioSourcePlayer(bus, i);
					}
				}
			});
		}

		/// <summary>
		/// The controller lives for the whole run, so it ends the analytics session when the
		/// application quits.
		/// </summary>
		private void OnApplicationQuit()
		{
			AppManager.StopSession();
		}

		#endregion

		#region Runtime Control

		/// <summary>
		/// Creates an audio bus player pool at runtime.
		/// </summary>
		/// <param name="bus"></param>
		/// <param name="playerPoolSize"></param>
		public bool CreateBus(string bus, int playerPoolSize)
		{
			// Trimmed before the empty check so a whitespace-only name is rejected.
			bus = bus.Trim();
			if(string.IsNullOrEmpty(bus))
				return false;

			// Names are compared exactly, as every other bus lookup does.
			var busInfo = _buses.Find(c => c.name == bus);
			if(busInfo != null)
			{
				// Pools only grow: with 3 players, a request for 5 adds 2 and a request for 2 adds
				// none.
				if(busInfo.audioSources.Count < playerPoolSize)
				{
					playerPoolSize -= busInfo.audioSources.Count;
				}
				else
				{
					playerPoolSize = 0;
				}
			}
			else
			{
				busInfo = new AudioBusInfo() { 
					name = bus, 
					audioSources = new List<AudioSource>(playerPoolSize)
				};
				_buses.Add(busInfo);
			}

			for (int i = 0; i < playerPoolSize; i++ )
			{
				// Passing the current count continues the name numbering after the existing
				// players.
				busInfo.audioSources.Add(CreateAudioSourcePlayer(busInfo, busInfo.audioSources.Count));
			}

			return true;
		}

		#endregion

		#region Caching

		/// <summary>
		/// Removes any runtime audio clips that may be cached for quick
		/// playback. All audio that is part of defined Audio Events will
		/// remain cached per their clip result constraints. Only audio
		/// clips added via the runtime cache method will be flushed.
		/// </summary>
		public void ClearCachedClips()
		{
			_cachedAudioClips.ForEach(c => c.Dispose());
			_cachedAudioClips.Clear();
		}

		/// <summary>
		/// Attempts to cache the audio clip into memory with a given name if not already
		/// defined for playback. Audio clips that are cached will always remain cached 
		/// so that they have quick playback.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="path"></param>
		/// <param name="bus"></param>
		public void CacheAudioClip(string name, string path, string bus)
		{
			// The first registration of a name wins, and later calls with that name are ignored
			// even if path or bus differ. A path that fails to load adds nothing.
			if (_cachedAudioClips.Find(a => a.name == name) == null)
			{
				var clip = Resources.Load<AudioClip>(path);
				if(clip != null)
				{
					_cachedAudioClips.Add(new CachedAudioClip()
					{
						name = name,
						clip = clip,
						bus = bus
					});
				}
			}
		}

		/// <summary>
		/// Attempts to unload a cached clip out of memory. Any clip that is cached
		/// and out of memory that is played returns an empty value.
		/// </summary>
		/// <param name="name"></param>
		public void UnloadCachedAudioClip(string name)
		{
			var clip = _cachedAudioClips.Find(a => a.name == name);
			if(clip != null)
			{
				// Stop the referenced source before its clip is unloaded.
				if (clip.isReference && clip.referencedAudioSource.isPlaying)
				{
					clip.referencedAudioSource.Stop();
				}

				// Only the most recent completion wait is held here, so earlier callbacks for this
				// clip can still fire.
				if (clip.onCompleteCoroutine != null)
				{
					StopCoroutine(clip.onCompleteCoroutine);
				}

				// Dispose will destroy resource and free up memory resources
                clip.Dispose();

				_cachedAudioClips.Remove(clip);
			}
		}

		#endregion

		#region Playback Control
		/// <summary>
		/// Plays audio clip through the given bus with looping option.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="bus"></param>
		/// <param name="loop"></param>
		/// <returns></returns>
		public AudioClip Play(string name, string bus = MASTER_BUS, bool loop = false)
		{
			return Play(name, 1f, 1f, bus, loop);
		}

		/// <summary>
		/// Plays audio clip through the given bus with a completed delegate callback
		/// returned after the audio clip finishes it's playback.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="bus"></param>
		/// <param name="completed"></param>
		/// <returns></returns>
		public AudioClip Play(string name, string bus, Action completed)
		{
			// A null or empty bus falls back to master. A cached clip ignores this and uses its
			// own bus.
			if(string.IsNullOrEmpty(bus))
				bus = MASTER_BUS;

			// Looked up before playing so the wait can be stored on the entry and stopped by
			// UnloadCachedAudioClip.
			var cached = _cachedAudioClips.Find(a => a.name == name);
			var clip = Play(name, 1f, 1f, bus, false);
			if( (clip != null) && (completed != null))
			{
				// Fires after clip.length seconds whenever a clip was found, even if no free
				// player took it.
				var coroutine = StartCoroutine(WaitExecuteDelegate(clip.length, completed));
				if(cached != null)
				{
					cached.onCompleteCoroutine = coroutine;
				}
			}
			return clip;
		}

		/// <summary>
		/// Plays audio clip through the given bus with a completed delegate callback
		/// returned after the audio clip finishes it's playback.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="volume"></param>
		/// <param name="pitch"></param>
		/// <param name="bus"></param>
		/// <param name="completed"></param>
		/// <returns></returns>
		public AudioClip Play(string name, float volume, float pitch, string bus, Action completed)
		{
			var cached = _cachedAudioClips.Find(a => a.name == name);
			var clip = Play(name, volume, pitch, bus, false);
			if ((clip != null) && (completed != null))
			{
				// The clip lasts its length divided by the pitch it plays at.
				var coroutine = StartCoroutine(WaitExecuteDelegate(clip.length / Mathf.Abs(pitch), completed));
				if (cached != null)
				{
					cached.onCompleteCoroutine = coroutine;
				}
			}
			return clip;
		}

		/// <summary>
		/// Plays audio clip through the given bus.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="volume"></param>
		/// <param name="pitch"></param>
		/// <param name="bus"></param>
		public AudioClip Play(string name, float volume, float pitch, string bus = MASTER_BUS, bool loop = false)
		{
			// Search cached clips first for playback, otherwise - pull from
			// runtime out of resources by name.
			var cachedClip = _cachedAudioClips.Find(a => a.name == name);
			AudioClip clip = null;
			// Cached clips play on the bus they were registered with, never the bus argument, and
			// stay loaded after playback.
			if(cachedClip != null)
			{
				clip = cachedClip.clip;

				// Null when the bus is unknown or every player is busy. The clip is then not
				// played but is still returned.
				var audioSource = GetFreeAudioBusPlayer(cachedClip.bus);
				if(audioSource != null)
				{
					var busInfo = _buses.Find(c => c.name == cachedClip.bus);
					if(busInfo != null)
					{
						// Per-play values scale the bus values: volume 0.5 on a bus at 0.8 gives
						// 0.4.
						audioSource.volume = volume * busInfo.volume;
						audioSource.pitch = pitch * busInfo.pitch;
					}

					audioSource.clip = clip;
					audioSource.loop = loop;
					audioSource.Play();
				}
			}
			else
			{
				// Uncached names are Resources paths, loaded anew on each call.
				clip = Resources.Load<AudioClip>(name);
				if(clip != null)
				{
					var audioSource = GetFreeAudioBusPlayer(bus);
					if(audioSource != null)
					{
						var busInfo = _buses.Find(c => c.name == bus);
						if(busInfo != null)
						{
							audioSource.volume = volume * busInfo.volume;
							audioSource.pitch = pitch * busInfo.pitch;
						}

						audioSource.clip = clip;
						audioSource.loop = loop;
						audioSource.Play();

						// Only one-shot clips are unloaded after playing; looped clips stay on
						// their player.
						if(!loop)
						{
							StartCoroutine(WaitUnloadAudioClip(clip.length / Mathf.Abs(audioSource.pitch), audioSource, clip));
						}
					}
				}
				else
				{
					Debug.LogError(string.Format("Could not find audio clip '{0}' to play.", name));
				}
			}

			return clip;
		}
		/// <summary>
		/// Mutes or unmutes a bus.
		/// </summary>
		/// <param name="bus"></param>
		/// <param name="mute"></param>
		public void MuteBus(string bus, bool mute)
		{
			var busInfo = _buses.Find(c => c.name == bus);
			if (busInfo != null)
			{
				// Only existing players change. Players added later by CreateBus start unmuted.
				busInfo.audioSources.ForEach(a => a.mute = mute);
			}
		}

		/// <summary>
		/// Updates the volume of the bus to a given value.
		/// </summary>
		/// <param name="bus"></param>
		/// <param name="volume"></param>
		public void BusVolume(string bus, float volume)
		{
			var busInfo = _buses.Find(c => c.name == bus);
			if (busInfo != null)
			{
				// Sets every player to the bus value, replacing the per-play volume factor applied
				// in Play.
				busInfo.volume = volume;
				busInfo.audioSources.ForEach(a => a.volume = volume);
			}
		}

		/// <summary>
		/// Updates the pitch of the bus to a given value.
		/// </summary>
		/// <param name="bus"></param>
		/// <param name="pitch"></param>
		public void BusPitch(string bus, float pitch)
		{
			var busInfo = _buses.Find(c => c.name == bus);
			if (busInfo != null)
			{
				busInfo.pitch = pitch;
				busInfo.audioSources.ForEach(a => a.pitch = pitch);
			}
		}

		/// <summary>
		/// Fades out audio according to bus.
		/// </summary>
		/// <param name="bus"></param>
		/// <param name="duration"></param>
		public void FadeOut(string bus, float duration)
		{
			var busInfo = _buses.Find(c => c.name == bus);
			if (busInfo != null)
			{
				LTDescr fadeAction = null;
				// Cancel a running fade first so two tweens never drive the same bus at once.
				if (_busFadeActions.ContainsKey(bus))
				{
					fadeAction = _busFadeActions[bus];
					fadeAction.cancel();
					_busFadeActions.Remove(bus);
				}

				// Starts from the current bus volume but still takes the full duration, so an
				// interrupted fade resumes from where it stopped.
				fadeAction = LeanTween.value(gameObject, OnUpdateBusVolume, busInfo.volume, 0f, duration);
				// The bus is passed as a parameter so one update handler and one completion
				// handler serve every bus.
				fadeAction.setOnUpdateParam(busInfo);
				fadeAction.setOnComplete(OnBusVolumeFadeComplete);
				fadeAction.setOnCompleteParam(busInfo);
				_busFadeActions.Add(bus, fadeAction);
			}
		}

		private void OnUpdateBusVolume(float value, object bus)
		{
			var busInfo = bus as AudioBusInfo;

			busInfo.volume = value;
			for( int i = 0; i < busInfo.audioSources.Count; i++ )
			{
				// Players get the value rounded to two places while the bus keeps it exact, e.g.
				// 0.456 becomes 0.46. Per-play factors are replaced.
				busInfo.audioSources[i].volume = (float)(Math.Round(value, 2));
			}
		}

		private void OnBusVolumeFadeComplete(object bus)
		{
			var busInfo = bus as AudioBusInfo;
			// Drops the finished tween so the next fade does not cancel it.
			_busFadeActions.Remove(busInfo.name);
		}

		/// <summary>
		/// Fades in audio according to bus.
		/// </summary>
		/// <param name="bus"></param>
		/// <param name="duration"></param>
		public void FadeIn(string bus, float duration)
		{
			var busInfo = _buses.Find(c => c.name == bus);
			if (busInfo != null)
			{
				LTDescr fadeAction = null;
				if (_busFadeActions.ContainsKey(bus))
				{
					fadeAction = _busFadeActions[bus];
					fadeAction.cancel();
					_busFadeActions.Remove(bus);
				}

				// Always targets full volume, not any level set earlier through BusVolume.
				fadeAction = LeanTween.value(gameObject, OnUpdateBusVolume, busInfo.volume, 1f, duration);
				fadeAction.setOnUpdateParam(busInfo);
				fadeAction.setOnComplete(OnBusVolumeFadeComplete);
				fadeAction.setOnCompleteParam(busInfo);
				_busFadeActions.Add(bus, fadeAction);
			}
		}

		#endregion

		#region Helpers

		private AudioSource CreateAudioSourcePlayer(AudioBusInfo bus, int suffix)
		{
			// Names come out like "SFX_AudioElement_2".
			var go = new GameObject(string.Format("{0}_AudioElement_{1}", bus.name, suffix));
			// Parented to the controller so the players live and are destroyed with it.
			go.transform.parent = transform;
			var audioSource = go.AddComponent<AudioSource>();
			audioSource.playOnAwake = false;
			return audioSource;
		}

		#endregion

		#region Coroutine Pools

		private IEnumerator Fade(AudioBusInfo bus, float duration, bool fadeOut)
		{
			if(bus != null)
			{
				float startTime = Time.time;
				float elapsedTime = 0;

				if(fadeOut)
				{
					float volume;
					while(bus.volume > 0f)
					{
						elapsedTime = Time.time - startTime;
						volume = Mathf.Lerp(bus.volume, 0f, elapsedTime / duration);
						bus.volume = volume;
						bus.audioSources.ForEach(a => a.volume *= volume);
						yield return null;
					}
				}
				else
				{
					float volume;
					while(bus.volume < 1f)
					{
						elapsedTime = Time.time - startTime;
						volume = Mathf.Lerp(bus.volume, 1f, elapsedTime / duration);
						bus.volume = volume;
						bus.audioSources.ForEach(a => a.volume *= volume);
						yield return null;
					}
				}

				_busFadeActions.Remove(bus.name);
			}
		}

		/// <summary>
		/// WaitForSeconds counts scaled time, so changing the time scale changes when the callback
		/// runs.
		/// </summary>
		private IEnumerator WaitExecuteDelegate(float time, Action action)
		{
			yield return new WaitForSeconds(time);

			if (action != null)
			{
				action();
			}
		}

		private AudioSource GetFreeAudioBusPlayer(string bus)
		{
			AudioSource source = null;
			var busInfo = _buses.Find(c => c.name == bus);
			if (busInfo != null)
			{
				// Takes the first player in list order that has no clip or is not playing; a
				// paused player counts as free.
				source = busInfo.audioSources.Find(a => ((a.clip == null) || (a.isPlaying == false)));
			}
			return source;
		}

		private IEnumerator WaitUnloadAudioClip(float time, AudioSource audioSource, AudioClip clip)
		{
			yield return new WaitForSeconds(time);
			// Destroy audio clip out of memory since it is finished playing and
			// not required to be cached.
			Resources.UnloadAsset(clip);
			// A cleared clip marks the player as free for GetFreeAudioBusPlayer; a player that
			// has since taken another clip keeps it.
			if (audioSource.clip == clip)
			{
				audioSource.clip = null;
			}
		}

		#endregion
	}
}
