using System;
using Newtonsoft.Json;

namespace Teldelix.Core.Cache
{
    /// <summary>
    ///  Class to represent a cached file object.
    /// </summary>
	public class CacheEntry
	{
        /// <summary>
        /// These names are the JSON keys; changing them breaks reading files written with the old
        /// keys.
        /// </summary>
        private const string ORIGINAL_FILENAME_FIELD = "originalFileName";
        private const string CACHED_FILENAME_FIELD = "cachedFileName";
        private const string TYPE_FIELD = "type";
        private const string CACHE_SIZE_FIELD = "cacheSize";
        private const string IS_COMPRESSED_FIELD = "isCompressed";
        private const string LAST_ACCESSED_FIELD = "lastAccessed";

        /// <summary>
        /// Gets or sets the original name of the file.
        /// </summary>
        /// <value>The name of the original file.</value>
        [JsonProperty(PropertyName = ORIGINAL_FILENAME_FIELD, Required = Newtonsoft.Json.Required.Always)]
        public string OriginalFileName { get; set; }

        /// <summary>
        /// Gets or sets the name of the cached file.
        /// </summary>
        /// <value>The name of the cached file.</value>
        [JsonProperty(PropertyName = CACHED_FILENAME_FIELD, Required = Newtonsoft.Json.Required.Always)]
        public string CachedFileName { get; set; }

        /// <summary>
        /// Gets or sets the type of file.
        /// </summary>
        /// <value>The type.</value>
        [JsonProperty(PropertyName = TYPE_FIELD, Required = Newtonsoft.Json.Required.Always)]
        public CacheEntryType Type { get; set; }

        /// <summary>
        /// Gets or sets the size of the cache in bytes.
        /// </summary>
        /// <value>The size of the cache.</value>
        [JsonProperty(PropertyName = CACHE_SIZE_FIELD, Required = Newtonsoft.Json.Required.Always)]
        public Int64 CacheSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Teldelix.Core.Cache.CacheEntry"/> is compressed.
        /// </summary>
        /// <value><c>true</c> if is compressed; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = IS_COMPRESSED_FIELD, Required = Newtonsoft.Json.Required.Always)]
        public bool IsCompressed { get; set; }

        /// <summary>
        /// Gets or sets the last accessed date.
        /// </summary>
        /// <value>The last accessed.</value>
        [JsonProperty(PropertyName = LAST_ACCESSED_FIELD, Required = Newtonsoft.Json.Required.Always)]
        public double LastAccessed { get; set; }

        public override string ToString()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();

            text.Append("[CacheEntry] ");
            text.AppendFormat("OriginalFileName: {0}", OriginalFileName);
            text.AppendFormat(", CachedFileName: {0}", CachedFileName);
            text.AppendFormat(", Type: {0}", Type.ToString());
            text.AppendFormat(", CacheSize: {0}", CacheSize.ToString());
            text.AppendFormat(", IsCompressed: {0}", IsCompressed.ToString());
            text.AppendFormat(", LastAccessed: {0}", LastAccessed.ToString());

            return text.ToString();
        }
	}
}
