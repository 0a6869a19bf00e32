// Stand-in for the augmented-reality camera plug-in, as a device. The object tracker
// (TrackerManager.Instance.GetTracker<ObjectTracker>()) is started and stopped by the scanner. The
// host puts a product marker (a number) in front of the camera with VuforiaBehaviour.ShowMarker and
// takes it away with HideMarker (both stand-in only). The marker is seen only while the tracker runs:
// the state manager then lists one active trackable whose TrackableName is the marker's number.
using System.Collections.Generic;
using UnityEngine;

namespace Vuforia
{
	public abstract class Tracker
	{
		public bool IsActive { get; private set; }

		public virtual bool Start()
		{
			IsActive = true;
			return true;
		}

		public virtual void Stop()
		{
			IsActive = false;
		}
	}

	/// <summary>Finds product objects in the camera picture.</summary>
	public class ObjectTracker : Tracker
	{
	}

	public class TrackerManager
	{
		private static TrackerManager mInstance;
		private readonly ObjectTracker mObjectTracker = new ObjectTracker();
		private readonly StateManager mStateManager = new StateManager();

		public static TrackerManager Instance
		{
			get
			{
				if (mInstance == null) mInstance = new TrackerManager();
				return mInstance;
			}
		}

		public T GetTracker<T>() where T : Tracker
		{
			return mObjectTracker as T;
		}

		public StateManager GetStateManager()
		{
			return mStateManager;
		}
	}

	/// <summary>What the camera sees now.</summary>
	public class StateManager
	{
		private TrackableBehaviour mTarget;

		/// <summary>The trackables in view: the shown marker while the object tracker runs, else none.</summary>
		public IEnumerable<TrackableBehaviour> GetActiveTrackableBehaviours()
		{
			int? marker = VuforiaBehaviour.ShownMarker;
			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			if (!marker.HasValue || !tracker.IsActive) return new TrackableBehaviour[0];

			if (mTarget == null)
			{
				GameObject go = new GameObject("_ProductTarget");
				Object.DontDestroyOnLoad(go);
				mTarget = go.AddComponent<TrackableBehaviour>();
			}
			mTarget.TrackableName = marker.Value.ToString();
			return new TrackableBehaviour[] { mTarget };
		}
	}

	/// <summary>A target the camera can find; here a product marker, named by its number.</summary>
	public class TrackableBehaviour : MonoBehaviour
	{
		public string TrackableName { get; internal set; }
	}

	/// <summary>The AR camera. Stand-in only: the host shows it a product marker.</summary>
	public class VuforiaBehaviour : MonoBehaviour
	{
		private static int? mMarker;

		/// <summary>Stand-in only: the marker in front of the camera, or null.</summary>
		public static int? ShownMarker
		{
			get { return mMarker; }
		}

		/// <summary>Stand-in only: puts the product marker with this number in front of the camera.</summary>
		public static void ShowMarker(int number)
		{
			mMarker = number;
		}

		/// <summary>Stand-in only: takes the marker away.</summary>
		public static void HideMarker()
		{
			mMarker = null;
		}
	}
}
