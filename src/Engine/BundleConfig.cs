/*
 * Parses the bundle JSON, read through JsonUtil, into machine bundles, lobbies, per-machine card
 * colours and high-roller credit amounts, then answers lookups over them. The bundle and lobby
 * lists stay private. Callers reach them through GetBundles, which filters by variant with a
 * fallback, and through GetBundle and GetLobbyConfig, which return the first match or null.
 */
using System.Collections.Generic;
using System.IO;

namespace Engine
{
	// A machine card: LoadType "Local" (in the app) or "Remote" (downloaded); Lobby 0 = in no lobby.
	public class BundleDescription
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public string LoadType { get; set; }
		public int Version { get; set; }
		public int Level { get; set; }
		public int Lobby { get; set; }
		public int Variant { get; set; }

		// e.g. GetURL("Android/", "1.0/") = <REMOTE_GAME_BASE>/Content/1.0/Android/<Name>.unity3d
		public string GetURL(string platform, string version)
		{
			return PlatformConstants.REMOTE_GAME_BASE + "/Content/" + version + platform + Name + ".unity3d";
		}
	}

	public class LobbyConfig
	{
		public int Lobby { get; set; }
		public string Filename { get; set; }
		public int Version { get; set; }
		public bool IsRemote { get; set; }
		public bool ScaleBackground { get; set; }
	}

	public class LobbyCardColor
	{
		public string MachineName { get; set; }
		public float RedPercent { get; set; }
		public float GreenPercent { get; set; }
		public float BluePercent { get; set; }
		public float AlphaPercent { get; set; }
	}

	public class HighRollerConfig
	{
		public string Id { get; set; }
		public double CreditAmount { get; set; }

		/// <summary>
		/// For Id "Gold" the key is "HighRollerUnlocked_Gold".
		/// </summary>
		public string GetUnlockKey()
		{
			return "HighRollerUnlocked_" + Id;
		}
	}

	// Bundles.bytes: machine cards, lobbies, card colours and high-roller configs.
	public class BundleConfig
	{
		public static string CurrentPlatform { get; set; }

		List<BundleDescription> bundles = new List<BundleDescription>();
		List<LobbyConfig> lobbies = new List<LobbyConfig>();
		bool fullLobby;

		public int LobbyCardsVersion { get; set; }
		public List<LobbyCardColor> LobbyCardColors { get; set; }
		public List<HighRollerConfig> HighRollerConfigs { get; set; }

		public static int FindVersionNumber(Stream stream)
		{
			return JsonUtil.Version(stream);
		}

		public BundleConfig(Stream stream)
		{
			Dictionary<string, object> d = JsonUtil.Read(stream);
			LobbyCardsVersion = JsonUtil.Int(d, "LobbyCardsVersion");
			fullLobby = JsonUtil.Bool(d, "FullLobby");
			foreach (Dictionary<string, object> b in JsonUtil.Objs(d, "Bundles"))
			{
				// A bundle without "Description" gets an empty string, and one without "LoadType"
				// counts as "Local", so AssetBundleManager.RefreshBundleConfig leaves it out of
				// its downloads.
				bundles.Add(new BundleDescription
				{
					Name = JsonUtil.Str(b, "Name"),
					Description = JsonUtil.Str(b, "Description") ?? string.Empty,
					LoadType = JsonUtil.Str(b, "LoadType") ?? "Local",
					Version = JsonUtil.Int(b, "Version"),
					Level = JsonUtil.Int(b, "Level"),
					Lobby = JsonUtil.Int(b, "Lobby"),
					Variant = JsonUtil.Int(b, "Variant")
				});
			}
			foreach (Dictionary<string, object> l in JsonUtil.Objs(d, "Lobbies"))
			{
				lobbies.Add(new LobbyConfig
				{
					Lobby = JsonUtil.Int(l, "Lobby"),
					Filename = JsonUtil.Str(l, "Filename"),
					Version = JsonUtil.Int(l, "Version"),
					IsRemote = JsonUtil.Bool(l, "IsRemote"),
					ScaleBackground = JsonUtil.Bool(l, "ScaleBackground")
				});
			}
			LobbyCardColors = new List<LobbyCardColor>();
			// "LobbyCardColors" is an object from machine name to a four-number array read as red,
			// green, blue and alpha, e.g. "Safari": [1, 0.8, 0.6, 1]. A shorter array throws
			// ArgumentOutOfRangeException, and a value that is not an array throws
			// InvalidCastException.
			foreach (KeyValuePair<string, object> c in JsonUtil.Obj(d, "LobbyCardColors"))
			{
				List<object> rgba = (List<object>)c.Value;
				LobbyCardColors.Add(new LobbyCardColor
				{
					MachineName = c.Key,
					RedPercent = System.Convert.ToSingle(rgba[0]),
					GreenPercent = System.Convert.ToSingle(rgba[1]),
					BluePercent = System.Convert.ToSingle(rgba[2]),
					AlphaPercent = System.Convert.ToSingle(rgba[3])
				});
			}
			HighRollerConfigs = new List<HighRollerConfig>();
			foreach (Dictionary<string, object> h in JsonUtil.Objs(d, "HighRollerConfigs"))
				HighRollerConfigs.Add(new HighRollerConfig { Id = JsonUtil.Str(h, "Id"), CreditAmount = JsonUtil.Num(h, "CreditAmount") });
		}

		// A new list of the variant's bundles (variant 0: those without a variant); variant 0's when the variant has none.
		public List<BundleDescription> GetBundles(int bundleVariant)
		{
			// Trace: with bundles only in variants 0 and 1, GetBundles(2) finds none and returns
			// GetBundles(0). GetBundles(0) returns its list even when that list is empty, so the
			// recursion goes at most one level deep.
			List<BundleDescription> list = bundles.FindAll(b => b.Variant == bundleVariant);
			return list.Count > 0 || bundleVariant == 0 ? list : GetBundles(0);
		}

		/// <summary>
		/// Searches the same variant-resolved list, so if the requested variant has other bundles,
		/// a name missing from it is not looked up in variant 0 and the result is null.
		/// </summary>
		public BundleDescription GetBundle(string name, int bundleVariant)
		{
			return GetBundles(bundleVariant).Find(b => b.Name == name);
		}

		public LobbyConfig GetLobbyConfig(int lobby)
		{
			// Returns the first lobby with that number, or null.
			return lobbies.Find(l => l.Lobby == lobby);
		}

		public bool IsFullLobby()
		{
			return fullLobby;
		}
	}
}
