using UnityEngine;

using Teldelix.Core.Events;
using Teldelix.Core.Input;
using Teldelix.Core.OutOfProcess;
using Teldelix.Core.Server.HTTP;
using Teldelix.Core.Timing;


namespace Teldelix.Core
{
	/// <summary>
	/// The persistent object that initializes the framework's managers, pumps them every frame and
	/// flushes the scene scope when a scene changes.
	/// </summary>
	public sealed class Global : MonoBehaviour
	{
		/// <summary>
		/// Null until the first scene has called Initialize.
		/// </summary>
		public static Global instance;

		public static Scenes.Scene scene;

		/// <summary>
		/// Creates the persistent object once; later calls do nothing.
		/// </summary>
		public static void Initialize()
		{
			if (instance != null)
				return;

			GameObject globalObject = new GameObject("Global");
			DontDestroyOnLoad(globalObject);
			globalObject.AddComponent<Global>();
		}

		/// <summary>
		/// Drops what belongs to the scene being left: its events and its input listeners.
		/// </summary>
		public static void OnSceneChange()
		{
			EventManager.Flush(EventManager.EventScope.Scene);
			InputManager.Flush(InputManager.InputScope.Scene);
		}

		private void Awake()
		{
			instance = this;

			EventManager.Initialize();
			InputManager.Initialize();
			OOPManager.Initialize();
			RequestManager.Initialize();
		}

		private void Update()
		{
			InputManager.Update();
			OOPManager.Update();
			TimerManager.Update(Time.deltaTime);
			RequestManager.Update();
		}
	}
}
