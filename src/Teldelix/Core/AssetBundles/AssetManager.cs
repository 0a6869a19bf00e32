using System;
using System.Collections.Generic;
using UnityEngine;

namespace Teldelix.Core.AssetBundles
{
    /// <summary>
    /// Global registry of loaded bundles keyed by bundle file name, plus a version table and a
    /// switch between bundles and Resources.
    /// </summary>
    public static class AssetManager
    {
        /// <summary>
        /// All bundle loads from LoadBundles use this state; nothing changes it from
        /// NotCached.
        /// </summary>
        private static AssetBundleCacheState _cacheState = AssetBundleCacheState.NotCached;
        private static LoadMethod _loadMethod = LoadMethod.Resource;
        private static readonly System.Collections.Generic.Dictionary<string, AssetManagerLoadInfo> _loadInfoMap = new System.Collections.Generic.Dictionary<string, AssetManagerLoadInfo>();
        private static readonly System.Collections.Generic.Dictionary<string, int> _bundleVersionMap = new System.Collections.Generic.Dictionary<string, int>();
        /// <summary>
        /// Load methods applicable for the AssetManager
        /// </summary>
        public enum LoadMethod
        {
            Resource = 0,
            Bundle = 1
        }

        /// <summary>
        /// Called when an asset is loaded.
        /// </summary>
        public delegate void LoadResourceDelegate<TAsset>(TAsset asset) where TAsset : UnityEngine.Object;

        /// <summary>
        /// Called when all asset bundles are loaded and asset indices are added.
        /// </summary>
        public static event OnLoadedHandler Loaded;
        public delegate void OnLoadedHandler();

        public static LoadMethod LoadMode
        {
            get { return _loadMethod; }
            set { SetLoadMode(value); }
        }

        /// <summary>
        /// Adds the bundle version.
        /// </summary>
        /// <param name="bundleName">Bundle name.</param>
        /// <param name="version">Version.</param>
        public static bool AddBundleVersion(string bundleName, int version)
        {
            // Rejects empty names, versions below 1 and duplicates; an existing version is never
            // overwritten, so remove it first.
            if (string.IsNullOrEmpty(bundleName) == true)
                return false;

            if (version < 1)
                return false;

            if (_bundleVersionMap.ContainsKey(bundleName) == true)
            {
                return false;
            }
            _bundleVersionMap.Add(bundleName, version);
            return true;
        }

        /// <summary>
        /// Removes the bundle version.
        /// </summary>
        /// <param name="bundleName">Bundle name.</param>
        public static void RemoveBundleVersion(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName) == true)
                return;

