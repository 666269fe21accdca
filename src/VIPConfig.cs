/*
 * VIP tiers and the User extension that turns the "VIPPoints" resource into a tier index.
 */
using System.Collections.Generic;
using Engine;

public class VIPConfig
{
	public List<VIPTier> Tiers { get; set; }
}

public class VIPTier
{
	public int MinPoints;
	public double DailyBonusPercent { get; set; }
}

public static class VIPUserEx
{
	// The highest tier whose MinPoints the user's "VIPPoints" resource reaches.
	public static int CalculateVIPTier(this User user, List<VIPTier> tiers = null)
	{
		if (tiers == null)
		{
			VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
			if (config == null)
				return 0;
			tiers = config.Tiers;
		}
		double points = user.GetResource("VIPPoints").Count;
		int tier = 0;
		for (int i = 0; i < tiers.Count; i++)
		{
			// The last tier reached in list order wins: with MinPoints 0, 100 and 500, 250 points
			// give tier 1. If no tier is reached, the result is 0.
			if (points >= tiers[i].MinPoints)
				tier = i;
		}
		return tier;
	}
}
