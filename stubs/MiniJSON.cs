// Stand-in for MiniJSON (Calvin Rien's public-domain JSON helper), handing on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		// Objects -> Dictionary<string, object>, arrays -> List<object>, whole numbers -> long, other numbers -> double;
		// null for invalid JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return Read(doc.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(w, obj);
				}
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static object Read(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						d[p.Name] = Read(p.Value);
					}
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement i in e.EnumerateArray())
					{
						l.Add(Read(i));
					}
					return l;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					long n;
					// An integer with an exponent and no point, or one outside the long range,
					// gives a double here; MiniJSON returns 0 for it.
					return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
			}
			return null;
		}

		static void Write(Utf8JsonWriter w, object o)
		{
			if (o == null)
			{
				w.WriteNullValue();
			}
			else if (o is string || o is char || o is Enum)
			{
				w.WriteStringValue(o.ToString());
			}
			else if (o is bool)
			{
				w.WriteBooleanValue((bool)o);
			}
			else if (o is IDictionary)
			{
				w.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)o)
				{
					w.WritePropertyName(entry.Key.ToString());
					Write(w, entry.Value);
				}
				w.WriteEndObject();
			}
			else if (o is IEnumerable)
			{
				w.WriteStartArray();
				foreach (object i in (IEnumerable)o)
				{
					Write(w, i);
				}
				w.WriteEndArray();
			}
			else if (o is float)
			{
				w.WriteNumberValue((float)o);
			}
			else if (o is double)
			{
				w.WriteNumberValue((double)o);
			}
			else if (o is IConvertible)
			{
				w.WriteNumberValue(Convert.ToDecimal(o));
			}
			else
			{
				w.WriteStringValue(o.ToString());
			}
		}
	}
}
