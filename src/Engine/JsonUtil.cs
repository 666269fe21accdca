/*
 * Typed readers over the dictionary, list and scalar trees that MiniJSON builds. Read and Version
 * parse a whole stream, and the accessors then pull one key each. When the dictionary or the key
 * is missing, they return a default (null, 0, false, an empty list or object, or
 * DateTime.MinValue), so calls can be chained over partial data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Engine
{
	// Reading helpers for the JSON config files (MiniJSON gives long/double/string/bool/List/Dictionary).
	static class JsonUtil
	{
		// A file that is not a JSON object is refused.
		public static Dictionary<string, object> Read(Stream stream)
		{
			Dictionary<string, object> d = Parse(stream);
			if (d == null)
				throw new FormatException("Not a JSON object");
			return d;
		}

		/// <summary>
		/// Disposing the reader also closes the stream; a top-level array or scalar becomes null
		/// through the as cast.
		/// </summary>
		static Dictionary<string, object> Parse(Stream stream)
		{
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
				return MiniJSON.Json.Deserialize(reader.ReadToEnd()) as Dictionary<string, object>;
		}

		/// <summary>
		/// Gives -1 when the text is not an object or has no FileVersion, and leaves the stream
		/// closed.
		/// </summary>
		public static int Version(Stream stream)
		{
			return Int(Parse(stream), "FileVersion", -1);
		}

		public static object Get(Dictionary<string, object> d, string key)
		{
			object o;
			return d != null && d.TryGetValue(key, out o) ? o : null;
		}

		public static string Str(Dictionary<string, object> d, string key)
		{
			return Get(d, key) as string;
		}

		public static int Int(Dictionary<string, object> d, string key, int def = 0)
		{
			object o = Get(d, key);
			// Convert.ToInt32 rounds a double to even (2.5 gives 2) and throws on a string that is
			// not a number.
			return o == null ? def : Convert.ToInt32(o);
		}

		public static double Num(Dictionary<string, object> d, string key)
		{
			object o = Get(d, key);
			return o == null ? 0 : Convert.ToDouble(o);
		}

		public static bool Bool(Dictionary<string, object> d, string key)
		{
			object o = Get(d, key);
			// Only a real JSON true counts; the string "true" or the number 1 gives false.
			return o is bool && (bool)o;
		}

		public static List<object> List(Dictionary<string, object> d, string key)
		{
			// A missing or non-list value gives a fresh empty list, so a foreach over the result
			// needs no null check.
			return Get(d, key) as List<object> ?? new List<object>();
		}

		public static Dictionary<string, object> Obj(Dictionary<string, object> d, string key)
		{
			return Get(d, key) as Dictionary<string, object> ?? new Dictionary<string, object>();
		}

		public static IEnumerable<Dictionary<string, object>> Objs(Dictionary<string, object> d, string key)
		{
			foreach (object o in List(d, key))
			{
				Dictionary<string, object> item = o as Dictionary<string, object>;
				// Entries that are not objects are skipped.
				if (item != null)
					yield return item;
			}
		}

		public static DateTime Date(Dictionary<string, object> d, string key)
		{
			string s = Str(d, key);
			// RoundtripKind keeps the Kind that the "o" format wrote, so a local time saved by
			// Date(DateTime) reads back as local.
			return string.IsNullOrEmpty(s) ? DateTime.MinValue : DateTime.Parse(s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind);
		}

		public static string Date(DateTime date)
		{
			return date.ToString("o", System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
