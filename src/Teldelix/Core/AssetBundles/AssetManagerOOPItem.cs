using UnityEngine;

namespace Teldelix.Core.AssetBundles
{
    /// <summary>
    /// OOPItem for resource loading
    /// </summary>
    internal sealed class AssetManagerOOPItem : OutOfProcess.OOPItem
    {
        //======================================================================
        // Ivars
        //======================================================================
        // Objects
        private AssetBundleRequest _assetRequest = null;

        //======================================================================
        // Constructor
        //======================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="Teldelix.Core.AssetBundles.AssetManagerOOPItem"/> class.
        /// </summary>
        /// <param name="assetRequest">Asset request.</param>
        public AssetManagerOOPItem(AssetBundleRequest assetRequest)
        {
            _assetRequest = assetRequest;
        }

        //======================================================================
        // Accessor Properties
        //======================================================================
        /// <summary>
        /// Gets the loaded asset
        /// </summary>
        /// <value>The asset.</value>
        public UnityEngine.Object Asset
        {
            get 
            { 
                // Valid only once isDone is true; earlier it may be null.
                return _assetRequest.asset; 
            }
        }

        //======================================================================
        // Methods
        //======================================================================
        /// <summary>
        /// Update the request to see if it is complete
        /// </summary>
        protected override bool OnUpdate()
        {
            // Returning true stops further polling after completion has been raised.
            if (_assetRequest.isDone == true)
            {
                TriggerComplete();
                return true;
            }
            return false;
        }
    }
}
