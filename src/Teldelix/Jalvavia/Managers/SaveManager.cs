using UnityEngine;
using System.Collections.Generic;
using Teldelix.Core;
using Teldelix.Core.Preferences;
using Teldelix.Jalvavia.Data;

namespace Teldelix.Jalvavia.Managers
{
	public static class SaveManager
	{
		// Fields
		private static string _projectName;
		/// <summary>
		/// Memory cache keyed by data name without the project prefix.
		/// </summary>
		private static readonly Dictionary<string, ISaveData> _saveContent = new Dictionary<string, ISaveData>();


		public static string ProjectName { get { return _projectName; } set { _projectName = value; } }

		
		/// <summary>
		/// Reads only the memory cache; data not yet loaded or saved this session is not found.
		/// </summary>
		public static bool Get<TData>(string name, out TData data) where TData : ISaveData
		{
			if (string.IsNullOrEmpty(name))
			{
				data = default(TData);
				return false;
			}

			if (!_saveContent.ContainsKey(name))
			{
				data = default(TData);
				return false;
			}

			// A stored entry of another type gives false rather than throwing a cast error.
			if (!(_saveContent[name] is TData))
			{
				data = default(TData);
				return false;
			}

			data = (TData)_saveContent[name];
			return true;
		}

		public static void Save<TData>(TData data) where TData : ISaveData
		{
			// Make sure we have some valid data
			if (!data.IsValid)
				return;

			// Now turn the object into a string
			string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(data);

			// Fail silently?
			if (string.IsNullOrEmpty(jsonString))
				return;

			// Create the pref entry
			string dataKey = _projectName + "." + data.Name;
			
			// Store it locally
			SingletonMonoBehaviour<PrefsManager>.instance.SetString(dataKey, jsonString);

			// Now save it
			SingletonMonoBehaviour<PrefsManager>.instance.Save();
			
			// Store it in memory to look up
			if (!_saveContent.ContainsKey(data.Name))
				_saveContent.Add(data.Name, data);
			else
				_saveContent[data.Name] = data;
		}

		/// <summary>
		/// Fails when the name was never loaded or saved this session, even if the pref exists.
		/// </summary>
		public static bool Remove(string name)
		{
			if (string.IsNullOrEmpty(name))
				return false;

			// Create the pref key
			string dataKey = _projectName + "." + name;

			// Verify the save actually exists
			if (!_saveContent.ContainsKey(name))
				return false;

			// Remove the value form the and save it
			if (!SingletonMonoBehaviour<PrefsManager>.instance.Remove(dataKey))
				return false;
			
			// Remove it from the collection
			_saveContent.Remove(name);

			return true;
		}
		
		/// <summary>
		/// Clears every stored pref, not just this project's, and leaves the memory cache
		/// untouched.
		/// </summary>
		public static void RemoveAll()
		{
			// Clears out all the saved preferences values permentely!
			SingletonMonoBehaviour<PrefsManager>.instance.Clear();

			// Save the changes to disk so it doesn't get stored on disk
			SingletonMonoBehaviour<PrefsManager>.instance.Save(true);
		}
		
		public static bool Load<TData>(string name, out TData data) where TData : ISaveData
		{
			// Make sure we have a valid unique id
			if (string.IsNullOrEmpty(name))
			{
				data = default(TData);
				return false;
			}

			string jsonString = null;

			if (!SingletonMonoBehaviour<PrefsManager>.instance.GetString(_projectName + "." + name, out jsonString))
			{
				data = default(TData);
				return false;
			}

			// Reconstruct the data; a value that is not readable JSON of this type is not loaded
			TData loadData;
			try
			{
				loadData = Newtonsoft.Json.JsonConvert.DeserializeObject<TData>(jsonString);
			}
			catch (Newtonsoft.Json.JsonException)
			{
				data = default(TData);
				return false;
			}
			
			// Check to make sure we are looking at the save data we want
			if (loadData == null || !loadData.IsValid)
			{
				data = default(TData);
				return false;
			}
			
			// Store the values and pass back the success
			data = loadData;
			
			// Finally store it in memory to look up
			if (!_saveContent.ContainsKey(name))
				_saveContent.Add(name, data);
			else
				_saveContent[name] = data;

			return true;
		}
	}
}
