using System;
using System.Collections.Generic;

public static class PlatformConstants
{
	public const string GAME_VERSION = "1.0";
	public const string LINK_SCHEME = "rocketslots://";
	public static string REMOTE_GAME_BASE;

	public static readonly IPersistence[] Persistence = { new LocalPersistence() };
	public static List<SaleConfig> Sales;
	public static readonly PurchaseManager PurchaseManager = new PurchaseManager();

	static readonly ParseConfig ParseConfig = new ParseConfig();

	// Read at first use, once the host has set the environment.
	static PlatformConstants()
	{
		REMOTE_GAME_BASE = Environment.GetEnvironmentVariable("REMOTE_GAME_BASE");
	}

	// A file of the content server; a full URL stays as it is.
	public static string ContentUrl(string path)
	{
		return path.Contains("://") ? path : REMOTE_GAME_BASE + "/Content/" + GAME_VERSION + "/" + path;
	}

	// The VIP features are on when the game data has VIP tiers.
	public static T GetConfig<T>() where T : class
	{
		return ParseConfig as T ?? Engine.GameConfig.Instance.VIP as T;
	}
}
