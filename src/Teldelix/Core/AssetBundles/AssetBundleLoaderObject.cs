using System;
using UnityEngine;
using Newtonsoft.Json;

namespace Teldelix.Core.AssetBundles
{
    /// <summary>
    /// Stores loading information for an asset bundle
    /// </summary>
    public struct AssetBundleLoaderInitObject
    {
        private string _path;
        private int _version;
        private object _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="Teldelix.Core.AssetBundles.AssetBundleLoaderInitObject"/> struct.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="version">Version.</param>
        public AssetBundleLoaderInitObject(string path, int version)
        {
            // Data stays null when no extra payload is given.
            _path = path;
            _version = version;
            _data = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Teldelix.Core.AssetBundles.AssetBundleLoaderInitObject"/> struct.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="version">Version.</param>
        /// <param name="data">Data.</param>
        public AssetBundleLoaderInitObject(string path, int version, object data)
        {
            _path = path;
            _version = version;
            _data = data;
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        /// <value>The path.</value>
        public string Path
        {
            get { return _path; }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public int Version
        {
            get { return _version; }
        }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The data.</value>
        public object Data
        {
            get { return _data; }
        }
    }

    /// <summary>
    /// Stores loading information for an asset bundle
    /// </summary>
    public sealed class AssetBundleLoaderObject : IDisposable
    {
        //======================================================================
        // Ivars
        //======================================================================
        // Single use only, becomes null as soon as the asset is loaded
        private WWW _bundleRequest = null;
        private bool _disposed = false;

        //======================================================================
        // Constructor
        //======================================================================
        /// <summary>
        /// Initializes a new instance of the <see cref="AssetBundleLoaderObject"/> class.
        /// </summary>
        /// <param name="url">URL.</param>
        /// <param name="version">Version.</param>
        /// <param name="data">Data.</param>
        public AssetBundleLoaderObject(string url, int version, object data)
        {
            Path = url;
            Data = data;
            // Name is the last path segment, e.g. "a/b/scene.bundle" gives "scene.bundle"; a path
            // ending in '/' gives an empty name.
            string[] pathParts = Path.Split(new char[] { '/' });
            Name = pathParts[pathParts.Length - 1];
            Version = version;
        }

        //======================================================================
        // Delegates & Events
        //======================================================================
        /// <summary>
        /// Called when the asset bundle is loaded.
        /// </summary>
        public event AssetBundleCompletedDelegate Completed;
        /// <summary>
        /// Completed fires once, on success or failure, then its handlers are cleared.
        /// </summary>
        public delegate void AssetBundleCompletedDelegate();

        //======================================================================
        // Accessor properties
        //======================================================================
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }
        /// <summary>
        /// Gets the path to the asset.
        /// </summary>
        /// <value>The path.</value>
        public string Path { get; private set; }
        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public int Version { get; private set; }
        /// <summary>
        /// Gets the progress associated with the load
        /// </summary>
        /// <value>The progress.</value>
        public float Progress
        {
            get { return GetProgress(); }
        }
        /// <summary>
        /// Gets the error message associated with a failed load
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; private set; }
        /// <summary>
        /// Gets the data associated with the object.
        /// </summary>
        /// <value>The data.</value>
        public object Data { get; private set; }
        /// <summary>
        /// Gets the main asset bundle for this object.
        /// </summary>
        /// <value>The bundle.</value>
        public AssetBundle Bundle { get; private set; }
        /// <summary>
        /// Gets the current state of asset load.
        /// </summary>
        /// <value>The state of the current.</value>
        public AssetBundleLoadState CurrentState { get; private set; }
        /// <summary>
        /// Gets the asset entries in this bundle.
        /// </summary>
        /// <value>The asset entries.</value>
        public AssetBundleEntries AssetEntries { get; private set; }

        //======================================================================
        // Dispose
        //======================================================================
        /// <summary>
        /// Explicilty dispose of the AssetBundle instance.
        /// This action cannot be undone.
        /// </summary>
        public void Dispose()
        {
            if (_disposed == true)
                return;

            // Unload(true) also destroys objects already loaded from the bundle.
            if (Bundle != null)
                Bundle.Unload(true);

            Name = null;
            Path = null;
            // Version -1 marks a disposed entry.
            Version = -1;
            Data = null;

            // A request still in flight is released here; a finished one was already released in
            // Update.
            if (_bundleRequest != null)
            {
                _bundleRequest.Dispose();
                _bundleRequest = null;
            }
            _disposed = true;
        }

        //======================================================================
        // Load Methods
        //======================================================================
        /// <summary>
        /// Load the specified asset bundle.
        /// </summary>
        /// <param name="cacheState">Cache state.</param>
        public void Load(AssetBundleCacheState cacheState)
        {
            // make sure we're not disposed
            if (_disposed == true)
                return;

            // A request kept from a failed or unfinished load, and a bundle from an earlier load,
            // are released before the new load replaces them.
            if (_bundleRequest != null)
                _bundleRequest.Dispose();
            if (Bundle != null)
                Bundle.Unload(false);

            // load the bundle based on the caching and path
            switch (cacheState)
            {
                // Cached reuses the Unity cache when the same path and Version were stored before;
                // NotCached always downloads.
                case AssetBundleCacheState.Cached:
                    _bundleRequest = WWW.LoadFromCacheOrDownload(Path, Version);
                    break;
                case AssetBundleCacheState.NotCached:
                    _bundleRequest = new WWW(Path);
                    break;
            }

            // Set even for an unrecognised cache state, in which case _bundleRequest is null and
            // Update would throw.
            CurrentState = AssetBundleLoadState.Loading;
        }

        //======================================================================
        // Update
        //======================================================================
        /// <summary>
        /// Update this instance.
        /// </summary>
        public void Update()
        {
            // Only Loading bundles are polled, so Complete and Failed states are terminal until
            // Load runs again.
            if (_disposed == true)
                return;

            // if we're not loading, then do nothing
            if (CurrentState != AssetBundleLoadState.Loading)
                return;

            // if the requested is finised, get the AssetBundle
            // and setup our state
            if (_bundleRequest.isDone == true)
            {
                // set our error state if an error was encountered
                if (string.IsNullOrEmpty(_bundleRequest.error) == false)
                {
                    // On failure the request is kept, so Progress keeps reporting its last value.
                    ErrorMessage = _bundleRequest.error;
                    DispatchOnComplete(AssetBundleLoadState.Failed);
                    return;
                }

                // The bundle is taken before the request is disposed, since disposing the request
                // releases its data.
                Bundle = _bundleRequest.assetBundle;
                _bundleRequest.Dispose();
                _bundleRequest = null;

                // The main asset, when it is text, is read as the JSON index of asset entries;
                // otherwise AssetEntries stays null.
                TextAsset entriesText = Bundle.mainAsset as TextAsset;
                if (entriesText != null)
                    AssetEntries = JsonConvert.DeserializeObject<AssetBundleEntries>(entriesText.text);

                DispatchOnComplete(AssetBundleLoadState.Complete);
            }
        }

        //======================================================================
        // Private Methods
        //======================================================================
        /// <summary>
        /// Dispatchs the on complete event
        /// </summary>
        private void DispatchOnComplete(AssetBundleLoadState loadState)
        {
            // State is set before handlers run so a queued loader sees this bundle as finished.
            CurrentState = loadState;
            if (Completed != null)
            {
                Completed();
                Completed = null;
            }
        }

        /// <summary>
        /// Get the progress of the asset load
        /// </summary>
        /// <returns>The progress.</returns>
        private float GetProgress()
        {
            // Before Load and after a successful load the request is null, so a completed bundle
            // reports 1 from its state.
            if (_bundleRequest == null)
                return CurrentState == AssetBundleLoadState.Complete ? 1.0f : 0.0f;

            return _bundleRequest.progress;
        }
    }
}
