using UnityEngine;

using System;
using System.Collections.Generic;

using Teldelix.Core.Timing;


namespace Teldelix.Core.Preferences
{
	/// <summary>
	/// A Wrapper class for PlayerPrefs
	/// </summary>
	public sealed class PrefsManager : SingletonMonoBehaviour<PrefsManager>
	{
		/// <summary>
		/// Interval in seconds between timed writes of queued changes; the timer is created to
		/// repeat.
		/// </summary>
		const double SAVE_DELAY = 30.0;
		private bool _isDirty = false;
		private bool _isQueuedToWrite = false;
		private ICountdownTimer _timer;

		/// <summary>
		/// Cache keyed by preference name, holding one typed entry per key. A key holds only one
		/// value type at a time, and setting a different type replaces the entry.
		/// </summary>
		private readonly Dictionary<string, PrefsEntry> _preferences = new Dictionary<string, PrefsEntry>(32);

		/// <summary>
		/// Callback that is executed whenever the <see cref="PlayerPrefs"/> are saved
		/// </summary>
		public event Action SaveComplete;

		/// <summary>
		/// Returns true if the internal cache has changes that need to be written to the hard drive.
		/// </summary>
		public bool IsDirty { get { return _isDirty; } }

		/// <summary>
		/// Sets an int preference (Fires against the <see cref="PlayerPrefs"/> as well as the internal cache) 
		/// </summary>
		/// <param name="key">The preference to set. </param>
		/// <param name="value">The value to set the preference to.</param>
		public void SetInt(string key, int value)
		{
			// Update the internal cache as well, to avoid unnessary calls to PlayerPrefs
			if (_preferences.ContainsKey(key) == false)
			{
				// First write for this key, so the cache gets a new entry of the matching type.
				_preferences.Add(key, new PrefsEntry(value));
			}
			else
			{
				PrefsEntry item = _preferences[key];
				
				// A key stored under another type is replaced rather than converted, so a later
				// Get of the old type finds no match.
				if (item.ValueType != PrefsValueType.Integer)
				{
					_preferences.Remove(key);
					_preferences.Add(key, new PrefsEntry(value));
				}
				else
				{
					// The entry is read out, changed and written back under the same key. If
					// PrefsEntry is a struct, changing only the copy would leave the cache holding
					// the old value.
					item.IntValue = value;
					_preferences[key] = item;
				}
			}

			// PlayerPrefs is written straight away. Only the write to disk is delayed until Save.
			PlayerPrefs.SetInt(key, value);

			// Marks that disk is behind memory, so Save or the timer will call PlayerPrefs.Save.
			_isDirty = true;
		}

		/// <summary>
		/// Gets an int preference (Fires against the <see cref="PlayerPrefs"/> the first time to populate the internal cache) 
		/// </summary>
		/// <param name="key">The key of the preference to return.</param>
		/// <param name="value">The value of the preference found in the <see cref="PlayerPrefs"/>, otherwise <i>0</i>.</param>
		/// <returns><i>true</i> if the preference exists, otherwise <i>false</i>.</returns>
		public bool GetInt(string key, out int value)
		{
			return GetInt(key, out value, 0);
		}

		/// <summary>
		/// Gets an int preference (Fires against the <see cref="PlayerPrefs"/> the first time to populate the internal cache) 
		/// </summary>
		/// <param name="key">The key of the preference to return.</param>
		/// <param name="value">The value of the preference found in the <see cref="PlayerPrefs"/>, otherwise the default value passed in.</param>
		/// <param name="defaultValue">The default value to return if the preference could not be found.</param>
		/// <returns><i>true</i> if the preference exists, otherwise <i>false</i>.</returns>
		public bool GetInt(string key, out int value, int defaultValue)
		{
			// Look through the internal preferences first
			if (_preferences.ContainsKey(key) == true)
			{
				PrefsEntry item = _preferences[key];
				
				// A cached key of another type falls through to the default and returns false.
				// PlayerPrefs is never asked in that case.
				if (item.ValueType == PrefsValueType.Integer)
				{
					value = item.IntValue;
					return true;
				}
			}
			// Not cached check if PlayerPrefs has it
			else if (PlayerPrefs.HasKey(key) == true)
			{
				// A cache miss backed by PlayerPrefs fills the cache, so later reads of this key
				// skip PlayerPrefs. Adding is safe here because this branch runs only when the key
				// is absent.
				value = PlayerPrefs.GetInt(key, defaultValue);

				// Internal cache is now owutnofdate, always update the internal cache after a PlayerPrefs set or get
				_preferences.Add(key, new PrefsEntry(value));

				return true;
			}

			value = defaultValue;
			return false;
		}

