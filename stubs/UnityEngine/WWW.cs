// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient on a background task, file:// reads, forms (url-encoded or multipart).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient Client = new HttpClient();

		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _isDone;
		volatile float _progress;
		byte[] _bytes = new byte[0];
		string _error;
		Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();
		AssetBundle _assetBundle;
		Action<byte[]> _onSuccess;

		public WWW(string url) : this(url, (byte[])null, (Dictionary<string, string>)null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers.Cast<DictionaryEntry>().ToDictionary(e => e.Key.ToString(), e => e.Value.ToString())) { }
		/// <summary>GET without post data, POST with it (as the engine does); the request runs at once in the background.</summary>
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Run(url, postData, headers));
		}

		WWW(string url, Action<byte[]> onSuccess, Func<byte[]> cached)
		{
			this.url = url;
			byte[] data = cached();
			_onSuccess = data == null ? onSuccess : null;
			if (data != null) Task.Run(() => { _bytes = data; Done(); });
			else Task.Run(() => Run(url, null, null));
		}

		public string url { get; }

		async Task Run(string url, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					string path = uri.LocalPath;
					if (!File.Exists(path)) { _error = "Couldn't open file " + path; Done(); return; }
					_bytes = File.ReadAllBytes(path);
					_responseHeaders = new Dictionary<string, string>();
					Done();
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
				if (postData != null) request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
						if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				if (request.Content != null && request.Content.Headers.ContentType == null)
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				using (HttpResponseMessage response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
				{
					Dictionary<string, string> rh = new Dictionary<string, string>();
					rh["STATUS"] = "HTTP/" + response.Version.ToString(2) + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers.Concat(response.Content.Headers))
						rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					_responseHeaders = rh;
					long? length = response.Content.Headers.ContentLength;
					using (Stream s = await response.Content.ReadAsStreamAsync(_cancel.Token))
					using (MemoryStream ms = new MemoryStream())
					{
						byte[] buffer = new byte[16384];
						int n;
						while ((n = await s.ReadAsync(buffer, 0, buffer.Length, _cancel.Token)) > 0)
						{
							ms.Write(buffer, 0, n);
							if (length > 0) _progress = Math.Min(0.99f, (float)ms.Length / length.Value);
						}
						_bytes = ms.ToArray();
					}
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (OperationCanceledException)
			{
				_error = "Aborted";
			}
			catch (Exception e)
			{
				_error = e.InnerException?.Message ?? e.Message;
			}
			Done();
		}

		void Done()
		{
			if (_error == null && _onSuccess != null)
			{
				try { _onSuccess(_bytes); } catch (Exception) { }
			}
			_progress = 1;
			_isDone = true;
		}

		public bool isDone { get { return _isDone; } }
		public float progress { get { return _progress; } }
		public string error { get { return _isDone ? _error : null; } }
		public byte[] bytes { get { return _isDone ? _bytes : new byte[0]; } }
		public string text { get { return _isDone ? Assets.DecodeText(_bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return _isDone ? _responseHeaders : new Dictionary<string, string>(); } }

		/// <summary>A new texture from the downloaded PNG or JPEG data each time, or null when it is not an image.</summary>
		public Texture2D texture { get { return _isDone && _error == null ? Texture2D.FromImage(_bytes, "") : null; } }
		/// <summary>
		/// This returns the same readable texture as texture, while Unity gives one whose pixels
		/// cannot be read back. For data that is not an image, Unity returns a small question-mark
		/// texture rather than null.
		/// </summary>
		public Texture2D textureNonReadable { get { return texture; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (!_isDone || _error != null) return null;
				if (_assetBundle == null) _assetBundle = AssetBundle.CreateFromMemoryImmediate(_bytes);
				return _assetBundle;
			}
		}


		public void Dispose()
		{
			_cancel.Cancel();
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		/// <summary>Reads the bundle from the cache folder when this url and version were stored before, else downloads and stores it.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			// Unity keeps such bundles in its own cache, managed by its Caching class, while this
			// stub writes them as files under the temporary cache folder.
			string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url)));
			string file = Path.Combine(Application.temporaryCachePath, "Bundles", hash + "." + version);
			return new WWW(url, data =>
			{
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				File.WriteAllBytes(file, data);
			}, () => File.Exists(file) ? File.ReadAllBytes(file) : null);
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		readonly List<(string name, byte[] data, string fileName, string mimeType)> _files = new List<(string, byte[], string, string)>();
		readonly string _boundary = "stand-in-" + Guid.NewGuid().ToString("N");

		public void AddField(string fieldName, string value) { _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			_files.Add((fieldName, contents, string.IsNullOrEmpty(fileName) ? fieldName + ".dat" : fileName, mimeType ?? "application/octet-stream"));
		}

		bool Multipart { get { return _files.Count > 0; } }

		/// <summary>The Content-Type header the body needs (a Hashtable, as in Unity 4).</summary>
		public Hashtable headers
		{
			get
			{
				Hashtable h = new Hashtable();
				h["Content-Type"] = Multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (!Multipart)
					return Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value))));
				MemoryStream ms = new MemoryStream();
				void Write(string s) { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
				foreach (KeyValuePair<string, string> f in _fields)
					Write("--" + _boundary + "\r\nContent-Type: text/plain; charset=\"utf-8\"\r\nContent-disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
				foreach (var f in _files)
				{
					Write("--" + _boundary + "\r\nContent-Type: " + f.mimeType + "\r\nContent-disposition: form-data; name=\"" + f.name + "\"; filename=\"" + f.fileName + "\"\r\n\r\n");
					ms.Write(f.data, 0, f.data.Length);
					Write("\r\n");
				}
				Write("--" + _boundary + "--\r\n");
				return ms.ToArray();
			}
		}
	}
}
