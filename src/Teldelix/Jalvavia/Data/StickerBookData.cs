using Teldelix.Core.Utilities;
using Teldelix.Jalvavia.Defines;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Jalvavia.Data
{
    /// <summary>
    /// Defines an object inside a sticker book page that has two states, open or closed (e.g. safe, garage door).  
    /// </summary>
    public struct StickerBookBinaryEntry
    {
        /// <summary>
        /// Property names are kept to one or two letters to keep the saved JSON compact; changing
        /// one makes existing saves lose that field on load.
        /// </summary>
        public const string STICKER_NAME = "s";
        public const string ISOPEN_NAME = "io";

        /// <summary>the sticker id for this object</summary>
        [JsonProperty(PropertyName = STICKER_NAME)]
        private Guid _sticker;

        /// <summary>whether this object is open or closed</summary>
        [JsonProperty(PropertyName = ISOPEN_NAME)]
        private bool _isOpen;

        /// <summary>
        /// The Sticker unlock id for this entry
        /// </summary>
        [JsonIgnore]
        public Guid Sticker
        {
            get { return _sticker; }
            set { _sticker = value; }
        }

        /// <summary>
        /// Whether this entry is opened.
        /// </summary>
        [JsonIgnore]
        public bool IsOpen
        {
            get { return _isOpen; }
            set { _isOpen = value; }
        }
    }

    /// <summary>
    /// Holds every page of the sticker book, keyed by each page's Index rather than by list
    /// position; the list order is only the order pages were last set.
    /// </summary>
    public struct StickerBookData : ISaveData
    {
        /// <summary>
        /// Key this save block is stored under; changing it orphans existing saves.
        /// </summary>
        public const string NAME = "sbd";
        private const string PAGES_NAME = "pages";

        /// <summary>
        /// Null until the first Set, and a loaded save may leave it null when the key is absent, so
        /// every member guards against null.
        /// </summary>
        [JsonProperty(PropertyName = PAGES_NAME)]
        private List<StickerBookPage> _pages;

        [JsonIgnore]
        public string Name
        {
            get { return NAME; }
        }

        [JsonIgnore]
        public bool IsValid
        {
            // Always reports valid; no content check is made on the pages.
            get { return true; }
        }

        [JsonIgnore]
        public StickerBookPage[] Pages
        {
            // Returns a copy, so pages are structs copied out; edits to them must be written back
            // through Set.
            get
            {
                if(_pages == null)
                {
                    return new StickerBookPage[0];
                }
                else
                {
                    return _pages.ToArray();
                }
            }
        }

        [JsonIgnore]
        public int PageCount
        {
            get { return _pages != null ? _pages.Count : 0; }
        }

        /// <summary>
        /// Replaces any page with the same Index, then appends, so a replaced page moves to the end
        /// of the list. Page indexes stay unique.
        /// </summary>
        public void Set(StickerBookPage page)
        {
            if (_pages == null)
            {
                // Initial capacity of 8 only reserves space; it sets no page limit.
                _pages = new List<StickerBookPage>(8);
            }

            // Clear out any existing page
            int index = _pages.FindIndex(match => match.Index == page.Index);
            if (index != -1)
            {
                _pages.RemoveAt(index);
            }

            _pages.Add(page);
        }

        /// <summary>
        /// The argument is a page Index, not a list position.
        /// </summary>
        public bool Remove(int index)
        {
            if (_pages == null)
            {
                return false;
            }

            int idx = _pages.FindIndex(match => match.Index == index);

            if (idx == -1)
            {
                return false;
            }

            _pages.RemoveAt(idx);

            return true;
        }

        public bool HasPageWithIndex(int index)
        {
            if (_pages == null)
            {
                return false;
            }

            return _pages.FindIndex(match => match.Index == index) != -1;
        }

        /// <summary>
        /// On failure the out value is a default page with Index 0, so always check the return
        /// value before using it.
        /// </summary>
        public bool Get(int index, out StickerBookPage page)
        {
            if (_pages == null)
            {
                page = default(StickerBookPage);
                return false;
            }

            int idx = _pages.FindIndex(match => match.Index == index);

            if (idx == -1)
            {
                page = default(StickerBookPage);
                return false;
            }

            page = _pages[idx];
            return true;
        }

        /// <summary>
        /// Leaves the list allocated but empty; PageCount becomes 0.
        /// </summary>
        public void Clear()
        {
            if (_pages != null)
            {
                _pages.Clear();
            }
        }
    }

    /// <summary>
    /// Uses a hand-written converter so only the fields a content type needs are written, keeping
    /// the JSON small.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(StickerBookEntry.CustomSerializer))]
    public struct StickerBookEntry
    {
        public const string INSTANCE_ID_NAME = "i";
        public const string CONTENT_ID_NAME = "ci";
        public const string TYPE_NAME = "t";
        public const string POSITION_NAME = "p";
        public const string DEPTH_NAME = "d";
        /// <summary>
        /// SCALE_NAME shares "s" with StickerBookBinaryEntry.STICKER_NAME; they are never in the
        /// same JSON object, so there is no clash.
        /// </summary>
        public const string SCALE_NAME = "s";

        /// <summary>Id for the instance of this entry</summary>
        private Guid _instanceId;

        /// <summary>Id of the content this entry represents</summary>
        private Guid _contentId;
        /// <summary>Type of content this entry represents</summary>
        private ContentDataEntry.EntryType _type;
        /// <summary>Position this entry is located within a sticker book page</summary>
        private Vector2 _position;
        /// <summary>Render-depth in relation to other entries within a sticker book page</summary>
        private int _depth;
        /// <summary>Scale of the entry</summary>
        private float _scale;

        /// <summary>
        /// Constructor.
        /// This constructor simply proxies the invocation for the next constructor in
        /// the hierarchy adding in the appropriate default values.
        /// </summary>
        /// <param name="instanceId">The id for this instance</param>
        /// <param name="contentId">The content id this entry is for</param>
        /// <param name="type">The type of object this entry is for</param>
        public StickerBookEntry(Guid instanceId, Guid contentId, ContentDataEntry.EntryType type)
            : this(instanceId, contentId, type, Vector2.zero, 0, 1f)
        {
            // Empty
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="instanceId">The id for this instance</param>
        /// <param name="contentId">The content id this entry is for</param>
        /// <param name="type">The type of object this entry is for</param>
        public StickerBookEntry(Guid instanceId, Guid contentId, ContentDataEntry.EntryType type, Vector2 position, int depth = 0, float scale = 1f)
        {
            _instanceId = instanceId;
            _contentId = contentId;
            _type = type;
            _position = position;
            _depth = depth;
            _scale = scale;
        }

        /// <summary>
        /// Returns this instance's id.
        /// </summary>
        public Guid InstanceID
        {
            get { return _instanceId; }
        }

        /// <summary>
        /// Returns the id of the content this instance represents.
        /// </summary>
        public Guid ContentID
        {
            get { return _contentId; }
        }

        /// <summary>
        /// Returns the type of content this instance represents.
        /// </summary>
        public ContentDataEntry.EntryType Type
        {
            get { return _type; }
        }

        /// <summary>
        /// Whether the content this instance represents is a background
        /// </summary>
        public bool IsBackground
        {
            get { return _type == ContentDataEntry.EntryType.Background || _type == ContentDataEntry.EntryType.PhotoBackground; }
        }

        /// <summary>
        /// Returns the position of this instance as it is placed within the parent sticker book page
        /// NOTE: This will only be valid when the instance is not a background type (see @IsBackground).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Vector2 Position
        {
            get { return _position; }
            set { _position = value; }
        }

        /// <summary>
        /// Returns the z-depth of this instance in relation to other instances on the parent sticker book page.
        /// NOTE: This will only be valid when the instance is not a background type (see @IsBackground).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int Depth
        {
            get { return _depth; }
            set { _depth = value; }
        }

        /// <summary>
        /// Returns the scale of this instance.
        /// NOTE: This will only be valid when the instance is not a background type (see @IsBackground).
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public float Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        public override string ToString()
        {
            return string.Format("[StickerBookEntry: InstanceID={0}, ContentID={1}, Type={2}, IsBackground={3}, Position={4}, Depth={5}, Scale={6}]",
                InstanceID, ContentID, Type, IsBackground, Position, Depth, Scale);
        }

        /// <summary>
        /// Writes Guids and the type as strings so the save stays readable and stable across
        /// builds; the type is stored by enum name, so renaming an EntryType member breaks loading
        /// of saved entries of that type.
        /// </summary>
        public sealed class CustomSerializer : Newtonsoft.Json.JsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                StickerBookEntry e = (StickerBookEntry)value;

                writer.WriteStartObject();

                writer.WritePropertyName(INSTANCE_ID_NAME);
                writer.WriteValue(e._instanceId.ToString());
                writer.WritePropertyName(CONTENT_ID_NAME);
                writer.WriteValue(e._contentId.ToString());
                writer.WritePropertyName(TYPE_NAME);
                writer.WriteValue(e._type.ToString());

                // Only props and characters carry position, depth and scale
                if (e._type == ContentDataEntry.EntryType.Prop || e._type == ContentDataEntry.EntryType.Character)
                {
                    writer.WritePropertyName(POSITION_NAME);
                    writer.WriteStartObject();
                    writer.WritePropertyName("x");
                    writer.WriteValue(e._position.x);
                    writer.WritePropertyName("y");
                    writer.WriteValue(e._position.y);
                    writer.WriteEndObject();
                    writer.WritePropertyName(DEPTH_NAME);
                    writer.WriteValue(e._depth);
                    writer.WritePropertyName(SCALE_NAME);
                    // Scale is written as a float, while position is written as an x/y object that
                    // ReadJson reads back as a Vector2.
                    writer.WriteValue(e._scale);
                }

                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JObject jobj = JObject.Load(reader);
                // Starts from default values, so a non-prop entry loads with scale 0 rather than
                // the constructor's 1, and missing fields stay zero.
                StickerBookEntry e = new StickerBookEntry();
                JToken jt;

                if (jobj.TryGetValue(INSTANCE_ID_NAME, out jt))
                {
                    // A malformed id string throws here and aborts loading the whole save.
                    e._instanceId = new Guid(jt.Value<string>());
                }

                if (jobj.TryGetValue(CONTENT_ID_NAME, out jt))
                {
                    e._contentId = new Guid(jt.Value<string>());
                }

                if (jobj.TryGetValue(TYPE_NAME, out jt))
                {
                    ContentDataEntry.EntryType entryType = ContentDataEntry.EntryType.None;
                    // An unknown or misspelled type name leaves the type as None, which a page's
                    // Set later rejects. Parsing ignores case.
                    EnumUtils.TryParse<ContentDataEntry.EntryType>(jt.Value<string>(), true, out entryType);

                    e._type = entryType;
                }

                // Only props and characters read the placement fields, matching what WriteJson
                // writes.
                if (e._type == ContentDataEntry.EntryType.Character || e._type == ContentDataEntry.EntryType.Prop)
                {
                    if (jobj.TryGetValue(POSITION_NAME, out jt))
                    {
                        var val = jt.Value<JObject>();
                        e._position = val.ToObject<Vector2>(serializer);
                    }

                    if (jobj.TryGetValue(SCALE_NAME, out jt))
                    {
                        e._scale = jt.Value<float>();
                    }

                    if (jobj.TryGetValue(DEPTH_NAME, out jt))
                    {
                        e._depth = jt.Value<int>();
                    }
                }

                return e;
            }

            public override bool CanConvert(Type objectType)
            {
                // Only StickerBookEntry is handled; the attribute on the struct ties this
                // converter to it.
                return objectType == typeof(StickerBookEntry);
            }
        }
    }

    /// <summary>
    /// One page of the book: its placed entries, the current background id and an optional list of
    /// open/closed objects.
    /// </summary>
    public struct StickerBookPage
    {
        public const string ENTRIES_NAME = "e";
        public const string INDEX_NAME = "i";
        public const string BINARYOBJECTS_NAME = "bo";
        public const string BACKGROUND_ID_NAME = "bgi";

        /// <summary>the index of this page in the book</summary>
        [JsonProperty(PropertyName = INDEX_NAME, Required = Required.Always)]
        private int _index;

        /// <summary>the id of the background that is present.  Will be Guid.Empty if no background id is present</summary>
        [JsonProperty(PropertyName = BACKGROUND_ID_NAME)]
        private Guid _backgroundId;

        /// <summary>the content entries to load for this page</summary>
        [JsonProperty(PropertyName = ENTRIES_NAME)]
        private List<StickerBookEntry> _entries;

        /// <summary>
        /// Null means the page has no open/closed objects; a background change resets it to null.
        /// </summary>
        [JsonProperty(PropertyName = BINARYOBJECTS_NAME)]
        private List<StickerBookBinaryEntry> _binaryObjects;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="index">The zero-based index for this page</param>
        public StickerBookPage(int index)
            : this(index, null)
        {
            // Empty
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="index"></param>
        /// <param name="numBinaryObjects"></param>
        public StickerBookPage(int index, int numBinaryObjects)
            : this(index, new bool[Mathf.Max(0, numBinaryObjects)])
        {
            // Empty
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="index"></param>
        /// <param name="binaryObjectStates"></param>
        public StickerBookPage(int index, bool[] binaryObjectStates)
        {
            _index = Mathf.Max(0, index);
            _entries = new List<StickerBookEntry>(4);
            _backgroundId = Guid.Empty;

            if (binaryObjectStates != null)
            {
                // One entry per state, open where the state is true and holding no sticker, so
                // Set(int, …) can overwrite each of them.
                _binaryObjects = new List<StickerBookBinaryEntry>(Array.ConvertAll(binaryObjectStates, isOpen => new StickerBookBinaryEntry { IsOpen = isOpen }));
            }
            else
            {
                _binaryObjects = null;
            }
        }

        /// <summary>
        /// Returns this page's index.
        /// </summary>
        [JsonIgnore]
        public int Index
        {
            get { return _index; }
            // Negative indexes are clamped to 0, so page -3 collides with page 0 in
            // StickerBookData.
            set { _index = Mathf.Max(0, value); }
        }

        /// <summary>
        /// Returns the number of binary objects within this page.
        /// </summary>
        [JsonIgnore]
        public int BinaryObjectCount
        {
            get { return _binaryObjects != null ? _binaryObjects.Count : 0; }
        }

        /// <summary>
        /// Returns the number of entries within this page.
        /// </summary>
        [JsonIgnore]
        public int EntryCount
        {
            get { return _entries != null ? _entries.Count : 0; }
        }

        [JsonIgnore]
        public StickerBookBinaryEntry[] BinaryObjects
        {
            get { return _binaryObjects != null ? _binaryObjects.ToArray() : new StickerBookBinaryEntry[0]; }
        }

        /// <summary>
        /// Returns an array with all of the entries within this page.
        /// </summary>
        [JsonIgnore]
        public StickerBookEntry[] Entries
        {
            get
            {
                if (_entries == null)
                {
                    return new StickerBookEntry[0];
                }
                else
                {
                    return _entries.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns whether this page has a background
        /// </summary>
        [JsonIgnore]
        public bool HasBackground
        {
            get
            {
                // Requires both a stored background id and a background-type entry to be present.
                if (_entries == null)
                {
                    return false;
                }

                if (_backgroundId.Equals(Guid.Empty))
                {
                    return false;
                }

                return _entries.Exists(match => match.IsBackground);
            }
        }

        /// <summary>
        /// Fails when the list already exists or count is not positive. The list starts with count
        /// closed objects holding no sticker.
        /// </summary>
        public bool CreateBinaryObjects(int count)
        {
            if (_binaryObjects != null)
            {
                return false;
            }

            if (count <= 0)
            {
                return false;
            }

            _binaryObjects = new List<StickerBookBinaryEntry>(new StickerBookBinaryEntry[count]);

            return true;
        }

        public bool RemoveBinaryObjects()
        {
            if (_binaryObjects == null)
            {
                return false;
            }

            _binaryObjects = null;

            return true;
        }

        /// <summary>
        /// Only overwrites an existing slot; an index at or past Count fails and never grows the
        /// list.
        /// </summary>
        public bool Set(int index, StickerBookBinaryEntry binaryEntry)
        {
            if (_binaryObjects == null)
            {
                return false;
            }

            if (index < 0 || index >= _binaryObjects.Count)
            {
                return false;
            }

            _binaryObjects[index] = binaryEntry;

            return true;
        }

        public bool Get(int index, out StickerBookBinaryEntry binaryEntry)
        {
            if (_binaryObjects == null)
            {
                binaryEntry = default(StickerBookBinaryEntry);
                return false;
            }

            if (index < 0 || index > (_binaryObjects.Count - 1))
            {
                binaryEntry = default(StickerBookBinaryEntry);
                return false;
            }

            binaryEntry = _binaryObjects[index];

            return true;
        }

        /// <summary>
        /// Adds the provided entry to this page
        /// NOTE: If an entry with the same id already exists within this page it will be overwritten.
        /// </summary>
        /// <param name="entry">The associated entry for this page</param>
        /// <returns>Whether the operation was successful</returns>
        public bool Set(StickerBookEntry entry)
        {
            if (_entries == null)
            {
                _entries = new List<StickerBookEntry>(4);
            }

            Guid entryId = entry.InstanceID;

            if (entryId.Equals(Guid.Empty) || entry.Type == ContentDataEntry.EntryType.None)
            {
                return false;
            }

            int index = (-1);

            // Need to ensure we only add a background entry if there is not an existing background entry in the page.
            // NOTE: Background entries are treated different to normal entries as the only thing that can be modified about them
            // are their various colored regions.
            if (entry.IsBackground)
            {
                // Setting the current background again only updates it.
                if (!_backgroundId.Equals(Guid.Empty) && !_backgroundId.Equals(entry.InstanceID))
                {
                    // Copied into a local because a lambda in a struct member cannot capture
                    // fields through this.
                    Guid backgroundId = _backgroundId;
                    index = _entries.FindIndex(match => match.InstanceID.Equals(backgroundId));

                    // clear existing background
                    if (index != -1)
                    {
                        _entries.RemoveAt(index);
                    }

                    // clear binary objects
                    if (_binaryObjects != null)
                    {
                        _binaryObjects = null;
                    }
                }

                _backgroundId = entry.InstanceID;
            }

            // Runs for backgrounds too, so re-setting the current background just replaces it.
            index = _entries.FindIndex(match => match.InstanceID.Equals(entry.InstanceID));

            if (index != -1)
            {
                _entries.RemoveAt(index);
            }

            _entries.Add(entry);

            return true;
        }

        /// <summary>
        /// Removes the specified entry, if it exists.
        /// </summary>
        /// <param name="entryId">The entry id to remove</param>
        /// <returns>Whether the operation was successful</returns>
        public bool Remove(Guid entryId)
        {
            if (entryId.Equals(Guid.Empty))
            {
                return false;
            }

            if (_entries == null)
            {
                return false;
            }

            if (_backgroundId.Equals(entryId))
            {
                _backgroundId = Guid.Empty;
            }

            int index = _entries.FindIndex(match => match.InstanceID.Equals(entryId));

            if (index == -1)
            {
                return false;
            }

            _entries.RemoveAt(index);

            return true;
        }

        /// <summary>
        /// Returns whether the specified entry exists within this page.
        /// </summary>
        /// <param name="entryId">The entry id to search for</param>
        /// <returns>Whether the entry was found</returns>
        public bool Contains(Guid entryId)
        {
            if (entryId.Equals(Guid.Empty))
            {
                return false;
            }

            if (_entries == null)
            {
                return false;
            }

            return _entries.Exists(match => match.InstanceID.Equals(entryId));
        }

        /// <summary>
        /// Returns the specified background entry.
        /// </summary>
        /// <param name="background">The background entry defined by this page</param>
        /// <returns>Whether the operation was successful</returns>
        public bool GetBackground(out StickerBookEntry background)
        {
            if (_entries == null)
            {
                background = default(StickerBookEntry);
                return false;
            }

            if (_backgroundId.Equals(Guid.Empty))
            {
                background = default(StickerBookEntry);
                return false;
            }

            // Returns the first background-type entry found, not a lookup by the stored id.
            int index = _entries.FindIndex(match => match.IsBackground);

            if (index == -1)
            {
                // Repairs a stale id so HasBackground agrees with the entries.
                _backgroundId = Guid.Empty;

                background = default(StickerBookEntry);
                return false;
            }

            background = _entries[index];
            return true;
        }

        /// <summary>
        /// Returns the specified entry, if found.
        /// </summary>
        /// <param name="entryId">The entry id to search for</param>
        /// <param name="entry">The entry found, if successful</param>
        /// <returns>Whether the operation was successful</returns>
        public bool Get(Guid entryId, out StickerBookEntry entry)
        {
            if (entryId.Equals(Guid.Empty))
            {
                entry = default(StickerBookEntry);
                return false;
            }

            if (_entries == null)
            {
                entry = default(StickerBookEntry);
                return false;
            }

            int index = _entries.FindIndex(match => match.InstanceID.Equals(entryId));

            if (index == -1)
            {
                entry = default(StickerBookEntry);
                return false;
            }

            entry = _entries[index];
            return true;
        }

        /// <summary>
        /// Clears the page of all entries and its background.
        /// </summary>
        public void Clear()
        {
            if (_entries != null)
            {
                _entries.Clear();
            }

            _backgroundId = Guid.Empty;
        }
    }
}
