/*
 * Runs a scene's startup. On awake it becomes the current scene and registers its three events. On
 * start it keeps the scene paused and loads each active entry of parts additively, one at a time,
 * in array order. A coroutine polls the current load each frame, reports weighted progress through
 * the loading event and OnSceneProgress, and moves to the next part when one finishes. After the
 * last part, the scene resumes, fires the loaded event with itself and calls OnSceneLoaded.
 * Subclasses hook in only through the virtual OnScene methods.
 */
using System.Collections;

using UnityEngine;

using Teldelix.Core.Events;


namespace Teldelix.Core.Scenes
{
	public class Scene : BaseBehaviour
	{
		public enum State
		{
			Idle,
			LoadingPart,
			Completed
		}

		public const string EVENT_SCENE_LOADED = "Scene_Loaded";
		public const string EVENT_SCENE_PAUSED = "Scene_Paused";
		public const string EVENT_SCENE_LOADING = "Scene_Loading";

		public static Scene instance;

		public ScenePartReference[] parts;

		protected int _loadingIndex = 0;
		/// <summary>
		/// Idle between parts, LoadingPart while an async load runs, and Completed once every part
		/// has been handled, which ends LoadUpdate.
		/// </summary>
		protected State _loadingState = State.Idle;
		protected AsyncOperation _loadingOperation = null;
		protected float _loadingRatio = 0;
		/// <summary>
		/// Sum of the LoadWeight of every part already finished or skipped; the current part's
		/// progress is added on top of it.
		/// </summary>
		protected float _loadingLoadedRatio = 0;

		protected EventObject _loadingCompleted = null;
		protected EventObject _loadingProgress = null;
		protected EventObject _eventPause = null;
		/// <summary>
		/// Starts true, so the Pause call in Load raises no event on the first load, and the later
		/// Resume fires the pause event with false.
		/// </summary>
		protected bool _isPaused = true;

		public bool IsPaused { get { return _isPaused; } }

		public void Pause()
		{
			if (_isPaused == false)
			{
				_isPaused = true;
				_eventPause.Call(new EventObjectParameter(_isPaused));
			}
		}

		public void Resume()
		{
			if (IsPaused == true)
			{
				_isPaused = false;
				_eventPause.Call(new EventObjectParameter(_isPaused));
			}
		}

		/// <summary>
		/// Sealed so a subclass cannot skip the global registration or the event setup; its own
		/// code goes in OnSceneAwake, which runs last.
		/// </summary>
		protected sealed override void OnBehaviourAwake()
		{
			instance = this;

			Global.Initialize();
			Global.scene = this;

			// A null array becomes empty, so Load takes the no-parts path and completes at once.
			if (parts == null)
			{
				parts = new ScenePartReference[0];
			}

			SetEvents();

			OnSceneAwake();
		}

		protected sealed override void OnBehaviourStart()
		{
			OnSceneStart();

			Load();
		}

		protected sealed override void OnBehaviourDestroy()
		{
			ClearEvents();
			OnSceneDestroy();

			Global.OnSceneChange();
		}

		protected virtual void OnSceneAwake() { }

		protected virtual void OnSceneStart() { }

		protected virtual void OnSceneDestroy() { }

		protected virtual void OnSceneLoaded() { }

		protected virtual void OnSceneProgress(float progress) { }

		#region Internal Logic

		private void Load()
		{
			// we set the scene to puase until it is loaded...
			Pause();

			_loadingIndex = 0;
			_loadingRatio = 0;
			_loadingLoadedRatio = 0;
			_loadingState = State.Idle;

			if (parts.Length > 0)
			{
				this.LoadSceneParts();
				StartCoroutine(LoadUpdate());
			}
			else
			{
				LoadComplete();
			}
		}

		private void LoadSceneParts()
		{
			if (_loadingIndex < parts.Length)
			{
				// Inactive parts are not loaded but still go through ScenePartLoaded, so their
				// weight is counted and the index advances.
				if (parts[_loadingIndex].IsActive == true)
				{
					_loadingOperation = Application.LoadLevelAdditiveAsync(parts[_loadingIndex].SceneName);
					_loadingState = State.LoadingPart;
				}
				else
				{
					ScenePartLoaded();
				}
			}
			else
			{
				LoadComplete();
			}
		}

		private IEnumerator LoadUpdate()
		{
			 if (_loadingState == State.Idle)
			 {
				 yield return null;
			 }
			
			 // If every part was inactive, the chain of ScenePartLoaded calls has already set
			 // Completed before the coroutine starts, so the loop body never runs.
			 while (_loadingState != State.Completed)
			 {
				if (_loadingOperation != null)
				{
					if (_loadingOperation.isDone)
					{
						_loadingState = State.Idle;
						ScenePartLoaded();
					}
					else
					{
						// With weights 0.3 and 0.7 and the second part at progress 0.5, this gives
						// 0.3 + 0.7 * 0.5 = 0.65; the ratio ends at the sum of the weights, not at
						// a fixed 1.
						_loadingRatio = _loadingLoadedRatio + (parts[_loadingIndex].LoadWeight * _loadingOperation.progress);
						LoadProgress(_loadingRatio);
					}
				}
				else
				{
					_loadingState = State.Completed;
				}

				yield return null;
			 }

			LoadComplete();
		}

		private void LoadProgress(float ratio)
		{
			_loadingProgress.Call(new EventObjectParameter(ratio));

			OnSceneProgress(ratio);
		}

		private void LoadComplete()
		{
			_loadingState = State.Idle;
			
			// notfiy scene is complete and now we can display
			Resume();
			_loadingCompleted.Call(new EventObjectParameter((object)this));

			OnSceneLoaded();
		}

		private void ScenePartLoaded()
		{
			_loadingLoadedRatio += parts[_loadingIndex].LoadWeight;
			_loadingIndex++;

			if (_loadingIndex < parts.Length)
			{
				LoadSceneParts();
			}
			else
			{
				_loadingState = State.Completed;
			}
		}

		#endregion


		#region Teldelix Events

		private void SetEvents()
		{
			_eventPause		= EventManager.RegisterEvent(EVENT_SCENE_PAUSED);
			_loadingCompleted	= EventManager.RegisterEvent(EVENT_SCENE_LOADED);
			_loadingProgress	= EventManager.RegisterEvent(EVENT_SCENE_LOADING);
		}

		private void ClearEvents()
		{
		}

		#endregion
	}
}
