/*
 * Classifies cache entries as text, image or blob data.
 */
namespace Teldelix.Core.Cache
{
    public enum CacheEntryType
    {
        Text,
        Image,
        Blob,
    }
}
