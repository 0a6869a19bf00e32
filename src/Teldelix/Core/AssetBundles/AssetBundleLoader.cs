using System;

namespace Teldelix.Core.AssetBundles
{
    /// <summary>
    /// Contain logic for loading bundlde asset bundles
    /// </summary>
    public sealed class AssetBundleLoader : IDisposable
    {
        //======================================================================
        // Ivars
        //======================================================================
        // Track if the AssetBundleLoader has been disposed of already
        bool _disposed = false;

        //======================================================================
        // Constructor
        //======================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="AssetBundleLoader"/> class.
        /// Asynchronously load asset bundles
        /// </summary>
        /// <param name="bundleInitObjects">Bundles to load.</param>
        public AssetBundleLoader(AssetBundleLoaderInitObject[] bundleInitObjects)
            : this(bundleInitObjects, AssetBundleLoadMethod.Asynchronous)
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetBundleLoader"/> class.
        /// Load asset bundles with the specified load method
        /// </summary>
        /// <param name="bundleInitObjects">Bundles to load.</param>
        /// <param name="method">Load method.</param>
        public AssetBundleLoader(AssetBundleLoaderInitObject[] bundleInitObjects,
                                 AssetBundleLoadMethod method)
        {
            // Bundles keep the order of bundleInitObjects, so an index into Bundles is also an
            // index into the input array; a null array throws here.
            LoadMethod = method;
            Bundles = new AssetBundleLoaderObject[bundleInitObjects.Length];
            for (int i = 0; i < bundleInitObjects.Length; i++)
            {
                Bundles[i] = new AssetBundleLoaderObject(bundleInitObjects[i].Path, bundleInitObjects[i].Version, bundleInitObjects[i].Data);
            }
            // BundleCount is fixed at construction and only drops to zero on Dispose, so loops
            // bounded by it skip everything after disposal.
            BundleCount = bundleInitObjects.Length;
        }

        //======================================================================
        // Events
        //======================================================================
        /// <summary>
        /// Called when the loader is completed
        /// </summary>
        public event OnCompleteHandler Completed;
        /// <summary>
        /// Callback for the "Completed" event
        /// </summary>
        public delegate void OnCompleteHandler(AssetBundleLoaderObject[] bundles);

        //======================================================================
        // Accessor properties
        //======================================================================
        /// <summary>
        /// Gets the state of the loader.
        /// </summary>
        /// <value>The state of the load.</value>
        public AssetBundleLoadState LoadState { get; private set; }
        /// <summary>
        /// Specification load method to use to open asset bundles
        /// </summary>
        /// <value>The load method.</value>
        public AssetBundleLoadMethod LoadMethod { get; private set; }
        /// <summary>
        /// Indidcation that the bundline operation will be using bundling hashing to load the file
        /// or simply download the file to cache then to be read later
        /// </summary>
        /// <value>The caching state.</value>
        public AssetBundleCacheState CacheState { get; private set; }
        /// <summary>
        /// Item count for the total bundles being loaded
        /// </summary>
        /// <value>The count.</value>
        public int BundleCount { get; private set; }
        /// <summary>
        /// Progress indicating the current load progress.
        /// </summary>
        /// <value>The progress.</value>
        public float Progress
        {
            // Averages per-bundle progress, so with two bundles at 1.0 and 0.0 this reports 0.5.
            get { return GetProgress(); }
        }
        /// <summary>
        /// Gets the index of the current asset bundle being loaded in the queued load package.
        /// </summary>
        /// <value>The index of all.</value>
        public int CurrentBundleIndex { get; private set; }
        /// <summary>
        /// The bundles to be loaded.
        /// </summary>
        /// <value>The bundles to be loaded.</value>
        public AssetBundleLoaderObject[] Bundles { get; private set; }

        //======================================================================
        // Dispose
        //======================================================================
        /// <summary>
        /// Explicilty dispose of the AssetBundleLoad
        /// This action cannot be undone.
        /// </summary>
        public void Dispose()
        {
            // Dispose runs once; later calls return here so bundles are not unloaded twice.
            if (_disposed == true)
                return;

            _disposed = true;

            BundleCount = 0;
            // Its polling item still finishes, but a disposed loader has no bundles to report.
            Completed = null;

            // Each bundle unloads its AssetBundle and loaded objects before the array is dropped,
            // so Bundles is null afterwards.
            for (int i = 0; i < Bundles.Length; i++)
                Bundles[i].Dispose();
            Bundles = null;
        }

