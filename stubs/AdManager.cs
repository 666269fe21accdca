// Stand-in for the ad network: no ad is ever ready and there are no points to redeem, so its events never fire.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdManager
{
	static AdManager instance;
	public static AdManager Instance { get { if (instance == null) instance = new AdManager(); return instance; } }

	public bool HasFullScreenAdReady { get { return false; } }
	public bool LoadedLobbyOnce { get; set; }
	public event Action<float> OnCreditsRedeemed;
	public event Action<string> OnSaleClicked;

	public void TriggerAdHook(string hook)
	{
		Debug.Log("[Ads] " + hook + ": no ad ready");
	}

	public bool EligableForWatchToEarn()
	{
		return false;
	}

	public void LogEvent(string eventName, string placement)
	{
		StatsManager.Instance.LogEvent("Ad_" + eventName, new Dictionary<string, object> { { "placement", placement } });
	}

	public void PreloadAds()
	{
		Debug.Log("[Ads] preload: no fill");
	}

	public void RedeemPoints()
	{
		// the network never has points to redeem
	}
}
