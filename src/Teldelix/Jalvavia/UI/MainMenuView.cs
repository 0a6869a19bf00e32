/*
 * Main menu that builds one widget per content license inside a grid and relays each widget's
 * activity launch request out through LaunchLicenseActivity. It also exposes the scroll view's
 * horizontal position.
 */
using System;
using System.Collections.Generic;
using Teldelix.Jalvavia.UI.Common;
using Teldelix.Jalvavia.Defines;
using UnityEngine;
using Teldelix.Jalvavia.UI.License;
using Teldelix.Jalvavia.Data;

namespace Teldelix.Jalvavia.UI
{
	public class MainMenuView : Menu
	{
		/// <summary>
		/// Reads or writes only the x of the scroll view's local position; y and z are kept.
		/// </summary>
		public float ScrollerOffset
		{
			get
			{
				return _scrollView.transform.localPosition.x;
			}
			set
			{
				Vector3 localPosition = _scrollView.transform.localPosition;
				localPosition.x = value;
				_scrollView.transform.localPosition = localPosition;
			}
		}

		public event Action<Guid, ActivityType> LaunchLicenseActivity;
		[SerializeField]
		private UIGrid licenseContainer;

		[SerializeField]
		private UIScrollView _scrollView;

		private List<LicenseWidget> _licenseList = new List<LicenseWidget>();

		public void AddLicense(ContentLicense license)
		{
			LicenseWidget licenseWidgetPrefab;
			string licenseWidgetPath;

			// Loads the LicenseWidget prefab named after the license from the resources
			licenseWidgetPath = license.Name + "/" + license.Name;
			licenseWidgetPrefab = Resources.Load<LicenseWidget>(licenseWidgetPath);

			var licenseWidget = Instantiate(licenseWidgetPrefab) as LicenseWidget;
			licenseWidget.transform.parent = licenseContainer.transform;
			licenseWidget.transform.localScale = Vector3.one;

			licenseWidget.License = license.ID;

			if(licenseWidget != null)
			{
				// The list is kept so that OnMenuDestroy can detach every launch handler.
				_licenseList.Add(licenseWidget);
				
				licenseWidget.launchActivity += OnLicenseActivityLaunch;
			}
		}

		protected override void OnMenuDestroy()
		{
			base.OnMenuDestroy();

			//It would be more efficient to remove licenses as they were deactivated, but probably unnecessary.
			for(var i=0; i<_licenseList.Count; ++i)
			{
				_licenseList[i].launchActivity -= OnLicenseActivityLaunch;
			}
		}

		void OnLicenseActivityLaunch (Guid license, ActivityType activity)
		{
			if(LaunchLicenseActivity != null)
			{
				LaunchLicenseActivity(license, activity);
			}
		}
	}
}
