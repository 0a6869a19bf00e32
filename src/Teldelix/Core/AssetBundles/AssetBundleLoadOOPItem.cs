namespace Teldelix.Core.AssetBundles
{
    /// <summary>
    /// Polls a bundle loader each frame and completes once the loader reports it is done.
    /// </summary>
    internal sealed class AssetBundleLoadOOPItem : OutOfProcess.OOPItem
    {
        private readonly AssetBundleLoader _loader;

        public AssetBundleLoadOOPItem(AssetBundleLoader loader)
        {
            _loader = loader;
        }

        protected override bool OnUpdate()
        {
            if (_loader.Update())
            {
                TriggerComplete();
                return true;
            }
            return false;
        }
    }
}
