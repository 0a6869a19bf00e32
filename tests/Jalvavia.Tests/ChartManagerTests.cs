using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Teldelix.Core;
using Teldelix.Core.Preferences;
using Teldelix.Jalvavia.Data;
using Teldelix.Jalvavia.Managers;
using Xunit;

namespace Jalvavia.Tests
{
	public class ChartManagerTests : GameTestBase
	{
		[Fact]
		public void AChartSavedWithFewerRowsOrSlotsIsToppedUpOnEachPageWhenLoaded()
		{
			// As an earlier version saved it: page 0 has one short row, page 1 one full row.
			ChartData old = new ChartData { Name = "OldChart" };
			ChartTasksPage first = new ChartTasksPage(0, "Week 1");
			first.Set(new ChartTaskEntry(0, "Brush teeth", Guid.Empty, new List<ChartSlotEntry> { new ChartSlotEntry(0, true), new ChartSlotEntry(1) }));
			ChartTasksPage second = new ChartTasksPage(1, "Week 2");
			second.Set(new ChartTaskEntry(0, "Tidy up", Guid.Empty, Enumerable.Range(0, 4).Select(slot => new ChartSlotEntry(slot)).ToList()));
			old.Set(first);
			old.Set(second);
			SingletonMonoBehaviour<PrefsManager>.instance.SetString(SaveManager.ProjectName + ".OldChart", JsonConvert.SerializeObject(old));

			ChartManager chart = new ChartManager("OldChart", false, 3, 4);

			for (int page = 0; page < 2; page++)
			{
				ChartTaskEntry[] tasks;
				Assert.True(chart.GetTasksForPage(page, out tasks));
				Assert.Equal(new[] { 0, 1, 2 }, tasks.Select(task => task.Row).OrderBy(row => row));
				Assert.All(tasks, task => Assert.Equal(4, task.Count));
			}

			ChartTaskEntry kept;
			Assert.True(chart.GetTaskOnPage(0, 0, out kept));
			Assert.Equal("Brush teeth", kept.Name);
			Assert.Equal(1, chart.GetTaskCompletion(0, 0));
			Assert.True(chart.GetTaskOnPage(1, 0, out kept));
			Assert.Equal("Tidy up", kept.Name);
		}

		[Fact]
		public void ARowIsCompleteWhenAllItsSlotsAreAndTheChartByItsShareOfSlots()
		{
			ChartManager chart = new ChartManager("Chores", true, 2, 3);
			Assert.Equal(2, chart.GetTaskCountForPage(0));

			Tick(chart, 0, 0);
			Tick(chart, 0, 1);
			Assert.Equal(2, chart.GetTaskCompletion(0, 0));
			Assert.False(chart.IsTaskComplete(0, 0));

			Tick(chart, 0, 2);
			Assert.True(chart.IsTaskComplete(0, 0));
			// Rows made from one default slot list do not share their slots.
			Assert.False(chart.IsTaskComplete(0, 1));
			Assert.Equal(0, chart.GetTaskCompletion(0, 1));
			Assert.Equal(0.5f, chart.GetChartCompletion());

			for (int slot = 0; slot < 3; slot++)
			{
				Tick(chart, 1, slot);
			}
			Assert.Equal(1f, chart.GetChartCompletion());

			// A row stored with only a sticker, as a chart stores a sticker dropped on a row it
			// has no entry for, is never complete and loses its sticker on reset like the rest.
			Assert.True(chart.SetTaskOnPage(0, new ChartTaskEntry(2, string.Empty, StarId)));
			Assert.False(chart.IsTaskComplete(0, 2));
			Assert.True(chart.ResetAllTasksOnPage(0));
			Assert.False(chart.TaskHasSticker(0, 2));
			Assert.False(chart.IsTaskComplete(0, 0));
		}

		private static void Tick(ChartManager chart, int row, int slot)
		{
			ChartTaskEntry task;
			Assert.True(chart.GetTaskOnPage(0, row, out task));
			task.Set(new ChartSlotEntry(slot, true));
			Assert.True(chart.SetTaskOnPage(0, task));
		}
	}
}
