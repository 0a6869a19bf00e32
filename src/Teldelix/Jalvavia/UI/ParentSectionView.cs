/*
 * Parent section menu with two buttons, one for each chart, each relayed to its own event.
 */
using System;
using Teldelix.UI;
using Teldelix.Core.Input;
using UnityEngine;

namespace Teldelix.Jalvavia.UI
{
	public class ParentSectionView : View
	{
		public event Action pottyChart;
		public event Action dailyChart;
		
		[SerializeField]
		private UIButton pottyChartButton;
		
		[SerializeField]
		private UIButton dailyChartButton;
		
		protected override void OnViewStart()
		{
			EventDelegate.Add(pottyChartButton.onClick, OnPottyChartReleased);
			EventDelegate.Add(dailyChartButton.onClick, OnDailyChartReleased);
		}
		
		protected override void OnViewDestroy()
		{
			EventDelegate.Remove(pottyChartButton.onClick, OnPottyChartReleased);
			EventDelegate.Remove(dailyChartButton.onClick, OnDailyChartReleased);
		}
		
		/// <summary>
		/// Raises pottyChart only when a listener is attached.
		/// </summary>
		private void OnPottyChartReleased ()
		{
			if(pottyChart != null)
			{
				pottyChart();
			}
		}
		
		private void OnDailyChartReleased ()
		{
			if(dailyChart != null)
			{
				dailyChart();
			}
		}
	}
}