		/// <summary>
		/// Sets a string preference (Fires against the <see cref="PlayerPrefs"/> as well as the internal cache) 
		/// </summary>
		/// <param name="key">The preference to set. </param>
		/// <param name="value">The value to set the preference to.</param>
		public void SetString(string key, string value)
		{
			// Update the internal cache as well, to avoid unnessary calls to PlayerPrefs
			if (_preferences.ContainsKey(key) == false)
			{
				_preferences.Add(key, new PrefsEntry(value));
			}
			else
			{
				PrefsEntry item = _preferences[key];

				// The same replacement rule as SetInt: a key that changes type loses its old
				// entry.
				if (item.ValueType != PrefsValueType.String)
				{
					_preferences.Remove(key);
					_preferences.Add(key, new PrefsEntry(value));
				}
				else
				{
					item.StringValue = value;
					_preferences[key] = item;
				}
			}

			PlayerPrefs.SetString(key, value);

			_isDirty = true;
		}

		/// <summary>
		/// Gets a string preference (Fires against the <see cref="PlayerPrefs"/> the first time to populate the internal cache) 
		/// </summary>
		/// <param name="key">The preference to set. </param>
		/// <param name="value">The value of the preference found in the <see cref="PlayerPrefs"/>, otherwise <i>empty string</i>.</param>
		/// <returns><i>true</i> if the preference exists, otherwise <i>false</i>.</returns>
		public bool GetString(string key, out string value)
		{
			return GetString(key, out value, string.Empty);
		}

		/// <summary>
		/// Gets a string preference (Fires against the <see cref="PlayerPrefs"/> the first time to populate the internal cache) 
		/// </summary>
		/// <param name="key">The preference to set. </param>
		/// <param name="value">The value of the preference found in the <see cref="PlayerPrefs"/>, otherwise the default passed in.</param>
		/// <returns><i>true</i> if the preference exists, otherwise <i>false</i>.</returns>
		public bool GetString(string key, out string value, string defaultValue)
		{
			// Look through the internal preferences first
			if (_preferences.ContainsKey(key) == true)
			{
				PrefsEntry item = _preferences[key];

				if (item.ValueType == PrefsValueType.String)
				{
					value = item.StringValue;
					return true;
				}
			}
			// Not cached check if PlayerPrefs has it
			else if (PlayerPrefs.HasKey(key) == true)
			{
				// Fills the cache on first read. Later reads return the cached string, even if
				// PlayerPrefs was changed elsewhere.
				value = PlayerPrefs.GetString(key, defaultValue);

				// Internal cache is now owutnofdate, always update the internal cache after a PlayerPrefs set or get
				_preferences.Add(key, new PrefsEntry(value));

				return true;
			}

			value = defaultValue;
			return false;
		}

		/// <summary>
		/// Sets a boolean preference (Fires against the <see cref="PlayerPrefs"/> as well as the internal cache) 
		/// </summary>
		/// <param name="key">The preference to set. </param>
		/// <param name="value">The value to set the preference to.</param>
		public void SetBool(string key, bool value)
		{
			// Update the internal cache as well, to avoid unnessary calls to PlayerPrefs
			if (_preferences.ContainsKey(key) == false)
			{
				_preferences.Add(key, new PrefsEntry(value));
			}
			else
			{
				PrefsEntry item = _preferences[key];

				if (item.ValueType != PrefsValueType.Boolean)
				{
					_preferences.Remove(key);
					_preferences.Add(key, new PrefsEntry(value));
				}
				else
				{
					item.BoolValue = value;
					_preferences[key] = item;
				}
			}

			// PlayerPrefs has no bool type, so a bool is stored as the int 1 or 0.
			PlayerPrefs.SetInt(key, value ? 1 : 0);

			_isDirty = true;
		}

		/// <summary>
		/// Gets a bool preference (Fires against the <see cref="PlayerPrefs"/> the first time to populate the internal cache) 
		/// </summary>
		/// <param name="key">The preference to set. </param>
		/// <param name="value">The value of the preference found in the <see cref="PlayerPrefs"/>, otherwise <i>false</i>.</param>
		/// <returns><i>true</i> if the preference exists, otherwise <i>false</i>.</returns>
		public bool GetBool(string key, out bool value)
		{
			return GetBool(key, out value, false);
		}

