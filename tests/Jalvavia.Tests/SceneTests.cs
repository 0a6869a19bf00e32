/*
 * Loads two test scenes in turn and checks, through a log shared by both, that the first runs
 * awake, start and loaded and becomes Global.scene. It is then destroyed before the second wakes.
 * A scene-loaded listener added before the first load receives only the first scene's event.
 */
using System.Collections.Generic;
using Teldelix.Core;
using Teldelix.Core.Events;
using Teldelix.Core.Scenes;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class CoreTestSceneA : Scene
	{
		/// <summary>
		/// Static and written by scene B too, so one list holds the order across both scenes; the
		/// test clears it first.
		/// </summary>
		public static readonly List<string> Log = new List<string>();

		protected override void OnSceneAwake() { Log.Add("A awake"); }
		protected override void OnSceneStart() { Log.Add("A start"); }
		protected override void OnSceneLoaded() { Log.Add("A loaded"); }
		protected override void OnSceneDestroy() { Log.Add("A destroy"); }
	}

	public class CoreTestSceneB : Scene
	{
		protected override void OnSceneAwake() { CoreTestSceneA.Log.Add("B awake"); }
		protected override void OnSceneLoaded() { CoreTestSceneA.Log.Add("B loaded"); }
	}

	public class SceneTests : CoreTestBase
	{
		[Fact]
		public void ALoadedSceneRunsItsLifeCycleAndTheNextLoadReplacesIt()
		{
			List<string> log = CoreTestSceneA.Log;
			log.Clear();
			List<object> loaded = new List<object>();
			EventManager.AddListener(Scene.EVENT_SCENE_LOADED, p => loaded.Add(p.Value.Object));

			Application.LoadLevel("CoreTestSceneA");
			RunFrames(2);

			CoreTestSceneA a = (CoreTestSceneA)Object.FindObjectOfType(typeof(CoreTestSceneA));
			Assert.Equal(new[] { "A awake", "A start", "A loaded" }, log);
			Assert.Equal(new object[] { a }, loaded);
			Assert.Same(a, Global.scene);
			Assert.False(a.IsPaused);

			Application.LoadLevel("CoreTestSceneB");
			RunFrames(2);

			// Once the scene object is destroyed, a == null holds.
			Assert.True(a == null);
			Assert.Equal(new[] { "A awake", "A start", "A loaded", "A destroy", "B awake", "B loaded" }, log);
			// The first scene's listener went with its scene scope.
			Assert.Single(loaded);
			Assert.IsType<CoreTestSceneB>(Global.scene);
		}
	}
}
