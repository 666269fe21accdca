/*
 * Fetches the server's promo schedule through a singleton created on first use, and keeps the
 * first promo whose Start to End window holds the current local time. Both methods are Unity
 * coroutines, and ValidMultiPromo is only set once LoadFromWeb has finished. Each
 * PreloadEntryImage run adds to a shared count of pending downloads. When that count drops back to
 * zero, Preloaded is set and OnPreloadComplete is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace Engine.MultiPromo
{
	public class MultiPromoEntry
	{
		public string ImageURL { get; set; }
	}

	public class MultiPromo
	{
		public DateTime Start;
		public DateTime End;
		public List<MultiPromoEntry> Entries { get; set; }
	}

	// The server's MultiPromo.txt: a JSON list of {"Start", "End", "Entries": [{"ImageURL"}]}; dates as "yyyy-MM-dd"; an ImageURL may name a file of the server.
	public class MultiPromoConfig
	{
		static MultiPromoConfig instance;
		public static MultiPromoConfig Instance { get { if (instance == null) instance = new MultiPromoConfig(); return instance; } }

		public event Action OnPreloadComplete;
		public bool Loaded { get; set; }
		public bool Preloaded { get; set; }
		public MultiPromo ValidMultiPromo { get; set; }
		/// <summary>
		/// Downloads still pending across all PreloadEntryImage runs.
		/// </summary>
		int preloading;

		// Loaded when a promo of the file runs today.
		public IEnumerator LoadFromWeb()
		{
			using (WWW www = new WWW(PlatformConstants.ContentUrl("MultiPromo.txt")))
			{
				yield return www;
				// A network error or a body that is not a JSON list leaves Loaded and
				// ValidMultiPromo as they were.
				List<object> list = string.IsNullOrEmpty(www.error) ? Json.Deserialize(www.text) as List<object> : null;
				if (list == null)
					yield break;
				foreach (object o in list)
				{
					// Every entry needs Start, End and Entries; a missing key throws and ends the
					// coroutine.
					Dictionary<string, object> d = (Dictionary<string, object>)o;
					MultiPromo promo = new MultiPromo { Start = ParseDate(d["Start"]), End = ParseDate(d["End"]), Entries = new List<MultiPromoEntry>() };
					foreach (object e in (List<object>)d["Entries"])
						promo.Entries.Add(new MultiPromoEntry { ImageURL = PlatformConstants.ContentUrl(((Dictionary<string, object>)e)["ImageURL"] as string) });
					// Start is inside the window and End is not. Because dates parse to midnight,
					// a promo stops at the start of its End day. Only the first match in file
					// order is kept.
					if (promo.Start <= DateTime.Now && DateTime.Now < promo.End && ValidMultiPromo == null)
						ValidMultiPromo = promo;
				}
				Loaded = ValidMultiPromo != null;
			}
		}

		static DateTime ParseDate(object value)
		{
			// A date with no time part gives midnight with Kind Unspecified, which is compared as
			// local time with DateTime.Now.
			return DateTime.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);
		}

		// Preloaded (and OnPreloadComplete) once every image asked for is in.
		public IEnumerator PreloadEntryImage(string url)
		{
			preloading++;
			using (WWW www = new WWW(url))
			{
				yield return www;
			}
			// The count is checked after the download, so only the last pending run sets the flag.
			// Runs started after the count reached zero raise the event again.
			if (--preloading == 0)
			{
				Preloaded = true;
				if (OnPreloadComplete != null)
					OnPreloadComplete();
			}
		}
	}
}