		/// <summary>
		/// Gets a bool preference (Fires against the <see cref="PlayerPrefs"/> the first time to populate the internal cache) 
		/// </summary>
		/// <param name="key">The preference to set. </param>
		/// <param name="value">The value of the preference found in the <see cref="PlayerPrefs"/>, otherwise the default passed in.</param>
		/// <param name="defaultValue">The default value to return if the preference could not be found.</param>
		/// <returns><i>true</i> if the preference exists, otherwise <i>false</i>.</returns>
		public bool GetBool(string key, out bool value, bool defaultValue)
		{
			// Look through the internal preferences first
			if (_preferences.ContainsKey(key) == true)
			{
				PrefsEntry item = _preferences[key];
				
				// A key first read through GetInt is cached as an Integer entry, so GetBool on it
				// returns the default and false. The reverse also holds.
				if (item.ValueType == PrefsValueType.Boolean)
				{
					value = item.BoolValue;
					return true;
				}
			}
			// Not cached check if PlayerPrefs has it
			else if (PlayerPrefs.HasKey(key) == true)
			{
				int intValue = PlayerPrefs.GetInt(key, defaultValue ? 1 : 0);

				// Any non-zero int stored under the key reads as true.
				value = (intValue != 0);

				// Internal cache is now owutnofdate, always update the internal cache after a PlayerPrefs set or get
				_preferences.Add(key, new PrefsEntry(value));

				return true;
			}

			value = defaultValue;
			return false;
		}

		/// <summary>
		/// Sets a float preference (Fires against the <see cref="PlayerPrefs"/> as well as the internal cache) 
		/// </summary>
		/// <param name="key">The preference to set. </param>
		/// <param name="value">The value to set the preference to.</param>
		public void SetFloat(string key, float value)
		{
			// Update the internal cache as well, to avoid unnessary calls to PlayerPrefs
			if (_preferences.ContainsKey(key) == false)
			{
				_preferences.Add(key, new PrefsEntry(value));
			}
			else
			{
				PrefsEntry item = _preferences[key];
				
				// The same replacement rule as the other setters when the key's type changes.
				if (item.ValueType != PrefsValueType.Float)
				{
					_preferences.Remove(key);
					_preferences.Add(key, new PrefsEntry(value));
				}
				else
				{
					item.FloatValue = value;
					_preferences[key] = item;
				}
			}

			PlayerPrefs.SetFloat(key, value);

			_isDirty = true;
		}

		/// <summary>
		/// Gets a float preference (Fires against the <see cref="PlayerPrefs"/> the first time to populate the internal cache) 
		/// </summary>
		/// <param name="key">The preference to set. </param>
		/// <param name="value">The value of the preference found in the <see cref="PlayerPrefs"/>, otherwise <i>0</i>f.</param>
		/// <returns><i>true</i> if the preference exists, otherwise <i>false</i>.</returns>
		public bool GetFloat(string key, out float value)
		{
			return GetFloat(key, out value, 0f);
		}

		/// <summary>
		/// Gets a float preference (Fires against the <see cref="PlayerPrefs"/> the first time to populate the internal cache) 
		/// </summary>
		/// <param name="key">The preference to set. </param>
		/// <param name="value">The value of the preference found in the <see cref="PlayerPrefs"/>, otherwise the default passed in.</param>
		/// <param name="defaultValue">The default value to return if the preference could not be found.</param>
		/// <returns><i>true</i> if the preference exists, otherwise <i>false</i>.</returns>
		public bool GetFloat(string key, out float value, float defaultValue)
		{
			// Look through the internal preferences first
			if (_preferences.ContainsKey(key) == true)
			{
				PrefsEntry item = _preferences[key];

				if (item.ValueType == PrefsValueType.Float)
				{
					value = item.FloatValue;
					return true;
				}
			}
			// Not cached check if PlayerPrefs has it
			else if (PlayerPrefs.HasKey(key) == true)
			{
				// Fills the cache on first read, typed as Float.
				value = PlayerPrefs.GetFloat(key, defaultValue);

				// Internal cache is now owutnofdate, always update the internal cache after a PlayerPrefs set or get
				_preferences.Add(key, new PrefsEntry(value));

				return true;
			}

			value = defaultValue;
			return false;
		}
		