        //======================================================================
        // Load Methods
        //======================================================================
        /// <summary>
        /// Start loading of asset bundles
        /// Use the current cache state
        /// </summary>
        public void Start()
        {
            // Reuses the last cache state passed to Start, which is the enum default until
            // Start(caching) has been called.
            Start(CacheState);
        }
        /// <summary>
        /// Start loading asset bundles
        /// </summary>
        /// <param name="caching">Caching.</param>
        public void Start(AssetBundleCacheState caching)
        {
            // make sure we're not disposed
            if (_disposed == true)
                return;

            // LoadState and CacheState are set before any bundle starts, so OnBundleLoaded reads
            // the same cache state for later bundles.
            LoadState = AssetBundleLoadState.Loading;
            CacheState = caching;

            // Asynchronous starts every request at once; Queued starts only the first and chains
            // the rest through OnBundleLoaded.
            if (LoadMethod == AssetBundleLoadMethod.Asynchronous)
            {
                for (int i = 0; i < Bundles.Length; ++i)
                    Bundles[i].Load(caching);
            }
            else if (LoadMethod == AssetBundleLoadMethod.Queued)
            {
                // Every bundle is subscribed once before the first load, so each completion
                // advances the queue to the next index; a new run starts again from the first.
                for (int i = 0; i < Bundles.Length; ++i)
                {
                    Bundles[i].Completed -= OnBundleLoaded;
                    Bundles[i].Completed += OnBundleLoaded;
                }
                CurrentBundleIndex = 0;

                // With an empty Bundles array this index throws in Queued mode.
                Bundles[0].Load(caching);
            }

            // The OOP item polls Update until every bundle is complete or failed, then raises
            // Completed through DispatchOnComplete.
            AssetBundleLoadOOPItem bundleLoadOOP = new AssetBundleLoadOOPItem(this);
            bundleLoadOOP.Completed += DispatchOnComplete;

            OutOfProcess.OOPManager.Add(bundleLoadOOP);
        }

        /// <summary>
        /// Load the specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <param name="caching">Caching.</param>
        public void Load(int index, AssetBundleCacheState caching)
        {
            // make sure we're not disposed
            if (_disposed == true)
                return;

            // Loading by index also queues a new completion item, so Completed may fire for a
            // partial reload if handlers were re-added.
            Bundles[index].Load(caching);

            AssetBundleLoadOOPItem bundleLoadOOP = new AssetBundleLoadOOPItem(this);
            bundleLoadOOP.Completed += DispatchOnComplete;

            OutOfProcess.OOPManager.Add(bundleLoadOOP);
        }

        /// <summary>
        /// Load the specified bundleName and caching.
        /// </summary>
        /// <param name="bundleName">Bundle name.</param>
        /// <param name="caching">Caching.</param>
        public void Load(string bundleName, AssetBundleCacheState caching)
        {
            // make sure we're not disposed
            if (_disposed == true)
                return;

            // Matches on the file name taken after the last '/' of the path; only the first match
            // is loaded.
            for (int i = 0; i < BundleCount; ++i)
            {
                if (Bundles[i].Name.Equals(bundleName) == true)
                {
                    Load(i, caching);
                    break;
                }
            }
        }

        //======================================================================
        // Update
        //======================================================================
        /// <summary>
        /// Update this instance
        /// </summary>
        public bool Update()
        {
            // A disposed loader reports Failed and returns true so the polling item stops instead
            // of touching the null Bundles array.
            if (_disposed == true)
            {
                LoadState = AssetBundleLoadState.Failed;
                return true;
            }

            // Counts bundles still in flight; failed bundles count as finished, so Complete here
            // does not mean every bundle succeeded.
            int loadCount = 0;
            for (int i = 0; i < Bundles.Length; ++i)
            {
                Bundles[i].Update();
                if (Bundles[i].CurrentState != AssetBundleLoadState.Complete &&
                    Bundles[i].CurrentState != AssetBundleLoadState.Failed)
                {
                    loadCount++;
                }
            }

            // True ends polling; false keeps the OOP item alive for another update.
            if(loadCount == 0)
            {
                LoadState = AssetBundleLoadState.Complete;
                return true;
            }

            return false;
        }

        //======================================================================
        // Private Methods
        //======================================================================
        /// <summary>
        /// Called whent he bundle is loaded, used for the incrementing the queued loader
        /// </summary>
        private void OnBundleLoaded()
        {
            // Index advances on both success and failure, so one failed bundle does not stall the
            // queue.
            CurrentBundleIndex++;
            // After the last bundle there is nothing left to start.
            if (CurrentBundleIndex >= Bundles.Length)
                return;

            Bundles[CurrentBundleIndex].Load(CacheState);
        }
        /// <summary>
        /// Dispatchs the on complete.
        /// </summary>
        private void DispatchOnComplete(Core.OutOfProcess.OOPItem item)
        {
            if (Completed != null)
            {
                // Handlers are cleared after one call so Completed fires at most once per
                // subscription.
                Completed(Bundles);
                Completed = null;
            }
        }
        /// <summary>
        /// Gets the progress.
        /// </summary>
        /// <returns>The progress.</returns>
        private float GetProgress()
        {
            float progress = 0.0f;
            for (int i = 0; i < Bundles.Length; i++)
                progress += Bundles[i].Progress;

            // With zero bundles this divides by zero and yields NaN.
            progress /= Bundles.Length;
            return progress;
        }
    }
}
