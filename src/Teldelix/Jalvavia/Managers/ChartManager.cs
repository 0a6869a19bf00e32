/*
 * Keeps a named chart of pages, each holding task rows made of slot entries, and offers reads and
 * edits by page index and row. The constructor obtains the chart through SaveManager or builds a
 * default one, and every later call works on _chartData. Setters change a page, write it back into
 * the chart and save only when AutoSave is on, while Save always writes. Completion queries count
 * completed slots, and GetUnlockedStickers pairs unlocked sticker records from AppManager with
 * their content entries.
 */
using Teldelix.Jalvavia.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Jalvavia.Managers
{
	public partial class ChartManager
	{
		string _dataName;
		/// <summary>
		/// When true, each successful edit saves the whole chart right after changing it.
		/// </summary>
		bool _autoSave = false;
		/// <summary>
		/// Row and slot counts used to fill a new chart and to pad a loaded one; zero adds nothing.
		/// </summary>
		int _defaultTaskCount;
		int _defaultSlotCount;

		ChartData _chartData;

		public ChartManager(string dataName, bool autoSave, int taskCount = 0, int slotCount = 0)
		{
			_dataName = dataName;
			_autoSave = autoSave;
			_defaultTaskCount = taskCount;
			_defaultSlotCount = slotCount;

			// SaveManager.Get is tried first and SaveManager.Load second, and a new chart is built
			// only when both fail. Only a chart that comes from Load is padded to the requested
			// counts; one found by Get is used as it is.
			if (!SaveManager.Get(dataName, out _chartData))
			{
				if (!SaveManager.Load(dataName, out _chartData))
				{
					_chartData = new ChartData { Name = dataName };

					// A new chart starts with one default page, which is the page 0 that the
					// default tasks are set on below.
					_chartData.Set(default(ChartTasksPage));

					// First create the default slot collection
					List<ChartSlotEntry> slots = new List<ChartSlotEntry>();
					for (int iSlot = 0; iSlot < _defaultSlotCount; iSlot++)
					{
						slots.Add(new ChartSlotEntry(iSlot));
					}

					// Then create each task, and add the slot collection
					for (int iTask = 0; iTask < _defaultTaskCount; iTask++)
					{
						// Every default task gets the same slots list instance; ChartTaskEntry
						// copies it, so the tasks do not share their slots.
						ChartTaskEntry task = new ChartTaskEntry(iTask, string.Empty, Guid.Empty, slots);
						// This goes through SetTaskOnPage, so with autoSave on each default row
						// causes its own save.
						SetTaskOnPage(0, task);
					}
				}
				else
				{
					// A loaded chart is brought up to the requested counts: missing rows are added
					// and short rows get their missing slots, while extra rows or slots are left
					// in place.
					// Adding a row moves its page to the end of the chart, so the pages are walked as they were.
					ChartTasksPage[] pages = _chartData.Pages;
					for (int pageCount = pages.Length, iPage = 0; iPage < pageCount; iPage++)
					{
						for (int iTask = 0; iTask < taskCount; iTask++)
						{
							int rowIndex;
							// RowExists looks up task number iTask and gives its position in the
							// page's Tasks array through rowIndex; the lines below index Tasks
							// with that position.
							if (pages[iPage].RowExists(iTask, out rowIndex))
							{
								// If the slots match, then we are fine. 
								if (pages[iPage].Tasks[rowIndex].Count == slotCount)
									continue;

								// Else we need a complete refresh
								for (int iSlot = 0; iSlot < slotCount; iSlot++)
								{
									// With slotCount 3, a row holding slots 0 and 2 has Count 2,
									// so only slot 1 is added; a row holding slots 0 to 4 also
									// enters this loop but gains nothing.
									if (!pages[iPage].Tasks[rowIndex].EntryExists(iSlot))
									{
										pages[iPage].Tasks[rowIndex].Set(new ChartSlotEntry(iSlot));
									}
								}
							}
							else // We need to add this line with a fresh set of slots
							{
								// First create the default slot collection
								List<ChartSlotEntry> slots = new List<ChartSlotEntry>();
								for (int iSlot = 0; iSlot < _defaultSlotCount; iSlot++)
								{
									slots.Add(new ChartSlotEntry(iSlot));
								}

								// Then create the task, and add the slot collection
								ChartTaskEntry task = new ChartTaskEntry(iTask, string.Empty, Guid.Empty, slots);
								// The missing row is added to the page being processed.
								SetTaskOnPage(pages[iPage].Index, task);
							}
						}
					}
				}
			}
		}

		public string DataName
		{
			get
			{
				return _dataName;
			}
		}

		public bool AutoSave
		{
			get
			{
				return _autoSave;
			}
			set
			{
				_autoSave = value;
			}
		}

		/// <summary>
		/// Always returns true, with the results in the two arrays. Unlocked records with no
		/// matching content entry are dropped. Common stickers keep AppManager's order, and
		/// licensed ones are sorted newest unlock first, so timestamps 5 and 9 come out as 9, 5.
		/// With no active license the licensed array is empty, not null.
		/// </summary>
		public bool GetUnlockedStickers(out UnlockableContentDataEntry[] commonStickers, out UnlockableContentDataEntry[] licensedStickers)
		{
			var commonContent = AppManager.GetCommonUnlockedContent(ContentDataEntry.EntryType.ChartStickers);
			var commonDataEntries = new List<UnlockableContentDataEntry>();
			foreach (var commonUnlockable in commonContent)
			{
				ContentDataEntry dataEntry;
				var dataFound = ContentManager.GetCommonContentEntryById(commonUnlockable.ID, out dataEntry);

				if (dataFound)
				{
					commonDataEntries.Add(new UnlockableContentDataEntry
						{
							contentData = dataEntry,
							unlockableData = commonUnlockable
						});
				}
			}

			commonStickers = commonDataEntries.ToArray();

			var license = AppManager.ActiveLicense;

			if (license != null)
			{
				var licenseContent = AppManager.GetUnlockedContentForActiveLicense(ContentDataEntry.EntryType.ChartStickers);
				var licenseDataEntries = new List<UnlockableContentDataEntry>(licenseContent.Count);

				foreach (var licenseUnlockable in licenseContent)
				{
					ContentDataEntry dataEntry;
					var dataFound = license.GetContentById(licenseUnlockable.ID, out dataEntry);

					if (dataFound)
					{
						licenseDataEntries.Add(new UnlockableContentDataEntry
							{
								contentData = dataEntry,
								unlockableData = licenseUnlockable
							});
					}
				}

				licenseDataEntries.Sort((l, r) =>
					r.unlockableData.UnlockTimeStamp.CompareTo(l.unlockableData.UnlockTimeStamp));
				licensedStickers = licenseDataEntries.ToArray();
			}
			else
			{
				licensedStickers = new UnlockableContentDataEntry[0];
			}

			return true;
		}

		/// <summary>
		/// Returns false for an index outside 0 to Count - 1 or a page that Get cannot supply; a
		/// page with null Tasks still returns true.
		/// </summary>
		public bool ResetAllTasksOnPage(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= _chartData.Count)
			{
				return false;
			}

			ChartTasksPage page;
			if (!_chartData.Get(pageIndex, out page))
			{
				return false;
			}

			var tasks = page.Tasks;

			if (tasks != null)
			{
				foreach (var task in tasks)
				{
					task.Reset();
					page.Set(task);
				}
			}

			// Save the local data if required
			if (_autoSave)
			{
				_chartData.Set(page);
				SaveManager.Save(_chartData);
			}

			return true;
		}

		/// <summary>
		/// Gives 0 both for an empty page and for an index that does not exist.
		/// </summary>
		public int GetTaskCountForPage(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= _chartData.Count)
			{
				return 0;
			}

			ChartTasksPage page;
			if (!_chartData.Get(pageIndex, out page))
			{
				return 0;
			}

			return page.Count;
		}

		public bool SetTaskOnPage(int pageIndex, ChartTaskEntry task)
		{
			if (pageIndex < 0 || pageIndex >= _chartData.Count)
			{
				return false;
			}

			ChartTasksPage page;
			if (!_chartData.Get(pageIndex, out page))
			{
				return false;
			}

			// page.Set decides whether the row is accepted; only then is the page written back
			// into the chart and, with AutoSave, saved. Its result is returned unchanged.
			var set = page.Set(task);

			if (set)
			{
				_chartData.Set(page);

				// Save the local data if required
				if (_autoSave)
				{
					SaveManager.Save(_chartData);
				}
			}

			return set;
		}

		public bool SetTitleOnPage(int pageIndex, string title)
		{
			if (pageIndex < 0 || pageIndex >= _chartData.Count)
			{
				return false;
			}

			ChartTasksPage page;
			if (!_chartData.Get(pageIndex, out page))
			{
				return false;
			}

			page.Title = title;
			_chartData.Set(page);

			// Save the local data if required
			if (_autoSave)
			{
				SaveManager.Save(_chartData);
			}

			return true;
		}

		public bool GetTitleOnPage(int pageIndex, out string title)
		{
			if (pageIndex < 0 || pageIndex >= _chartData.Count)
			{
				title = string.Empty;
				return false;
			}

			ChartTasksPage page;
			if (!_chartData.Get(pageIndex, out page))
			{
				title = string.Empty;
				return false;
			}

			title = page.Title;
			return true;
		}

		public bool GetTasksForPage(int pageIndex, out ChartTaskEntry[] tasks)
		{
			if (pageIndex < 0 || pageIndex >= _chartData.Count)
			{
				tasks = null;
				return false;
			}

			ChartTasksPage page;
			if (!_chartData.Get(pageIndex, out page))
			{
				tasks = null;
				return false;
			}

			tasks = page.Tasks;
			return true;
		}

		public bool GetTaskOnPage(int pageIndex, int row, out ChartTaskEntry task)
		{
			ChartTasksPage page;
			if (pageIndex < 0 || pageIndex >= _chartData.Count || !_chartData.Get(pageIndex, out page))
			{
				task = default(ChartTaskEntry);
				return false;
			}

			return page.Get(row, out task);
		}

		public bool IsTaskComplete(int pageIndex, int row)
		{
			ChartTaskEntry task;
			if (GetTaskOnPage(pageIndex, row, out task))
			{
				return task.IsComplete();
			}

			return false;
		}

		public bool TaskHasSticker(int pageIndex, int row)
		{
			ChartTaskEntry task;
			if (GetTaskOnPage(pageIndex, row, out task))
			{
				return task.HasSticker();
			}

			return false;
		}

		/// <summary>
		/// Counts the completed slots of one row, so 2 of 5 slots done gives 2. A missing page or
		/// row also gives 0, the same as a row with nothing done.
		/// </summary>
		public int GetTaskCompletion(int pageIndex, int row)
		{
			int done = 0;

			ChartTaskEntry task;
			if (GetTaskOnPage(pageIndex, row, out task))
			{
				for (int i = 0; i < task.Count; ++i)
				{
					if (task.Entries[i].Completed)
					{
						done++;
					}
				}

				return done;
			}

			return 0;
		}

		/// <summary>
		/// Returns a fraction from 0 to 1, not a percentage: every slot on every page counts once,
		/// so 3 done out of 4 gives 0.75. A chart with no slots gives 0 instead of dividing by
		/// zero.
		/// </summary>
		public float GetChartCompletion()
		{
			float percentComplete = 0f;

			int totalCount = 0;
			int completeCount = 0;
			for (int iPage = 0; iPage < _chartData.Count; iPage++)
			{
				ChartTaskEntry[] tasks;
				if (GetTasksForPage(iPage, out tasks))
				{
					for (int iTask = 0; iTask < tasks.Length; iTask++)
					{
						for (int iSlot = 0; iSlot < tasks[iTask].Count; iSlot++)
						{
							totalCount++;

							if (tasks[iTask].Entries[iSlot].Completed)
							{
								completeCount++;
							}
						}
					}
				}
			}

			if (totalCount > 0)
			{
				percentComplete = (float)completeCount / (float)totalCount;
			}

			return percentComplete;
		}

		/// <summary>
		/// Returns the first task on the page, in Tasks order, whose Sticker equals the given Guid.
		/// Default rows are created with Guid.Empty, so searching for Guid.Empty finds the first
		/// row whose sticker is still empty.
		/// </summary>
		public bool GetTaskBySticker(int pageIndex, Guid sticker, out ChartTaskEntry task)
		{
			task = new ChartTaskEntry();

			ChartTaskEntry[] tasks = null;
			if (GetTasksForPage(pageIndex, out tasks))
			{
				for (int i = 0; i < tasks.Length; ++i)
				{
					if (tasks[i].Sticker.Equals(sticker))
					{
						task = tasks[i];
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Saves the whole chart whether or not AutoSave is on.
		/// </summary>
		public void Save()
		{
			SaveManager.Save(_chartData);
		}
	}
}
