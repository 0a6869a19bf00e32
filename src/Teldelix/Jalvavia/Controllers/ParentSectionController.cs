/*
 * Shows the parent menu and turns its potty chart and daily chart buttons into completion results.
 * OnViewAdded subscribes the two handlers and OnViewOutStarted removes them. Each handler
 * increments and logs its launch counter, plays the click sound and then calls TriggerComplete.
 */
using Teldelix.Core;
using Teldelix.Jalvavia.Audio;
using Teldelix.Jalvavia.Defines;
using Teldelix.Jalvavia.Managers;
using Teldelix.Jalvavia.UI;
using UnityEngine;

namespace Teldelix.Jalvavia.Controllers
{
	public class ParentSectionController : Controller<ParentSectionView>
	{
		/// <summary>
		/// Values handed to TriggerComplete as ints. Only POTTY_CHART and DAILY_CHART are raised in
		/// this controller.
		/// </summary>
		public enum ParentSectionResult
		{
			CLOSE = 0,
			PARENT_TIPS = 1,
			POTTY_CHART = 2,
            DAILY_CHART = 3
        }

		public ParentSectionController() : base("ParentSectionUI", 1) {
		}
	
		protected override void OnViewAdded() {
			_view.pottyChart += new System.Action(OnPottyChart);
			_view.dailyChart += new System.Action(OnDailyChart);
		}

		protected override void OnViewOutStarted() {
			_view.pottyChart -= new System.Action(OnPottyChart);
			_view.dailyChart -= new System.Action(OnDailyChart);
		}

		protected void OnPottyChart() {
            //FLURRY
            int pottyCount = Analytics.GetDataAndIncrement(Analytics.DATA_POTTY_CHART_LAUNCH_NUM);
            var paramsPotty = Analytics.CreateParamDictionary("", pottyCount.ToString(), "", "");
            FlurryAnalyticsManager.LogEvent(Analytics.POTTY_CHART_SELECTED, paramsPotty);
            PlayUIButtonClickSound();            
            //FLURRY

            TriggerComplete((int)ParentSectionResult.POTTY_CHART);
		}

        protected void OnDailyChart() {
            //FLURRY
            int chartCount = Analytics.GetDataAndIncrement(Analytics.DATA_CUSTOM_CHART_LAUNCH_NUM);
            var paramsChart = Analytics.CreateParamDictionary("", chartCount.ToString(), "", "");
            FlurryAnalyticsManager.LogEvent(Analytics.CUSTOM_CHART_SELECTED, paramsChart);
            PlayUIButtonClickSound();
            //FLURRY

            TriggerComplete((int)ParentSectionResult.DAILY_CHART);
        }
    } 
}
