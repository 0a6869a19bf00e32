/*
 * Models unlockable content: an unlock tree read from JSON whose nodes carry a name, an icon and a
 * bundle of content ids; a per-item unlock record holding id, count, a millisecond timestamp and a
 * new flag, with its own compact JSON converter; and a save-data list of those records. Records
 * compare equal by id alone. AddOrChangeContent keeps one record per id by removing any match
 * before appending, so callers look up, replace and remove records through the id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Jalvavia.Data
{
    public class UnlockTreeData
    {
        public UnlockTreeData()
        {
            // Empty
        }

        /// <summary>
        /// With Required.Always, Json.NET throws during deserialization when "unlockTree" is absent
        /// or null.
        /// </summary>
        [JsonProperty(PropertyName = "unlockTree", Required = Required.Always)]
        public List<UnlockTreeModel> rewards { get; set; }
    }

    public class UnlockTreeModel
    {
        /// <summary>
        /// These fields are private and filled by Json.NET through their JsonProperty names; the
        /// getters below have no setters.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        private string _name;

        [JsonProperty(PropertyName = "bundle")]
        private List<Guid> _bundle;

        [JsonProperty(PropertyName = "icon")]
        private string _icon;

        public UnlockTreeModel()
        {
            // Empty
        }

        [JsonIgnore]
        public string Name
        {
            get { return _name; }
        }

        [JsonIgnore]
        public string Icon
        {
            get { return _icon; }
        }

        /// <summary>
        /// Returns the stored list itself rather than a copy, so changes made through it alter this
        /// model. It is null when the JSON had no "bundle".
        /// </summary>
        [JsonIgnore]
        public List<Guid> Bundle
        {
            get { return _bundle; }
        }
    }

    /// <summary>
    /// Equals, GetHashCode, == and != use only the id, so two records with different counts or
    /// timestamps compare equal. A default record has an empty id.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(UnlockableContentEntry.CustomSerializer))]
    public struct UnlockableContentEntry : IEquatable<UnlockableContentEntry>
    {
        public const string ID_NAME = "id";
        public const string COUNT_NAME = "c";
        public const string UNLOCK_TIMESTAMP_NAME = "uts";
        public const string NEW_NAME = "n";

        /// <summary>the id of the content being unlocked</summary>
        private Guid _id;

        /// <summary>the count of the content being unlocked</summary>
        private int _count;

        /// <summary>the timestamp that the content was unlocked</summary>
        private long _unlockTimeStamp;

        /// <summary>whether a content was just unlocked or not</summary>
        private bool _new;

        public UnlockableContentEntry(Guid id)
            : this(id, 1)
        {
            // Empty
        }

        /// <summary>
        /// The timestamp is milliseconds counted from DateTime's zero point in UTC, not Unix time.
        /// Ticks are 100 ns, so dividing by TicksPerMillisecond (10,000) turns 12,345,678,900,000
        /// ticks into 1,234,567,890 ms.
        /// </summary>
        public UnlockableContentEntry(Guid id, int count)
            : this(id, count, System.DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond)
        {
            // Empty
        }

        public UnlockableContentEntry(Guid id, int count, long unlockTimeStamp)
        {
            _id = id;
            // Count never drops below 1: 0 or -5 is stored as 1, and the Count setter applies the
            // same rule. Every constructed record starts marked new.
            _count = Mathf.Max(1, count);
            _unlockTimeStamp = unlockTimeStamp;
            _new = true;
        }

        public Guid ID
        {
            get { return _id; }
        }

        public int Count
        {
            get { return _count; }
            set { _count = Mathf.Max(1, value); }
        }

        public long UnlockTimeStamp
        {
            get { return _unlockTimeStamp; }
            set { _unlockTimeStamp = value; }
        }

        public bool IsUnlocked
        {
            get
            {
                // Unlocked is derived from the id alone, so a default record or one read with no
                // id reports false.
                return !Guid.Empty.Equals(_id);
            }
        }

        /// <summary>Whether this entry was unlocked in the same session</summary>
        public bool IsNew
        {
            get { return _new; }
            set { _new = value; }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Casting a boxed value of another type throws InvalidCastException, and the catch
            // turns that into false.
            try
            {
                UnlockableContentEntry e = (UnlockableContentEntry)obj;
                return _id.Equals(e._id);
            }
            catch
            {
                return false;
            }
        }

        public bool Equals(UnlockableContentEntry other)
        {
            return _id.Equals(other._id);
        }

        public override int GetHashCode()
        {
            return _id.GetHashCode();
        }

        public static bool operator ==(UnlockableContentEntry left, UnlockableContentEntry right)
        {
            return left._id.Equals(right._id);
        }

        public static bool operator !=(UnlockableContentEntry left, UnlockableContentEntry right)
        {
            return !left._id.Equals(right._id);
        }

        public sealed class CustomSerializer : Newtonsoft.Json.JsonConverter
        {
            public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
            {
                UnlockableContentEntry e = (UnlockableContentEntry)value;

                if (e._id.Equals(Guid.Empty))
                {
                    return;
                }

                writer.WriteStartObject();

                // Writes the id as the Guid's string form, followed by the timestamp, count and
                // new flag under their short keys.
                writer.WritePropertyName(ID_NAME);
                writer.WriteValue(e._id.ToString());
                writer.WritePropertyName(UNLOCK_TIMESTAMP_NAME);
                writer.WriteValue(e._unlockTimeStamp);
                writer.WritePropertyName(COUNT_NAME);
                writer.WriteValue(e._count);
                writer.WritePropertyName(NEW_NAME);
                writer.WriteValue(e._new);

                writer.WriteEndObject();
            }

            public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
            {
                Newtonsoft.Json.Linq.JObject jobj = Newtonsoft.Json.Linq.JObject.Load(reader);

                // Defaults used for missing keys: empty id, count 1, the current time and new set
                // to true.
                Guid id = Guid.Empty;
                int count = 1;
                long unlockTimeStamp = (System.DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond);
                bool @new = true;

                Newtonsoft.Json.Linq.JToken jt;

                if (jobj.TryGetValue(ID_NAME, out jt))
                {
                    string idStr = jt.Value<string>();

                    // A null or empty id string leaves the id empty, so the record reads as not
                    // unlocked. A non-empty string that is not a Guid makes new Guid throw
                    // FormatException.
                    if (!string.IsNullOrEmpty(idStr))
                    {
                        id = new Guid(idStr);
                    }
                }

                if (jobj.TryGetValue(COUNT_NAME, out jt))
                {
                    count = jt.Value<int>();
                }

                if (jobj.TryGetValue(UNLOCK_TIMESTAMP_NAME, out jt))
                {
                    unlockTimeStamp = jt.Value<long>();
                }

                if (jobj.TryGetValue(NEW_NAME, out jt))
                {
                    @new = jt.Value<bool>();
                }

                // The constructor clamps count, so a stored 0 reads back as 1. It also forces new
                // to true, so the initializer restores the saved flag afterwards.
                return new UnlockableContentEntry(id, count, unlockTimeStamp)
                {
                    _new = @new
                };
            }

            public override bool CanConvert(Type objectType)
            {
                return true;
            }
        }
    }

    public struct UnlockedContentData : ISaveData
    {
        public const string NAME = "ucd";
        public const string ENTRIES_NAME = "e";

        /// <summary>
        /// Because this is a struct, a copy taken while the list is still null creates its own list
        /// on the first add. Copies taken after the list exists share it.
        /// </summary>
        [JsonProperty(PropertyName = ENTRIES_NAME)]
        private List<UnlockableContentEntry> _entries;

        [JsonIgnore]
        public string Name
        {
            get { return NAME; }
        }

        [JsonIgnore]
        public bool IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// Returns all unlocked content being tracked.
        /// </summary>
        [JsonIgnore]
        public UnlockableContentEntry[] Content
        {
            // ToArray returns a snapshot of struct values. Editing an element there does not
            // change the stored record; pass it back to AddOrChangeContent instead.
            get
            {
                if (_entries == null)
                {
                    return new UnlockableContentEntry[0];
                }

                return _entries.ToArray();
            }
        }

        /// <summary>
        /// Returns how many unlocked content stored.
        /// </summary>
        [JsonIgnore]
        public int Count
        {
            get { return _entries != null ? _entries.Count : 0; }
        }

        /// <summary>
        /// Rejects an empty id. Otherwise it drops any record with the same id and appends the new
        /// one, so a replaced record moves to the end and Content order follows the latest changes.
        /// </summary>
        public bool AddOrChangeContent(UnlockableContentEntry entry)
        {
            if (entry.ID.Equals(Guid.Empty))
            {
                return false;
            }

            if (_entries == null)
            {
                _entries = new List<UnlockableContentEntry>();
            }

            // Clear out any existing entry
            int index = _entries.FindIndex(match => match.ID.Equals(entry.ID));
            if (index != -1)
            {
                _entries.RemoveAt(index);
            }

            _entries.Add(entry);
            return true;
        }

        /// <summary>
        /// The entry returned is a copy, so changing its Count or IsNew takes effect only after it
        /// is passed back to AddOrChangeContent.
        /// </summary>
        public bool GetContentById(Guid id, out UnlockableContentEntry entry)
        {
            if (id.Equals(Guid.Empty))
            {
                entry = default(UnlockableContentEntry);
                return false;
            }

            if (_entries == null)
            {
                entry = default(UnlockableContentEntry);
                return false;
            }

            int index = _entries.FindIndex(match => match.ID.Equals(id));

            if (index == -1)
            {
                entry = default(UnlockableContentEntry);
                return false;
            }

            entry = _entries[index];
            return true;
        }

        public bool RemoveContentById(Guid id)
        {
            if (id.Equals(Guid.Empty))
            {
                return false;
            }

            if (_entries == null)
            {
                return false;
            }

            int idx = _entries.FindIndex(match => match.ID.Equals(id));

            if (idx == -1)
            {
                return false;
            }

            // Only the first match is removed. Records added through AddOrChangeContent are unique
            // by id, so that one is the only one.
            _entries.RemoveAt(idx);

            return true;
        }

        public bool ContainsContentWithId(Guid id)
        {
            if (id.Equals(Guid.Empty))
            {
                return false;
            }

            if (_entries == null)
            {
                return false;
            }

            return _entries.FindIndex(match => match.ID.Equals(id)) != -1;
        }

        public void Clear()
        {
            // The list stays allocated and empty, so Count becomes 0 and a later add reuses it.
            if (_entries != null)
            {
                _entries.Clear();
            }
        }
    }
}
