/*
 * Downloads a versioned asset bundle through the Unity cache and pulls one named asset out of it.
 * LoadBundle is a coroutine: it waits for the cache, tries the load, and on failure retries with
 * CRC values read from the error text. It logs start, retry, failure and source events to
 * StatsManager. On success it stores the asset in Machine and the bundle in Bundle, then registers
 * itself in SlotLoader.LatestLoader so a later Cleanup can unload the bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleLoader {
	public UnityEngine.Object Machine;
	public AssetBundle Bundle;
	//WWW request used to pull the remote asset.
	public WWW m_WWW;
	/// <summary>
	/// When set, an already cached version returns at once, and a fresh download is unloaded right
	/// after success, so Machine stays null.
	/// </summary>
	public bool warmCache = false;
	
	/// <summary>
	/// Loads the and instantiates the machine i.e. Mayan
	/// </summary>
	/// <returns>The bundle.</returns>
	/// <param name="url">URL.</param>
	/// <param name="machineName">Machine name.</param>
	public IEnumerator LoadBundle(string url, int version, string machineName) {
		// Reset first so that any failed load leaves Machine null, which the caller checks.
		Machine = null;
		
		StatsManager.Instance.LogEvent("MachineLoadStart", new Dictionary<string, object>() {{"machine", machineName}});
		
		while(!Caching.ready) {
			yield return null;
		}

		// Checked before downloading; the success branch uses it to choose between the cache event
		// and the network event.
		bool cached = Caching.IsVersionCached(url, version);
		if(cached && warmCache) {
			yield break;
		}
		
		m_WWW = WWW.LoadFromCacheOrDownload(url, version);

		yield return m_WWW;

		// The first failure only counts, and each later pass logs a retry; once retryCount passes
		// 2 the loop gives up, so at most three reloads follow the first request.
		int retryCount = 0;
		bool success = true;
		while (m_WWW.error != null || m_WWW.assetBundle == null)
		{
			if(retryCount != 0) {
				StatsManager.Instance.LogEvent("MachineLoadRetry", new Dictionary<string, object>() {{"machine", machineName}});
			}
			success = false;

			if(retryCount > 2) {
				StatsManager.Instance.LogEvent("MachineLoadFail", new Dictionary<string, object>() {{"machine", machineName}});
				m_WWW.Dispose();
				m_WWW = null;
				break;
			}

			retryCount++;

			UnityEngine.Debug.Log("[HTTP FAIL] ATTEMPTING RELOAD " + url + m_WWW.error);
			bool suspectCorrupt = false;
			// No error but no bundle: reload with a CRC argument of 1, and mark the load so a CRC
			// error from that reload is handled below.
			if (m_WWW.error == null)
			{
				UnityEngine.Debug.LogError("[HTTP FAIL] EMPTY BUNDLE, SUSPECT CORRUPT " + url);
				m_WWW.Dispose();
				suspectCorrupt = true;
				m_WWW = WWW.LoadFromCacheOrDownload(url, version, 1);
			}
			else 
			{
				UnityEngine.Debug.LogError("[HTTP FAIL] RETRYING ON ERROR" + url + ":" + m_WWW.error);


				if(m_WWW.error.Contains("CRC"))
				{
					// Takes the sixth space-separated word of the error, strips periods, parses it
					// as hexadecimal, and passes the result as the expected CRC on reload.
					string[] parts = m_WWW.error.Split(new []{' '});
					UInt32 crc2 = Convert.ToUInt32(parts[5].Replace(".", string.Empty), 16);
					UnityEngine.Debug.Log("NEW CRC2 IS " + crc2);
					m_WWW.Dispose();
					m_WWW = WWW.LoadFromCacheOrDownload(url, version, crc2);
				}
				else
				{
					m_WWW.Dispose();
					m_WWW = WWW.LoadFromCacheOrDownload(url, version);
				}
			}

			yield return m_WWW;

			UnityEngine.Debug.Log("[HTTP FAIL] RETRYING COMPLETED " + url);
			if(m_WWW.error != null)
			{
				// A CRC error after the suspected-corrupt reload gets one more reload in the same
				// pass, using the CRC parsed from the new message.
				if(suspectCorrupt && m_WWW.error.Contains("CRC")) 
				{
					UnityEngine.Debug.LogError("[HTTP FAIL] CRC CHECK " + url + m_WWW.error);
					string[] parts = m_WWW.error.Split(new []{' '});
					UInt32 crc = Convert.ToUInt32(parts[5].Replace(".", string.Empty), 16);

					m_WWW.Dispose();

					m_WWW = WWW.LoadFromCacheOrDownload(url, version, crc);
					yield return m_WWW;
					success = m_WWW.error == null && m_WWW.assetBundle != null;
				}
				else
				{
					UnityEngine.Debug.LogError("[HTTP FAIL] RETRY HIT ERROR " + url + m_WWW.error);
				}
			}
			else if(m_WWW.assetBundle != null)
			{
				UnityEngine.Debug.Log("[HTTP FAIL] RETRY SUCCEEDED " + m_WWW.assetBundle);
				success = true;
				break;
			}
		}

		if(success) {

			if(cached) {
				StatsManager.Instance.LogEvent("MachineLoadedFromCache", new Dictionary<string, object>() {{"machine", machineName}});
			} else {
				StatsManager.Instance.LogEvent("MachineLoadedFromNet", new Dictionary<string, object>() {{"machine", machineName}});
			}

			if(warmCache) {
				UnityEngine.Debug.Log("Request was only to warm the cache. Unloading assetBundle");
				// Unload(true) also destroys objects loaded from the bundle, leaving only the
				// cache entry.
				m_WWW.assetBundle.Unload(true);
			} else {
				//Extract the machine if we have a valid asset bundle
				AssetBundle assetBundle = m_WWW.assetBundle;
				if(machineName == string.Empty || machineName == null) {
					Machine = assetBundle.mainAsset;
				} else {
					Machine = assetBundle.LoadAsset(machineName);
				}
				Bundle = assetBundle;
				SlotLoader.LatestLoader = this;
			}

			//Then delete the WWW request
			m_WWW.Dispose();
			//Then delete the pointer.
			m_WWW = null;
			
		}
	}
	
	//Called when finished with remote asset.
	public void Cleanup()
	{
		// Unload(false) frees the bundle but keeps objects already loaded from it.
		Bundle.Unload(false);
	}
}
