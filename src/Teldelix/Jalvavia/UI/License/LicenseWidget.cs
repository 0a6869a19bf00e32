using System;
using UnityEngine;
using Teldelix.Jalvavia.Defines;

namespace Teldelix.Jalvavia.UI.License
{
	/// <summary>
	/// Main menu tile of one license: each activity button raises launchActivity with the license
	/// and the activity at the same position in _activities.
	/// </summary>
	public class LicenseWidget : MonoBehaviour
	{
		[SerializeField]
		private UIButton[] _activityButtons;

		[SerializeField]
		private ActivityType[] _activities;

		private Guid _license;

		public event Action<Guid, ActivityType> launchActivity;

		public Guid License
		{
			set { _license = value; }
		}

		private void Start()
		{
			for (int i = 0; i < _activityButtons.Length; i++)
			{
				ActivityType activity = _activities[i];
				EventDelegate.Add(_activityButtons[i].onClick, () => OnActivityPressed(activity));
			}
		}

		private void OnActivityPressed(ActivityType activity)
		{
			if (launchActivity != null)
			{
				launchActivity(_license, activity);
			}
		}
	}
}
