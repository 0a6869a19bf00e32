// Stand-in for the Unity engine's PlayerPrefs: int, float and string values kept in a JSON file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, JValue> _values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JValue> Values
		{
			get
			{
				if (_values == null)
				{
					_values = new Dictionary<string, JValue>();
					if (File.Exists(FilePath))
						foreach (KeyValuePair<string, JToken> p in JObject.Parse(File.ReadAllText(FilePath)))
							_values[p.Key] = (JValue)p.Value;
				}
				return _values;
			}
		}

		internal static void Reset() { _values = null; }

		public static void SetInt(string key, int value) { Values[key] = new JValue(value); }
		public static void SetFloat(string key, float value) { Values[key] = new JValue(value); }
		public static void SetString(string key, string value) { Values[key] = new JValue(value); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return Values.TryGetValue(key, out JValue v) && v.Type == JTokenType.Integer ? v.Value<int>() : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			return Values.TryGetValue(key, out JValue v) && v.Type == JTokenType.Float ? v.Value<float>() : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return Values.TryGetValue(key, out JValue v) && v.Type == JTokenType.String ? v.Value<string>() : defaultValue;
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		/// <summary>Writes the values to disk (the engine also saves on quit).</summary>
		public static void Save()
		{
			JObject o = new JObject();
			foreach (KeyValuePair<string, JValue> p in Values) o[p.Key] = p.Value;
			File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
		}
	}
}
