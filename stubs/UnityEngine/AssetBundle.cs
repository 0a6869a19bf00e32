// Stand-in for the Unity engine's AssetBundle: the stand-in's own bundle format, a zip archive of assets laid out as in a Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		/// <summary>Entry path without extension, and the archive's file name.</summary>
		readonly List<(string path, string file, byte[] data)> _entries = new List<(string, string, byte[])>();
		readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		AssetBundle(byte[] zip)
		{
			using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
				foreach (ZipArchiveEntry e in archive.Entries)
				{
					if (e.FullName.EndsWith("/")) continue;
					using (MemoryStream ms = new MemoryStream())
					{
						using (Stream s = e.Open()) s.CopyTo(ms);
						string dir = Path.GetDirectoryName(e.FullName.Replace('\\', '/'))?.Replace('\\', '/');
						string path = string.IsNullOrEmpty(dir) ? Assets.AssetName(e.FullName) : dir + "/" + Assets.AssetName(e.FullName);
						_entries.Add((path, e.FullName, ms.ToArray()));
					}
				}
		}

		/// <summary>Reads a bundle (a zip archive); null when the data is not one.</summary>
		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			try { return new AssetBundle(binary); }
			catch (InvalidDataException) { return null; }
		}
		/// <summary>The bundle's "entries" text asset, when it has one.</summary>
		public Object mainAsset { get { return Load("entries", typeof(TextAsset)); } }

		IEnumerable<(string path, string file, byte[] data)> Matching(string name, Type type)
		{
			name = name.Replace('\\', '/').Trim('/');
			var fitting = _entries.Where(e => Assets.Fits(Assets.KindOf(e.file), type)).OrderBy(e => Assets.Rank(e.file)).ToList();
			var byPath = fitting.Where(e => string.Equals(e.path, name, StringComparison.OrdinalIgnoreCase)).ToList();
			return byPath.Count > 0 ? byPath : fitting.Where(e => string.Equals(Path.GetFileName(e.path), name, StringComparison.OrdinalIgnoreCase));
		}

		public bool Contains(string name) { return Matching(name, typeof(Object)).Any(); }

		/// <summary>An asset by its path in the archive without extension, or by its name alone.</summary>
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			if (_destroyed) return null;
			var entry = Matching(name, type).FirstOrDefault();
			if (entry.file == null) return null;
			string key = entry.file + "|" + (type == typeof(Sprite) ? "sprite" : "");
			if (!_loaded.TryGetValue(key, out Object asset) || !asset)
			{
				asset = Assets.Read(Path.GetFileName(entry.path), Assets.KindOf(entry.file), entry.data, type);
				if (asset == null) return null;
				_loaded[key] = asset;
			}
			return Assets.Pick(asset, type);
		}

		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			AssetBundleRequest r = new AssetBundleRequest { asset = Load(name, type) };
			r.Finish();
			return r;
		}

		/// <summary>Frees the bundle; with true, the assets loaded from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in _loaded.Values) o._destroyed = true;
			_loaded.Clear();
			_entries.Clear();
			_destroyed = true;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}
}
