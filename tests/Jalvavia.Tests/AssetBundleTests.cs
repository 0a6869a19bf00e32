/*
 * Writes small zip asset bundles into the test's data folder and checks how AssetManager loads
 * them in the background, indexes each bundle's asset names, reads assets and forgets them on
 * unload. BuildBundle writes an entries.json index and one ".txt" asset, then returns a file URL
 * for the loaders to read. The first test goes through AssetManager's static calls and Loaded
 * event. The second drives an AssetBundleLoader directly in queued mode and checks that starting
 * it again retries a bundle that failed.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Teldelix.Core.AssetBundles;
using UnityEngine;
using Xunit;

namespace Jalvavia.Tests
{
	public class AssetBundleTests : CoreTestBase
	{
		/// <summary>
		/// Writes a bundle zip holding one text asset and the entries index naming it.
		/// </summary>
		private string BuildBundle(string fileName, string assetName, string text)
		{
			string path = Path.Combine(DataFolder, fileName);
			// Create mode makes a new file, so each bundle file name can be built only once per
			// test; CoreTestBase.Dispose deletes the folder afterwards.
			using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				using (StreamWriter writer = new StreamWriter(zip.CreateEntry("entries.json").Open(), Encoding.UTF8))
					writer.Write("[{\"Name\": \"" + assetName + "\"}]");
				using (StreamWriter writer = new StreamWriter(zip.CreateEntry(assetName + ".txt").Open(), Encoding.UTF8))
					writer.Write(text);
			}
			// The loaders take a URL rather than a plain path.
			return "file://" + path;
		}

		[Fact]
		public void BundlesAreLoadedIndexedReadAndUnloaded()
		{
			string first = BuildBundle("first.bundle", "greeting", "hello");
			string second = BuildBundle("second.bundle", "farewell", "bye");
			bool loaded = false;
			// The handler is kept in a variable so it can be taken off the static Loaded event
			// once loading has finished.
			AssetManager.OnLoadedHandler onLoaded = () => loaded = true;
			AssetManager.Loaded += onLoaded;
			AssetManager.LoadBundles(new[] { new AssetBundleLoaderInitObject(first, 1), new AssetBundleLoaderInitObject(second, 1) });
			// Nothing is indexed before any frame has run.
			Assert.Null(AssetManager.GetAssetsInBundle("first.bundle"));
			// RunFramesUntil gives up after ten seconds, so a hung load shows up as the assertion
			// that follows.
			RunFramesUntil(() => loaded);
			AssetManager.Loaded -= onLoaded;

			Assert.True(loaded);
			// Bundles are looked up by file name, not by URL.
			Assert.Equal(new[] { "greeting" }, AssetManager.GetAssetsInBundle("first.bundle"));
			Assert.Equal(new[] { "farewell" }, AssetManager.GetAssetsInBundle("second.bundle"));

			AssetManager.LoadMode = AssetManager.LoadMethod.Bundle;
			List<string> read = new List<string>();
			// The synchronous load runs its callback before it returns, which the next line
			// checks.
			AssetManager.LoadAsset<TextAsset>("Texts/greeting", asset => read.Add(asset.text));
			Assert.Equal(new[] { "hello" }, read);
			AssetManager.LoadAssetAsync<TextAsset>("Texts/farewell", asset => read.Add(asset.text));
			// The async load needs frames to run before its callback fires.
			RunFrames(3);
			Assert.Equal(new[] { "hello", "bye" }, read);

			AssetManager.UnloadBundles();
			// After the unload the callback is not called at all, so the list stays at two.
			AssetManager.LoadAsset<TextAsset>("Texts/greeting", asset => read.Add(asset.text));
			Assert.Null(AssetManager.GetAssetsInBundle("first.bundle"));
			Assert.Equal(2, read.Count);

			// A load unloaded while it runs leaves later loads working; two bundles holding the same
			// asset name load together and the first one's asset is read.
			AssetManager.LoadBundles(new[] { new AssetBundleLoaderInitObject(second, 1) });
			// Unloading straight after LoadBundles, with no frames run between them, is the
			// "unloaded while it runs" case.
			AssetManager.UnloadBundles();
			loaded = false;
			AssetManager.Loaded += onLoaded;
			// Both bundles index an asset named "greeting", with texts "hello" and "hi".
			AssetManager.LoadBundles(new[] { new AssetBundleLoaderInitObject(first, 1), new AssetBundleLoaderInitObject(BuildBundle("again.bundle", "greeting", "hi"), 1) });
			RunFramesUntil(() => loaded);
			AssetManager.Loaded -= onLoaded;
			Assert.True(loaded);
			AssetManager.LoadAsset<TextAsset>("Texts/greeting", asset => read.Add(asset.text));
			Assert.Equal("hello", read[2]);
		}

		[Fact]
		public void AQueuedLoaderStartedAgainLoadsEveryBundleAgain()
		{
			string missing = "file://" + Path.Combine(DataFolder, "later.bundle");
			AssetBundleLoader loader = new AssetBundleLoader(new[] { new AssetBundleLoaderInitObject(BuildBundle("now.bundle", "a", "1"), 1), new AssetBundleLoaderInitObject(missing, 1) }, AssetBundleLoadMethod.Queued);
			loader.Start(AssetBundleCacheState.NotCached);
			RunFramesUntil(() => loader.LoadState == AssetBundleLoadState.Complete);
			Assert.Equal(AssetBundleLoadState.Failed, loader.Bundles[1].CurrentState);

			BuildBundle("later.bundle", "b", "2");
			loader.Start(AssetBundleCacheState.NotCached);
			RunFramesUntil(() => loader.LoadState == AssetBundleLoadState.Complete);
			Assert.Equal(AssetBundleLoadState.Complete, loader.Bundles[1].CurrentState);
			Assert.Equal("b", loader.Bundles[1].AssetEntries[0].Name);
			loader.Dispose();
		}
	}
}
