/*
 * LoadFromWeb, run as a coroutine, downloads the cross-promotion list and rebuilds CrossPromotions
 * from it, setting Loaded only once every entry is read. A download error, or a body that is not a
 * JSON array, ends it early and leaves Loaded and the previous list as they were.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public class CrossPromotion
{
	public string ID { get; set; }
	public string ImageURL { get; set; }
	public string LinkURL { get; set; }
	public string Placement { get; set; }
}

// The server's CrossPromo.txt: a JSON list of {"ID", "ImageURL", "LinkURL", "Placement"}; an ImageURL may name a file of the server.
public class CrossPromoConfig
{
	public bool Loaded { get; set; }
	public List<CrossPromotion> CrossPromotions { get; set; }

	public IEnumerator LoadFromWeb()
	{
		using (WWW www = new WWW(PlatformConstants.ContentUrl("CrossPromo.txt")))
		{
			yield return www;
			List<object> list = string.IsNullOrEmpty(www.error) ? Json.Deserialize(www.text) as List<object> : null;
			if (list == null)
				yield break;
			CrossPromotions = new List<CrossPromotion>();
			foreach (object o in list)
			{
				// An element that is not an object, or that lacks one of the four keys, throws
				// here and ends the coroutine before Loaded is set.
				Dictionary<string, object> d = (Dictionary<string, object>)o;
				CrossPromotions.Add(new CrossPromotion
				{
					ID = d["ID"] as string,
					ImageURL = PlatformConstants.ContentUrl(d["ImageURL"] as string),
					LinkURL = d["LinkURL"] as string,
					Placement = d["Placement"] as string
				});
			}
			Loaded = true;
		}
	}
}
