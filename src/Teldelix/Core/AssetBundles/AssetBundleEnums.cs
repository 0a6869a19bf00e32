/*
 * Asset bundle cache status, load method (asynchronous or queued), and load state from Init
 * through Loading to Complete or Failed.
 */
namespace Teldelix.Core.AssetBundles
{
    public enum AssetBundleCacheState
    {
        Cached,
        NotCached,
    }

    public enum AssetBundleLoadMethod
    {
        Asynchronous,
        Queued,
    }

    public enum AssetBundleLoadState
    {
        Init,
        Loading,
        Complete,
        Failed,
    }
}
