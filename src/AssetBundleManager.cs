/*
 * Prefetches remote machine bundles through a lazily created singleton. RefreshBundleConfig keeps
 * the non-"Local" bundles of the user's last bundle config, for the variant given by the "Bundles"
 * experiment. PreloadLoop, run as a coroutine, waits initialDelay and then, every interval, starts
 * a load for each bundle whose version is neither cached nor failed. Each download reports to
 * OnPromotedDownload, which adds failed URLs to the list that IsCachedOrFailed checks, so they are
 * skipped from then on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

// Remote machine bundles: keeps the cache warm ahead of need ("promoted" downloads).
public class AssetBundleManager
{
	static AssetBundleManager instance;
	public static AssetBundleManager Instance { get { if (instance == null) instance = new AssetBundleManager(); return instance; } }

	public readonly RemoteAssetManager RemoteAssets = new RemoteAssetManager();
	public event Action OnLoadError;
	public bool PromotedDownloadFailure { get; set; }

	List<BundleDescription> remoteBundles = new List<BundleDescription>();
	readonly List<string> failedUrls = new List<string>();

	public static string GetBundleUrl(BundleDescription bundle)
	{
		return RemoteAssetManager.GetBundleUrl(bundle);
	}

	public void RefreshBundleConfig()
	{
		remoteBundles = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))
			.FindAll(b => b.LoadType != "Local");
	}

	public IEnumerator PreloadLoop(float initialDelay, float interval)
	{
		yield return new WaitForSeconds(initialDelay);
		// The loop never ends by itself; it rechecks the cache on every pass until whoever started
		// the coroutine stops it.
		while (true)
		{
			foreach (BundleDescription bundle in remoteBundles)
			{
				if (!IsCachedOrFailed(GetBundleUrl(bundle), bundle.Version))
					RemoteAssets.LoadMachine(bundle).OnComplete = OnPromotedDownload;
			}
			yield return new WaitForSeconds(interval);
		}
	}

	// Warms the cache of the lobby cards bundle that PreLobbyLogic.LoadLobbyCards reads.
	public void DownloadNewData()
	{
		string url = PlatformConstants.ContentUrl(Util.GetPromoPlatform() + "/LobbyCards.unity3d");
		int version = UserManager.Instance.User.LastBundleConfig.LobbyCardsVersion;
		if (!IsCachedOrFailed(url, version))
			RemoteAssets.Load<RemoteBundleConfig>(url, version).OnComplete = OnPromotedDownload;
	}

	bool IsCachedOrFailed(string url, int version)
	{
		return failedUrls.Contains(url) || Caching.IsVersionCached(url, version);
	}

	// A failed download is not tried again; the error is reported once until the listener clears the flag.
	void OnPromotedDownload(RemoteAsset asset)
	{
		if (string.IsNullOrEmpty(asset.WWW.error))
			return;
		failedUrls.Add(asset.Url);
		if (!PromotedDownloadFailure)
		{
			PromotedDownloadFailure = true;
			if (OnLoadError != null)
				OnLoadError();
		}
	}
}