		/// <summary>
		/// Gets the type assigned to a specific preference key. (Fires against the internal cache only)
		/// </summary>
		/// <param name="key">The preference to check.</param>
		/// <param name="value">The type identifier.</param>
		/// <returns><i>true</i> if the preference exists, otherwise <i>false</i>.</returns>
		public bool GetValueType(string key, out PrefsValueType value)
		{
			// Checks the cache only. A key that exists only in PlayerPrefs and has not been read
			// yet reports None and false.
			if (_preferences.ContainsKey(key) == false)
			{
				value = PrefsValueType.None;
				return false;
			}

			PrefsEntry item = _preferences[key];

			value = item.ValueType;
			return true;
		}

		/// <summary>
		/// Removes a key from the <see cref="PlayerPrefs"/> as well as the internal cache.
		/// The change is written to the hard drive the next time the <see cref="PlayerPrefs"/> are saved.
		/// </summary>
		/// <param name="key">The key to remove.</param>
		/// <returns><i>True</i> if the record existed and was removed, otherwise <i>False</i>.</returns>
		public bool Remove(string key)
		{
			bool removed = false;

			// Checked separately from the cache, so a key present in only one of the two still
			// counts as removed.
			if (PlayerPrefs.HasKey(key) == true)
			{
				removed = true;
				PlayerPrefs.DeleteKey(key);
			}

			if (_preferences.ContainsKey(key) == true)
			{
				removed = true;
				_preferences.Remove(key);
			}

			if (removed == true)
			{
				// The dirty flag is raised only when something was deleted, so removing a missing
				// key never triggers a save.
				_isDirty = true;
			}

			return removed;
		}

		/// <summary>
		/// Clears all data from the <see cref="PlayerPrefs"/> and the internal cache.
		/// </summary>
		public void Clear()
		{
			_preferences.Clear();
			// Deletes every PlayerPrefs key, not only the ones held in the cache.
			PlayerPrefs.DeleteAll();

			_isDirty = true;
		}

		/// <summary>
		/// Saves the <see cref="PlayerPrefs"/> if there are changes to save.
		/// </summary>
		public void Save()
		{
			Save(false);
		}

		/// <summary>
		/// Saves the <see cref="PlayerPrefs"/> if there are changes to save.
		/// </summary>
		/// <param name="force">Saves the <see cref="PlayerPrefs"/> immediately if forced.</param>
		public void Save(bool force)
		{
			// With nothing changed, neither a forced nor a queued save does anything, and
			// SaveComplete does not fire.
			if (_isDirty == false)
			{
				return;
			}
			
			// A save already queued for the timer is not queued again. Only force bypasses the
			// queue.
			if (_isQueuedToWrite == true && !force)
			{
				return;
			}

			if (force)
			{
				PerformSave();
			}
			else
			{
				// A non-forced save only sets a flag. The disk write happens on the next timer
				// tick, up to SAVE_DELAY seconds later.
				_isQueuedToWrite = true;
			}
		}

		/// <summary>
		/// Performs a save on the <see cref="PlayerPrefs"/> to the hard drive.
		/// </summary>
		private void PerformSave()
		{
			PlayerPrefs.Save();

			// Both flags are cleared after the disk write, so any change made during SaveComplete
			// marks the cache dirty again.
			_isDirty = false;
			_isQueuedToWrite = false;

			// Fire the callback method that the entire cache has been written
			if (SaveComplete != null)
			{
				SaveComplete();
			}
		}

		/// <summary>
		/// Callback method for when the save timer elapses.
		/// </summary>
		/// <param name="timer">The source <see cref="ITimer"/> triggering the method.</param>
		private void OnTimerComplete(ITimer timer)
		{
			// The countdown runs once, so it is restarted on every tick, written or not.
			_timer.Reset();
			_timer.Start();

			// A timer tick writes only when changes exist and Save has queued them. A dirty cache
			// without a Save call is written only on quit or by a forced save.
			if (_isDirty == false)
			{
				return;
			}

			if (_isQueuedToWrite == false)
			{
				return;
			}

			PerformSave();
		}

		/// <summary>
		/// Initializes the timer for saving on intervals.
		/// </summary>
		private void Awake()
		{
			// The timer is created in Awake, so it exists before any Save or quit handling uses
			// it.
			_timer = TimerManager.CreateCountdownTimer(SAVE_DELAY, true);
			_timer.Completed += OnTimerComplete;
		}

		/// <summary>
		/// OnApplicationQuit is called on all game objects before the application is closed.
		/// </summary>
		private void OnApplicationQuit()
		{
			// The timer is removed before the final save so it cannot fire during or after
			// shutdown.
			TimerManager.RemoveTimer(_timer);
			// Forced, so pending changes reach disk even when no timer tick has queued them.
			Save(true);
		}
	}
}
