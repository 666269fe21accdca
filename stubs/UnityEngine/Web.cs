// Stand-in for Unity's downloads and yield instructions: WWW (file:// and http://), the asset bundle cache with its CRC
// check, asset bundles (a text file naming one asset a line, the first being the main asset), coroutine waits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1 : 0; } }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string name;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal int from;
		internal float until;
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			this.owner = owner;
			this.name = name;
			stack.Push(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WWW : IDisposable
	{
		readonly string url;
		readonly int ready;
		int version = -1;
		uint crc;
		bool loaded;
		string err;
		byte[] data;

		public WWW(string url)
		{
			this.url = url;
			// The download counts as done from the next Host.frame on, whatever its size, and
			// progress jumps from 0 to 1 instead of moving gradually as in Unity.
			ready = Host.frame + 1;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0); }

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			var w = new WWW(url);
			w.version = version;
			w.crc = crc;
			return w;
		}

		public bool isDone { get { return Host.frame >= ready; } }
		public float progress { get { return isDone ? 1 : 0; } }
		public string error { get { Load(); return err; } }
		public byte[] bytes { get { Load(); return data; } }
		public string text { get { Load(); return data == null ? "" : Host.Text(data); } }
		public void Dispose() { }

		public Texture2D texture
		{
			get
			{
				Load();
				// Only a PNG header is read, for width and height; JPEG or any other data gives an
				// 8 by 8 texture, while Unity decodes JPEG as well.
				bool png = data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
				return png ? new Texture2D(Word(16), Word(20)) : new Texture2D(8, 8);
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				Load();
				string[] names = AssetBundle.Names(data);
				return names == null ? null : new AssetBundle(names);
			}
		}

		int Word(int at) { return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]; }

		void Load()
		{
			if (loaded || !isDone) return;
			loaded = true;
			string cached = version < 0 ? null : Caching.PathFor(url, version);
			if (cached != null && File.Exists(cached)) data = File.ReadAllBytes(cached);
			else data = Fetch(url, out err);
			if (err == null && crc != 0)
			{
				uint actual = Crc32(data);
				if (actual != crc)
				{
					err = "CRC Mismatch. Provided " + crc + ", calculated " + actual.ToString("x") + " from data. Will not load AssetBundle";
					data = null;
				}
			}
			if (err == null && version >= 0 && AssetBundle.Names(data) == null)
			{
				err = "The AssetBundle '" + url + "' can't be loaded: its data is not an AssetBundle";
				data = null;
			}
			if (err == null && cached != null && !File.Exists(cached))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(cached));
				File.WriteAllBytes(cached, data);
			}
		}

		static byte[] Fetch(string url, out string error)
		{
			error = null;
			try
			{
				if (url.StartsWith("file://")) return File.ReadAllBytes(url.Substring(7));
				if (url.StartsWith("http://") || url.StartsWith("https://"))
					using (var client = new HttpClient())
					{
						HttpResponseMessage r = client.GetAsync(url).Result;
						if (r.IsSuccessStatusCode) return r.Content.ReadAsByteArrayAsync().Result;
						error = (int)r.StatusCode + " " + r.ReasonPhrase;
						return null;
					}
				error = "Unsupported URL";
			}
			catch (Exception e)
			{
				error = e is IOException || e is UnauthorizedAccessException ? "Couldn't open file " + url.Substring(7) : e.GetBaseException().Message;
			}
			return null;
		}

		static uint Crc32(byte[] bytes)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return ~c;
		}
	}

	public sealed class Caching
	{
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return File.Exists(PathFor(url, version)); }

		internal static string PathFor(string url, int version)
		{
			string key = BitConverter.ToString(SHA1.HashData(Encoding.UTF8.GetBytes(url))).Replace("-", "").Substring(0, 16);
			return Path.Combine(Application.persistentDataPath, "Cache", key + "_" + version);
		}
	}

	public sealed class AssetBundle : Object
	{
		readonly string[] names;
		internal AssetBundle(string[] names) { this.names = names; }

		// A bundle is UTF-8 text naming one asset a line; anything else is not a bundle.
		internal static string[] Names(byte[] data)
		{
			if (data == null || data.Length == 0 || data.Any(b => b < 32 && b != '\r' && b != '\n' && b != '\t')) return null;
			string[] lines = Host.Text(data).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
			return lines.Length == 0 ? null : lines;
		}

		public Object mainAsset { get { return Host.Asset(names[0]); } }
		public Object LoadAsset(string name) { return names.Contains(name) ? Host.Asset(name) : null; }
		/// <summary>
		/// The request is already done when returned, unlike Unity's, which finishes in a later
		/// frame.
		/// </summary>
		public AssetBundleRequest LoadAssetAsync(string name) { return new AssetBundleRequest { asset = LoadAsset(name), isDone = true }; }
		/// <summary>
		/// unloadAllLoadedObjects is ignored, so loaded assets survive, whereas Unity destroys them
		/// when it is true.
		/// </summary>
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}
}
