using System;
using System.Collections.Generic;
using UnityEngine;
using Vuforia;

using Teldelix.UI;

namespace Teldelix.Jalvavia.UI
{
	/// <summary>
	/// Camera scanner screen. It starts the AR object tracker when shown and stops it when gone,
	/// raises ScanSuccess with the marker number each time a product marker comes into view, and
	/// raises ScannerInitializationErrorOccured when no tracker is available.
	/// </summary>
	public class ScannerView : View
	{
		[SerializeField]
		private UIButton _closeButton;

		[SerializeField]
		private UIButton _helpButton;

		[SerializeField]
		private UIButton _randomTokenButton;

		/// <summary>
		/// Markers seen in the previous frame, so a marker held in view is reported once.
		/// </summary>
		private readonly HashSet<int> _markersInView = new HashSet<int>();

		private bool _trackerAvailable;

		public event Action<int> ScanSuccess;
		public event Action ScannerInitializationErrorOccured;
		public event Action OnClose;
		public event Action OnHelp;
		public event Action RandomTokenPressed;

		protected override void OnViewStart()
		{
			EventDelegate.Add(_closeButton.onClick, OnCloseButtonPressed);
			EventDelegate.Add(_helpButton.onClick, OnHelpButtonPressed);
			EventDelegate.Add(_randomTokenButton.onClick, OnRandomTokenButtonPressed);

			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			_trackerAvailable = tracker != null;
			if (_trackerAvailable)
			{
				tracker.Start();
			}
			else if (ScannerInitializationErrorOccured != null)
			{
				ScannerInitializationErrorOccured();
			}
		}

		protected override void OnViewDestroy()
		{
			EventDelegate.Remove(_closeButton.onClick, OnCloseButtonPressed);
			EventDelegate.Remove(_helpButton.onClick, OnHelpButtonPressed);
			EventDelegate.Remove(_randomTokenButton.onClick, OnRandomTokenButtonPressed);

			// Leaving the scanner switches the camera tracking off.
			ObjectTracker tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
			if (tracker != null)
			{
				tracker.Stop();
			}
		}

		private void Update()
		{
			if (!_trackerAvailable)
			{
				return;
			}

			// Only a running tracker reports trackables, so nothing is seen while a popup has it
			// stopped. Target names are the product marker numbers.
			var inView = new HashSet<int>();
			foreach (TrackableBehaviour trackable in TrackerManager.Instance.GetStateManager().GetActiveTrackableBehaviours())
			{
				int marker;
				if (int.TryParse(trackable.TrackableName, out marker))
				{
					inView.Add(marker);
				}
			}

			foreach (int marker in inView)
			{
				if (!_markersInView.Contains(marker) && ScanSuccess != null)
				{
					ScanSuccess(marker);
				}
			}

			_markersInView.Clear();
			_markersInView.UnionWith(inView);
		}

		private void OnCloseButtonPressed()
		{
			if (OnClose != null)
			{
				OnClose();
			}
		}

		private void OnHelpButtonPressed()
		{
			if (OnHelp != null)
			{
				OnHelp();
			}
		}

		private void OnRandomTokenButtonPressed()
		{
			if (RandomTokenPressed != null)
			{
				RandomTokenPressed();
			}
		}
	}
}
