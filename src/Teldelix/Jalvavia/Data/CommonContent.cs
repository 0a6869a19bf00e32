/*
 * Holds a content catalogue read from JSON as eight lists, one per content kind, and builds an ID
 * lookup over them. ProcessContent must run after loading: it stamps each entry with the EntryType
 * of its list and adds it to the non-serialized _content map, which GetContentById reads. Each
 * instance keeps its own map, so a ContentLicense resolves only its own IDs.
 */
using Teldelix.Core.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Teldelix.Jalvavia.Data
{
	public class CommonContent
	{
		public const string PROPS_ARRAY_NAME = "props";
		public const string CHARACTERS_ARRAY_NAME = "characters";
		public const string BACKGROUNDS_ARRAY_NAME = "backgrounds";
        public const string PHOTOBACKGROUNDS_ARRAY_NAME = "photoBackgrounds";
        public const string PHOTOSTICKERS_ARRAY_NAME = "photoStickers";
        public const string PUZZLES_ARRAY_NAME = "puzzles";
		public const string CHARTSTICKERS_ARRAY_NAME = "chartStickers";
        public const string MUSICCHARACTERS_ARRAY_NAME = "musicCharacters";

		[JsonProperty(PropertyName = PROPS_ARRAY_NAME)]
		private List<ContentDataEntry> _props;
		[JsonProperty(PropertyName = CHARACTERS_ARRAY_NAME)]
		private List<ContentDataEntry> _characters;
		[JsonProperty(PropertyName = BACKGROUNDS_ARRAY_NAME)]
		private List<ContentDataEntry> _backgrounds;
        [JsonProperty(PropertyName = PHOTOBACKGROUNDS_ARRAY_NAME)]
        private List<ContentDataEntry> _photoBackgrounds;
        [JsonProperty(PropertyName = PHOTOSTICKERS_ARRAY_NAME)]
        private List<ContentDataEntry> _photoStickers;
        [JsonProperty(PropertyName = PUZZLES_ARRAY_NAME)]
        private List<ContentDataEntry> _puzzles;
		[JsonProperty(PropertyName = CHARTSTICKERS_ARRAY_NAME)]
		private List<ContentDataEntry> _chartStickers;
        [JsonProperty(PropertyName = MUSICCHARACTERS_ARRAY_NAME)]
        private List<ContentDataEntry> _musicCharacters;
        /// <summary>
        /// Empty until ProcessContent runs, and never written to JSON.
        /// </summary>
        [JsonIgnore()]
        private Dictionary<Guid, ContentDataEntry> _content = new Dictionary<Guid,ContentDataEntry>(new SimpleEqualityComparer<Guid>());

		#region Properties

		/// <summary>
		/// Unlike the chart types, these return null when the list was absent from the JSON, so
		/// callers must check; otherwise they return a copy.
		/// </summary>
		[JsonIgnore()]
		public ContentDataEntry[] Props
		{
			get { return (null != this._props) ? this._props.ToArray() : null; }
		}

		[JsonIgnore()]
		public ContentDataEntry[] Characters
		{
			get { return (null != this._characters) ? this._characters.ToArray() : null; }
		}

		[JsonIgnore()]
		public ContentDataEntry[] Backgrounds
		{
			get { return (null != this._backgrounds) ? this._backgrounds.ToArray() : null; }
		}

        [JsonIgnore()]
        public ContentDataEntry[] PhotoBackgrounds
        {
            get { return (null != this._photoBackgrounds) ? this._photoBackgrounds.ToArray() : null; }
        }

        [JsonIgnore()]
        public ContentDataEntry[] PhotoStickers
        {
            get { return (null != this._photoStickers) ? this._photoStickers.ToArray() : null; }
        }

        [JsonIgnore()]
        public ContentDataEntry[] Puzzles
        {
            get { return (null != this._puzzles) ? this._puzzles.ToArray() : null; }
        }

		[JsonIgnore()]
		public ContentDataEntry[] ChartStickers
		{
			get { return (null != this._chartStickers) ? this._chartStickers.ToArray() : null; }
		}

        [JsonIgnore()]
        public ContentDataEntry[] MusicCharacters
        {
            get { return (null != this._musicCharacters) ? this._musicCharacters.ToArray() : null; }
        }


		#endregion

		#region Methods

		public bool GetContentById(Guid contentId, out ContentDataEntry contentEntry)
		{
			// Guid.Empty is rejected first. It can never be a key anyway, because entries with an
			// empty ID are skipped while the map is built.
			if (contentId == Guid.Empty)
			{
				contentEntry = default(ContentDataEntry);
				return false;
			}

			if (!this._content.ContainsKey(contentId))
			{
				contentEntry = default(ContentDataEntry);
				return false;
			}

			contentEntry = this._content[contentId];
			return true;
		}

		/// <summary>
		/// Order matters: when an ID appears in two lists, the first list wins, so an ID in both
		/// props and characters is kept as a Prop. A second run adds nothing, because known IDs are
		/// skipped.
		/// </summary>
		public void ProcessContent()
		{
			this.AddContentsToDictionary(this._props, ContentDataEntry.EntryType.Prop);
			this.AddContentsToDictionary(this._characters, ContentDataEntry.EntryType.Character);
			this.AddContentsToDictionary(this._backgrounds, ContentDataEntry.EntryType.Background);
            this.AddContentsToDictionary(this._photoBackgrounds, ContentDataEntry.EntryType.PhotoBackground);
            this.AddContentsToDictionary(this._photoStickers, ContentDataEntry.EntryType.PhotoSticker);
            this.AddContentsToDictionary(this._puzzles, ContentDataEntry.EntryType.Puzzle);
            this.AddContentsToDictionary(this._chartStickers, ContentDataEntry.EntryType.ChartStickers);
            this.AddContentsToDictionary(this._musicCharacters, ContentDataEntry.EntryType.MusicCharacter);
		}

		private void AddContentsToDictionary(List<ContentDataEntry> contents, ContentDataEntry.EntryType type)
		{
			if (null == contents)
			{
				return;
			}

			for (int iLoop = 0; iLoop < contents.Count; ++iLoop)
			{
				// Entries with an empty ID are skipped and keep Type None.
				if (Guid.Empty == contents[iLoop].ID)
				{
					continue;
				}

				// A duplicate ID is skipped before stamping, so that later copy keeps Type None in
				// its list.
				if (this._content.ContainsKey(contents[iLoop].ID))
				{
					continue;
				}

				// ContentDataEntry is a struct, so the entry is copied, stamped and stored back,
				// which updates the list as well as the map.
				ContentDataEntry temp = contents[iLoop];
				temp.Type = type;
				contents[iLoop] = temp;

				this._content.Add(contents[iLoop].ID, contents[iLoop]);
			}
		}

		#endregion
	}
}
