/*
 * Models saved charts as a three-level tree of value types. ChartData holds ChartTasksPage items
 * keyed by Index, each page holds ChartTaskEntry rows keyed by Row, and each row holds
 * ChartSlotEntry items keyed by Slot. Every level follows one pattern: its list is created on the
 * first Set, and Set removes any item with the same key and appends the new one. Get, Remove and
 * the existence checks search linearly and return false on a miss. These structs hold list
 * references, so a copy shares its list only once that list exists, and an edited copy should be
 * written back to its parent with Set.
 */
using Teldelix.Core.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Jalvavia.Data
{
	public struct ChartData : ISaveData
	{
		public const string NAME_FIELD = "n";
		public const string PAGES_NAME = "p";

		/// <summary>
		/// Required.Always makes Newtonsoft reject a save whose name is missing or null.
		/// </summary>
		[JsonProperty(PropertyName = NAME_FIELD, Required = Required.Always)]
		private string _name;
		[JsonProperty(PropertyName = PAGES_NAME)]
		private List<ChartTasksPage> _pages;

		[JsonIgnore()]
		public string Name
		{
			get { return this._name; }
			set 
			{
				// Null or empty input keeps the current name, and other input is trimmed, so "
				// Daily " becomes "Daily".
				if (!string.IsNullOrEmpty(value))
				{
					this._name = value.Trim();
				}

                // Throws when no usable name results: a whitespace-only value trims to empty, and
                // so does a null value on a chart that has no name yet.
                if (string.IsNullOrEmpty(this._name))
                {
                    throw new ArgumentNullException("value", "The Name property for ChartData MUST be set to a valid string for serialization.");
                }
			}
		}

		[JsonIgnore()]
		public bool IsValid
		{
			get { return !string.IsNullOrEmpty(this._name); }
		}

		[JsonIgnore()]
		public int Count
		{
			get { return null != this._pages ? this._pages.Count : 0; }
		}

		/// <summary>
		/// Each call copies the list into a new array, so editing the array does not change the
		/// chart.
		/// </summary>
		[JsonIgnore()]
		public ChartTasksPage[] Pages
		{
			get
			{
				if (null == this._pages)
				{
					return new ChartTasksPage[] { };
				}
				else
				{
					return this._pages.ToArray();
				}
			}
		}

		/// <summary>
		/// Replacing removes the old page and appends the new one, so list order follows the last
		/// write rather than Index: pages 0, 1, 2 become 1, 2, 0 after Set of page 0. Always
		/// returns true.
		/// </summary>
		public bool Set(ChartTasksPage page)
		{
			if (null == this._pages)
			{
				this._pages = new List<ChartTasksPage>();
			}

			int compareIndex = this._pages.FindIndex((ChartTasksPage match) => 
			{ 
				return match.Index == page.Index; 
			});

            if (compareIndex != -1)
            {
                this._pages.RemoveAt(compareIndex);
            }
            this._pages.Add(page);

			return true;
		}

		public bool Remove(int index)
		{
			if (null == this._pages)
			{
				return false;
			}

			int compareIndex = this._pages.FindIndex((ChartTasksPage match) =>
			{
				return match.Index == index;
			});

			if (compareIndex == -1)
			{
				return false;
			}

			this._pages.RemoveAt(compareIndex);

			return true;
		}

		/// <summary>
		/// On a miss, page is default(ChartTasksPage), whose Index is 0, so check the return value
		/// rather than the page.
		/// </summary>
		public bool Get(int index, out ChartTasksPage page)
		{
			if (null == this._pages)
			{
				page = default(ChartTasksPage);
				return false;
			}

			int compareIndex = this._pages.FindIndex((ChartTasksPage match) =>
			{
				return match.Index == index;
			});

			if (compareIndex == -1)
			{
				page = default(ChartTasksPage);
				return false;
			}

			page = this._pages[compareIndex];

			return true;
		}

		/// <summary>
		/// Empties the page list but keeps the name.
		/// </summary>
		public void Clear()
		{
			if (null != this._pages)
			{
				this._pages.Clear();
			}
		}
	}

	public partial struct ChartTaskEntry
	{
		public const string NAME = "t";
		public const string ENTRIES_NAME = "e";
		public const string ROW_INDEX_NAME = "ri";
		public const string STICKER_NAME = "st";

		/// <summary>
		/// Row is the key ChartTasksPage uses, and it has no setter, so it is fixed at construction
		/// or load.
		/// </summary>
		[JsonProperty(PropertyName = ROW_INDEX_NAME, Required = Required.Always)]
		private int _row;
		[JsonProperty(PropertyName = NAME, Required = Required.Always)]
		private string _name;
		/// <summary>
		/// Guid.Empty means no sticker, which is what HasSticker tests.
		/// </summary>
		[JsonProperty(PropertyName = STICKER_NAME)]
		private Guid _sticker;
		[JsonProperty(PropertyName = ENTRIES_NAME)]
		private List<ChartSlotEntry> _entries;

        /// <summary>
        /// All three overloads chain to the four-argument constructor below.
        /// </summary>
        public ChartTaskEntry(int row) 
            : this(row, string.Empty, Guid.Empty, null)
        {}

        public ChartTaskEntry(int row, string name)
            : this(row, name, Guid.Empty, null)
        {}

        public ChartTaskEntry(int row, string name, Guid sticker)
            : this(row, name, sticker, null)
        {}

        /// <summary>
        /// The entries are copied, so tasks built from one list do not share their slots.
        /// </summary>
        public ChartTaskEntry(int row, string name, Guid sticker, List<ChartSlotEntry> entries)
        {
            this._row = row;
            this._name = name;
            this._sticker = sticker;
            this._entries = (null != entries) ? new List<ChartSlotEntry>(entries) : null;
        }

		#region Properties

		[JsonIgnore()]
		public int Row
		{
			get { return this._row; }
		}

		[JsonIgnore()]
		public string Name
		{
			get { return this._name; }
			set { this._name = value; }
		}

		[JsonIgnore()]
		public Guid Sticker
		{
			get { return this._sticker; }
			set { this._sticker = value; }
		}

		[JsonIgnore()]
		public ChartSlotEntry[] Entries
		{
			get
			{
				if (null == this._entries)
				{
					return new ChartSlotEntry[] { };
				}
				else
				{
					return this._entries.ToArray();
				}
			}
		}

		[JsonIgnore()]
		public int Count
		{
			get { return (null != this._entries) ? this._entries.Count : 0; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// An entry whose Slot already exists replaces the old one and moves to the end of the
		/// list.
		/// </summary>
		public bool Set(ChartSlotEntry entry)
		{
			if (null == _entries)
			{
				this._entries = new List<ChartSlotEntry>();
			}

			int compareIndex = this._entries.FindIndex((ChartSlotEntry match) => 
			{ 
				return match.Slot == entry.Slot; 
			});

			if (compareIndex != -1)
			{
				this._entries.RemoveAt(compareIndex);
			}

			this._entries.Add(entry);

			return true;
		}

		public bool Remove(int slot)
		{
			if (null == this._entries)
			{
				return false;
			}

			int compareIndex = this._entries.FindIndex((ChartSlotEntry match) =>
			{
				return match.Slot == slot;
			});

			if (compareIndex == -1)
			{
				return false;
			}

			this._entries.RemoveAt(compareIndex);

			return true;
		}

		/// <summary>
		/// On a miss, entry is default(ChartSlotEntry), so rely on the return value.
		/// </summary>
		public bool Get(int slot, out ChartSlotEntry entry)
		{
			if (null == this._entries)
			{
				entry = default(ChartSlotEntry);
				return false;
			}

			int compareIndex = this._entries.FindIndex((ChartSlotEntry match) =>
			{
				return match.Slot == slot;
			});

			if (compareIndex == -1)
			{
				entry = default(ChartSlotEntry);
				return false;
			}

			entry = this._entries[compareIndex];

			return true;
		}

		public bool EntryExists(int slot)
		{
			if (null == this._entries)
			{
				return false;
			}

			int compareIndex = this._entries.FindIndex((ChartSlotEntry match) =>
			{
				return match.Slot == slot;
			});

			if (compareIndex == -1)
			{
				return false;
			}

			return true;
		}

        public bool IsComplete()
        {
            bool bComplete = true;

            // Returns false for a task with no entries, so an empty row never counts as complete.
            if (null == this._entries || this._entries.Count == 0)
            {
                return false;
            }

            // Stops at the first unfinished entry: with three entries where the second is
            // incomplete, it returns false after two checks.
            for (int iLoop = 0; iLoop < this._entries.Count; ++iLoop)
            {
                if (!this._entries[iLoop].Completed)
                {
                    bComplete = false;
                    break;
                }
            }

            return bComplete;
        }

        public bool HasSticker()
        {
            return !this.Sticker.Equals(Guid.Empty);
        }

		/// <summary>
		/// Clear drops every slot entry and the sticker, while Reset keeps the entries and only
		/// marks them not completed.
		/// </summary>
		public void Clear()
		{
			if (null != this._entries)
			{
				this._entries.Clear();
			}
			this.Sticker = Guid.Empty;
		}

		public void Reset()
		{
			for (int iLoop = 0; null != this._entries && iLoop < this._entries.Count; ++iLoop)
			{
				// Each entry is read, edited and stored back so the change holds even if
				// ChartSlotEntry is a value type.
				ChartSlotEntry temp = this._entries[iLoop];
				temp.Completed = false;
				this._entries[iLoop] = temp;
			}
			this.Sticker = Guid.Empty;
		}

		#endregion
	}

	public struct ChartTasksPage
	{
		public const string TITLE_NAME = "t";
		public const string PAGE_INDEX_NAME = "pi";
		public const string TASKS_NAME = "ta";

		[JsonProperty(PropertyName = TITLE_NAME)]
		private string _title;
		/// <summary>
		/// This is the page key, and Required.Always makes a page without it fail to load.
		/// </summary>
		[JsonProperty(PropertyName = PAGE_INDEX_NAME, Required = Required.Always)]
		private int _index;
		[JsonProperty(PropertyName = TASKS_NAME)]
		private List<ChartTaskEntry> _tasks;

        public ChartTasksPage(int index)
            : this(index, string.Empty)
        {}

        public ChartTasksPage(int index, string title)
        {
            // Negative indices are clamped, so new ChartTasksPage(-3) has Index 0 and replaces
            // page 0 when passed to ChartData.Set.
            this._index = Mathf.Max(0, index);
            this._title = title;
            this._tasks = null;
        }

		#region Properties

		[JsonIgnore()]
		public string Title
		{
			get { return this._title; }
			set { this._title = value; }
		}

		[JsonIgnore()]
		public int Index 
		{
			get { return this._index; }
		}

		[JsonIgnore()]
		public int Count
		{
			get { return (null != this._tasks) ? this._tasks.Count : 0; }
		}

		[JsonIgnore()]
		public ChartTaskEntry[] Tasks
		{
			get
			{
				if (null == this._tasks)
				{
					return new ChartTaskEntry[] { };
				}
				else
				{
					return this._tasks.ToArray();
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// While _tasks is null, the new list exists only in this copy of the page, so a page taken
		/// from ChartData.Pages must be passed back to ChartData.Set to keep the task.
		/// </summary>
		public bool Set(ChartTaskEntry task)
		{
			if (null == this._tasks)
			{
				this._tasks = new List<ChartTaskEntry>();
			}

			int compareIndex = this._tasks.FindIndex((ChartTaskEntry match) => 
			{ 
				return match.Row == task.Row; 
			});

			if (compareIndex != -1)
			{
				this._tasks.RemoveAt(compareIndex);
			}

			this._tasks.Add(task);

			return true;
		}

		public bool Remove(int row)
		{
			if (null == this._tasks)
			{
				return false;
			}

			int compareIndex = this._tasks.FindIndex((ChartTaskEntry match) =>
			{
				return match.Row == row;
			});

			if (compareIndex == -1)
			{
				return false;
			}

			this._tasks.RemoveAt(compareIndex);

			return true;
		}

		public bool Get(int row, out ChartTaskEntry task)
		{
			if (null == this._tasks)
			{
				task = default(ChartTaskEntry);
				return false;
			}

			int compareIndex = this._tasks.FindIndex((ChartTaskEntry match) =>
			{
				return match.Row == row;
			});

			if (compareIndex == -1)
			{
				task = default(ChartTaskEntry);
				return false;
			}

			task = this._tasks[compareIndex];

			return true;
		}

		/// <summary>
		/// index is the position in the list rather than the row, and it is -1 on a miss. It shifts
		/// whenever Set or Remove reorders the list.
		/// </summary>
		public bool RowExists(int row, out int index)
		{
			if (null == this._tasks)
			{
				index = -1;
				return false;
			}

			int compareIndex = this._tasks.FindIndex((ChartTaskEntry match) =>
			{
				return match.Row == row;
			});

			if (compareIndex == -1)
			{
				index = -1;
				return false;
			}

			index = compareIndex;

			return true;
		}

		public void Clear()
		{
			if (null != this._tasks)
			{
				this._tasks.Clear();
			}
		}

		#endregion
	}
}
