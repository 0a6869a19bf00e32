/*
 * Describes one content item loaded from JSON: its ID, its asset path and whether it starts
 * unlocked. Its Type is not serialized and stays None until CommonContent.ProcessContent sets it,
 * through the internal setter, from the list the entry came from.
 */
using Newtonsoft.Json;
using System;

namespace Teldelix.Jalvavia.Data
{
	public struct ContentDataEntry
	{
		public const string ID_FIELD = "id";
		public const string ASSETPATH_FIELD = "assetPath";
		public const string UNLOCKED_FIELD = "unlocked";

		public enum EntryType
		{
			None, 
			Prop, 
			Character, 
			Background, 
			PhotoBackground, 
			PhotoSticker,
			Puzzle,
			ChartStickers,
            MusicCharacter
		}

		/// <summary>
		/// id and assetPath are required, so Newtonsoft fails the load if either is missing, while
		/// unlocked defaults to false.
		/// </summary>
		[JsonProperty(PropertyName = ContentDataEntry.ID_FIELD, Required = Required.Always)]
		private Guid _id;
		[JsonIgnore()]
		private EntryType _type;
		[JsonProperty(PropertyName = ContentDataEntry.ASSETPATH_FIELD, Required = Required.Always)]
		private string _assetPath;
		[JsonProperty(PropertyName = ContentDataEntry.UNLOCKED_FIELD)]
		private bool _unlockedByDefault;
	
		#region Properties

		[JsonIgnore()]
		public Guid ID
		{
			get { return this._id; }
		}

		[JsonIgnore()]
		public EntryType Type
		{
			get { return this._type; }
			internal set { this._type = value; }
		}

		[JsonIgnore()]
		public bool IsBackground
		{
			// True for both plain and photo backgrounds.
			get { return this._type == EntryType.Background || this._type == EntryType.PhotoBackground; }
		}

		[JsonIgnore()]
		public string AssetPath
		{
			get { return this._assetPath; }
		}

		[JsonIgnore()]
		public bool UnlockedByDefault
		{
			get { return this._unlockedByDefault; }
		}

		#endregion

		public override string ToString()
		{
			return string.Format(
				"[ContentDataEntry: ID={0}, Type={1}, AssetPath={2}, UnlockedByDefault={3}]", 
				this.ID.ToString(), 
				this.Type.ToString(), 
				this.AssetPath, 
				this.UnlockedByDefault.ToString()
			);
		}
	}
}
