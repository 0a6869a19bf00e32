using System.Collections.Generic;


namespace Teldelix.Core.AssetBundles
{
    /// <summary>
    /// The index of a bundle's assets, read from its entries JSON: [{"Name": "asset"}, ...].
    /// </summary>
    public sealed class AssetBundleEntries : List<AssetBundleEntry>
    {
    }

    public sealed class AssetBundleEntry
    {
        public string Name;
    }
}