            _bundleVersionMap.Remove(bundleName);
        }

        /// <summary>
        /// Determines whether this instance has bundle version the specified bundleName.
        /// </summary>
        /// <returns><c>true</c> if this instance has bundle version the specified bundleName; otherwise, <c>false</c>.</returns>
        /// <param name="bundleName">Bundle name.</param>
        public static bool HasBundleVersion(string bundleName)
        {
            if (string.IsNullOrEmpty(bundleName) == true)
                return false;

            return _bundleVersionMap.ContainsKey(bundleName);
        }

        /// <summary>
        /// Gets the bundle version.
        /// </summary>
        /// <returns>The bundle version.</returns>
        /// <param name="bundleName">Bundle name.</param>
        public static int GetBundleVersion(string bundleName)
        {
            // -1 means no version is recorded.
            if (string.IsNullOrEmpty(bundleName) == true)
                return -1;

            if (_bundleVersionMap.ContainsKey(bundleName) == false)
            {
                return -1;
            }

            return _bundleVersionMap[bundleName];
        }

        /// <summary>
        /// Clears the bundle versions.
        /// </summary>
        public static void ClearBundleVersions()
        {
            _bundleVersionMap.Clear();
        }

        /// <summary>
        /// Sets the load mode.
        /// </summary>
        /// <param name="method">Method.</param>
        public static void SetLoadMode(LoadMethod method)
        {
            _loadMethod = method;
        }

        /// <summary>
        /// Loads the bundles.
        /// </summary>
        /// <param name="bundlesToLoad">Bundles to load.</param>
        public static void LoadBundles(AssetBundleLoaderInitObject[] bundlesToLoad)
        {
            // Null or empty input does nothing and Loaded is not raised.
            if (bundlesToLoad == null || bundlesToLoad.Length == 0)
                return;

            List<AssetBundleLoaderInitObject> newBundlePathList = new List<AssetBundleLoaderInitObject>(bundlesToLoad.Length);
            List<string> bundleNames = new List<string>(bundlesToLoad.Length);

            for (int i = 0; i < bundlesToLoad.Length; i++)
            {
                if (string.IsNullOrEmpty(bundlesToLoad[i].Path) == true)
                    continue;

                // Bundle name is the text after the last '/', or the whole path when there is
                // none.
                int index = bundlesToLoad[i].Path.LastIndexOf('/');
                string name = bundlesToLoad[i].Path.Substring(++index);

                // Skips bundles already registered by an earlier call and duplicates inside this
                // call, so each name maps to one load info.
                if (_loadInfoMap.ContainsKey(name) == true || bundleNames.Contains(name) == true)
                    continue;

                newBundlePathList.Add(bundlesToLoad[i]);
                bundleNames.Add(name);
            }

            if (newBundlePathList.Count > 0)
            {
                // One queued loader per call; all names from this call share the same load info.
                AssetBundleLoader loader = new AssetBundleLoader(newBundlePathList.ToArray(), AssetBundleLoadMethod.Queued);

                AssetManagerLoadInfo loadInfo = new AssetManagerLoadInfo(loader, bundleNames.ToArray(), _cacheState);
                // Names are registered before loading finishes, so lookups during the load find a
                // load info whose asset index is still empty.
                for (int i = 0; i < bundleNames.Count; ++i)
                    _loadInfoMap.Add(bundleNames[i], loadInfo);

                // Subscribed after Start has begun; completion is raised later through the polling
                // item.
                loadInfo.LoadComplete += HandleLoadComplete;
            }
        }

        static void HandleLoadComplete (AssetManagerLoadInfo obj)
        {
            if (Loaded != null)
                Loaded();
        }

        /// <summary>
        /// Unloads all loaded bundles.
        /// </summary>
        public static void UnloadBundles()
        {
            // In Resource mode bundles are left registered and loaded.
            if (_loadMethod != LoadMethod.Bundle)
                return;

            // A load info shared by several names appears once per name; the repeated calls are
            // stopped by its disposed check.
            foreach (AssetManagerLoadInfo loadInfo in _loadInfoMap.Values)
            {
                loadInfo.UnloadAll(true);
                loadInfo.Dispose();
            }

            _loadInfoMap.Clear();
        }

        /// <summary>
        /// <param name="name">Name of bundle to unload.</param>
        /// <param name="unloadAllLoadedObjects">If set to <c>true</c> unload all loaded objects.</param>
        /// </summary>
        public static void UnloadBundle(string name, bool unloadAllLoadedObjects)
        {
            // Unloads the bundle and forgets its name, but the shared load info and its asset
            // index stay alive for the other names.
            if (string.IsNullOrEmpty(name) == true)
                return;

            AssetManagerLoadInfo loadInfo = null;
            if (_loadInfoMap.TryGetValue(name, out loadInfo) == true)
            {
                loadInfo.UnloadBundle(name, unloadAllLoadedObjects);
                _loadInfoMap.Remove(name);
                // The last name of a load info takes the load info and its loader with it.
                if (_loadInfoMap.ContainsValue(loadInfo) == false)
                    loadInfo.Dispose();
            }
        }

        /// <summary>
        /// Gets the assets in a loaded bundle.
        /// </summary>
        /// <returns>The assets in bundle.</returns>
        /// <param name="name">Name of the bundle to query.</param>
        public static string[] GetAssetsInBundle(string name)
        {
            if (string.IsNullOrEmpty(name) == true)
                return null;

            AssetManagerLoadInfo loadInfo = null;
            if (_loadInfoMap.TryGetValue(name, out loadInfo) == true)
            {
                return loadInfo.GetAssetNamesInBundle(name);
            }

            return null;
        }

        /// <summary>
        /// Load an asset synchronously
        /// </summary>
        /// <param name="path">Path to the asset to load.</param>
        /// <param name="callback">Delegate to be called when the asset is loaded.</param>
        public static void LoadAsset<TAsset>(string path, LoadResourceDelegate<TAsset> callback) where TAsset : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(path) == true)
                return;

            if (callback == null)
                return;

            TAsset obj;

            // Bundle lookups use only the text after the last '/', so two assets with the same
            // file name in different folders collide.
            if (_loadMethod == LoadMethod.Bundle)
            {
                int index = path.LastIndexOf('/') + 1;
                string assetName = path.Substring(index, path.Length - index);

                AssetBundle bundle = null;
                // The first load info that indexes the name wins.
                foreach(AssetManagerLoadInfo loadInfo in _loadInfoMap.Values)
                {
                    if (loadInfo.ContainsAsset(assetName) == true)
                    {
                        bundle = loadInfo.GetBundleForAsset(assetName);
                        break;
                    }
                }

                if(bundle != null)
                {
                    obj = bundle.Load(assetName, typeof(TAsset)) as TAsset;
                }
                else
                {
                    // An asset found in no loaded bundle returns without calling the callback.
                    return;
                }
            }
            else
            {
                obj = Resources.Load<TAsset>(path);
            }

            if (obj != null)
            {
                callback(obj);

                // Resources are only unloaded for assets that are neither game objects nor components.
                if (_loadMethod == LoadMethod.Resource && 
                    !(obj is GameObject) &&
                    !(obj is Component))
                {
                    // Unloading happens after the callback, so the callback must use the asset
                    // synchronously.
                    Resources.UnloadAsset(obj);
                }
            }
        }
        /// <summary>
        /// <param name="path">Path to the asset to load.</param>
        /// <param name="callback">Delegate to be called when the asset is loaded.</param>
        /// </summary>
        public static void LoadAssetAsync<TAsset>(string path, LoadResourceDelegate<TAsset> callback) where TAsset : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(path) == true)
                return;

            if (callback == null)
                return;

            if (_loadMethod == LoadMethod.Bundle)
            {
                int index = path.LastIndexOf('/') + 1;
                string assetName = path.Substring(index, path.Length - index);

                AssetBundle bundle = null;
                foreach (AssetManagerLoadInfo loadInfo in _loadInfoMap.Values)
                {
                    if (loadInfo.ContainsAsset(assetName) == true)
                    {
                        bundle = loadInfo.GetBundleForAsset(assetName);
                        break;
                    }
                }

                if (bundle != null)
                {
                    AssetBundleRequest assetRequest = bundle.LoadAsync(assetName, typeof(TAsset));
                    AssetManagerOOPItem oopItem = new AssetManagerOOPItem(assetRequest);
                    // The delegate captures the bundle so the check below sees whether it was
                    // unloaded during the request.
                    oopItem.Completed += delegate(Core.OutOfProcess.OOPItem item)
                    {
                        // the bundle may have been unloaded while the asset was loading,
                        // so only hand out the asset while the bundle is still valid.
                        if (bundle) 
                        {
                            callback(((AssetManagerOOPItem)item).Asset as TAsset);
                        }
                    };
                    OutOfProcess.OOPManager.Add(oopItem);
                }
                else
                {
                    return;
                }
            }
            else
            {
                // In Resource mode the load is synchronous and the callback runs before this
                // method returns.
                TAsset obj = Resources.Load<TAsset>(path);
                if (obj != null)
                {
                    callback(obj);

                    // Resources are only unloaded for assets that are neither game objects nor
                    // components, as in LoadAsset.
                    if (obj.GetType() != typeof(GameObject) && !(obj is Component))
                    {
                        Resources.UnloadAsset(obj);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Internal Classes
    /// </summary>
    internal class AssetManagerLoadInfo : IDisposable
    {
        private bool _disposed = false;
        private AssetBundleLoader _bundleLoader;
        /// <summary>
        /// Bundle name to its index in the loader's Bundles array.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, int> _bundleIndices = new System.Collections.Generic.Dictionary<string, int>();
        /// <summary>
        /// Asset name to the index of the bundle that holds it.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, int> _assetIndices = new System.Collections.Generic.Dictionary<string, int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="AssetManagerLoadInfo"/> class.
        /// </summary>
        /// <param name="bundleLoader">Bundle loader.</param>
        /// <param name="bundleNames">Bundle names.</param>
        /// <param name="cacheState">Cache state.</param>
        public AssetManagerLoadInfo(AssetBundleLoader bundleLoader, string[] bundleNames, AssetBundleCacheState cacheState)
        {
            _bundleLoader = bundleLoader;
            // Subscribed before Start so completion cannot be missed.
            _bundleLoader.Completed += OnBundlesLoaded;

            // Indices follow the order of names passed in, which matches the loader's Bundles
            // order.
            for (int i = 0; i < bundleNames.Length; i++)
                _bundleIndices.Add(bundleNames[i], i);

            // The constructor starts loading right away.
            _bundleLoader.Start(cacheState);
        }

        public event Action<AssetManagerLoadInfo> LoadComplete;

        /// <summary>
        /// Gets the state of the current load of asset bundles
        /// </summary>
        /// <value>The state of the load.</value>
        public AssetBundleLoadState LoadState
        {
            get 
            {
                if (_disposed == true)
                    return AssetBundleLoadState.Failed;

                return _bundleLoader.LoadState;
            }
        }

        /// <summary>
        /// Gets the bundle loader.
        /// </summary>
        /// <value>The bundle loader.</value>
        public AssetBundleLoader BundleLoader
        {
            get 
            {
                if (_disposed == true)
                    return null;

                return _bundleLoader;
            }
        }

        /// <summary>
        /// Release resources held by the manager.
        /// </summary>
        public void Dispose()
        {
            if (_disposed == true)
                return;

            _disposed = true;

            OnDispose();

            _assetIndices.Clear();
            _bundleIndices.Clear();

            // No finalizer is declared, so this call has no effect on collection.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases resources held by necessary objects that must be explicitly disposed.
        /// </summary>
        private void OnDispose()
        {
            _bundleLoader.Dispose();
            _bundleLoader = null;
        }

        /// <summary>
        /// Sets the asset indices to reference. Array is key, value asset path and asset value bundle index.
        /// </summary>
        /// <param name="assetIndices">Asset indices.</param>
        public void SetAssetIndices(KeyValuePair<string, int>[] assetIndices)
        {
            if (_disposed == true)
            {
                return;
            }
            _assetIndices.Clear();
            if (assetIndices != null)
            {
                for (int i = 0; i < assetIndices.Length; i++)
                {
                    // Add throws on a repeated key, so duplicates in assetIndices abort part way
                    // through.
                    _assetIndices.Add(assetIndices[i].Key, assetIndices[i].Value);
                }
            }
        }

        /// <summary>
        /// Determines whether this instance contains Asset name.
        /// </summary>
        /// <returns><c>true</c> if this instance contains asset the specified assetName; otherwise, <c>false</c>.</returns>
        /// <param name="assetName">Asset name.</param>
        public bool ContainsAsset(string assetName)
        {
            if (_disposed == true)
                return false;

            return _assetIndices.ContainsKey(assetName);
        }

        /// <summary>
        /// Gets the names of all the asset in the bundle.
        /// </summary>
        /// <returns>The asset names in a bundle.</returns>
        /// <param name="bundleName">Bundle name.</param>
        public string[] GetAssetNamesInBundle(string bundleName)
        {
            if (_disposed == true)
                return null;

            if (String.IsNullOrEmpty(bundleName) == true)
                return null;

            int bundleIndex = 0;
            if (_bundleIndices.TryGetValue(bundleName, out bundleIndex) == true)
            {
                // A bundle with no entry index, or still loading, has no names to give.
                if (_bundleLoader.Bundles[bundleIndex].AssetEntries == null)
                    return null;

                int assetCount = _bundleLoader.Bundles[bundleIndex].AssetEntries.Count;
                string[] names = new string[assetCount];
                for (int i = 0; i < assetCount; ++i)
                {
                    names[i] = _bundleLoader.Bundles[bundleIndex].AssetEntries[i].Name;
                }

                return names;
            }

            return null;
        }

        /// <summary>
        /// Gets the asset bundle for the asset name.
        /// </summary>
        /// <returns>The bundle for asset.</returns>
        /// <param name="assetName">Asset name.</param>
        public AssetBundle GetBundleForAsset(string assetName)
        {
            if (_disposed == true)
                return null;

            if (String.IsNullOrEmpty(assetName) == true)
                return null;

            int bundleIndex = 0;
            if (_assetIndices.TryGetValue(assetName, out bundleIndex) == true)
            {
                return _bundleLoader.Bundles[bundleIndex].Bundle;
            }

            return null;
        }

        /// <summary>
        /// Unloads the specified bundle.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="unloadAllLoadedObjects">If set to <c>true</c> unload all loaded objects.</param>
        public void UnloadBundle(string name, bool unloadAllLoadedObjects)
        {
            if (_disposed == true)
                return;

            if (String.IsNullOrEmpty(name) == true)
                return;

            int bundleIndex;
            if (_bundleIndices.TryGetValue(name, out bundleIndex) == true)
            {
                // Only the AssetBundle is unloaded; the loader entry and indices stay, so later
                // lookups return the unloaded bundle.
                if (_bundleLoader.Bundles[bundleIndex].Bundle != null)
                    _bundleLoader.Bundles[bundleIndex].Bundle.Unload(unloadAllLoadedObjects);
            }
        }

        /// <summary>
        /// Unloads all bundles.
        /// </summary>
        /// <param name="unloadAllLoadedObjects">If set to <c>true</c> unload all loaded objects.</param>
        public void UnloadAll(bool unloadAllLoadedObjects)
        {
            if (_disposed == true)
                return;

            for (int i = 0; i < _bundleLoader.BundleCount; i++)
            {
                if (_bundleLoader.Bundles[i].Bundle != null)
                {
                    _bundleLoader.Bundles[i].Bundle.Unload(unloadAllLoadedObjects);
                }
            }
        }


        /// <summary>
        /// Called when bundles are loaded use by the bundle loader.
        /// </summary>
        /// <param name="bundles">Bundles.</param>
        private void OnBundlesLoaded(AssetBundleLoaderObject[] bundles)
        {
            // Unsubscribes so a later completion of the same loader does not rebuild the index
            // twice.
            _bundleLoader.Completed -= OnBundlesLoaded;

            _assetIndices.Clear();

            // Bundles without an entry index add nothing; a name repeated across bundles keeps the
            // first bundle that holds it.
            for (int i = 0; i < bundles.Length; i++)
            {
                if (bundles[i].AssetEntries != null)
                {
                    for (int j = 0; j < bundles[i].AssetEntries.Count; j++)
                    {
                        if (_assetIndices.ContainsKey(bundles[i].AssetEntries[j].Name) == false)
                            _assetIndices.Add(bundles[i].AssetEntries[j].Name, i);
                    }
                }
            }

            if (LoadComplete != null)
                LoadComplete(this);
        }
    }
}
