/*
 * Bundles a content data entry with its unlockable entry in one value type.
 */
namespace Teldelix.Jalvavia.Data
{
    public struct UnlockableContentDataEntry
    {
        public ContentDataEntry contentData;
        public UnlockableContentEntry unlockableData;
    }
}
