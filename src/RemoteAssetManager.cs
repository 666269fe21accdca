using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// Remote asset manager.
/// </summary>
public class RemoteAssetManager {
	
	private Queue<RemoteAsset> OutgoingQueue = new Queue<RemoteAsset>();
	/// <summary>
	/// Keyed by URL, so repeated loads of one URL share the first request until it completes. A
	/// later call's version is ignored, and a different T gets null from the as cast.
	/// </summary>
	private Dictionary<string, RemoteAsset> PendingRequests = new Dictionary<string, RemoteAsset>();
	private List<RemoteAsset> InFlight = new List<RemoteAsset>();
	/// <summary>
	/// At most this many downloads run at once; the rest wait in OutgoingQueue in arrival order.
	/// </summary>
	private static int ConcurrentRequests = 10;
	
	
	/// <summary>
	/// Helper function for loading any remote asset
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="version">Version.</param>
	/// <param name="priority">Priority.</param>
	public T Load<T>(string url, int version = 0, int priority = 10) where T : RemoteAsset, new()
	{
		// We've already encountered this, don't add it to the ongoing queue.
		if(PendingRequests.ContainsKey(url))
			return PendingRequests[url] as T;
		
		T request = new T {
			Url = url,
			Version = version,
			Priority = priority
		};
		PendingRequests.Add(url, request);
		OutgoingQueue.Enqueue(request);
		UnityRunner.Instance.QueueAction(ProcessQueue);
		return request;
	}
	
	
	/// <summary>
	/// Load a remote lobby.
	/// </summary>
	/// <returns>The lobby.</returns>
	/// <param name="config">Config.</param>
	public RemoteLobby LoadLobby(LobbyConfig config)
	{
		string url = PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + Util.GetPromoPlatform() + "/Lobbies/" + config.Filename;
		int version = config.Version;
		RemoteLobby lobby = Load<RemoteLobby>(url, version, 10);
		// Config is set after Load returns, so a repeat call for the same URL overwrites it on the
		// shared request.
		lobby.Config = config;
		return lobby;
	}
	
	
	/// <summary>
	/// Load a remote machine.
	/// </summary>
	/// <returns>The machine.</returns>
	/// <param name="bundle">Bundle.</param>
	public RemoteMachine LoadMachine(BundleDescription bundle)
	{
		string url = GetBundleUrl(bundle);
		int version = bundle.Version;
		RemoteMachine machine = Load<RemoteMachine>(url, version, 10);
		machine.Bundle = bundle;
		return machine;
	}
	
	
	/// <summary>
	/// Gets the remote bundle URL.
	/// </summary>
	/// <returns>The bundle URL.</returns>
	/// <param name="bundle">Bundle.</param>
	public static string GetBundleUrl(BundleDescription bundle) {
		string platform = Util.GetPromoPlatform() + "/";
		// Both path parts end in a slash for GetURL to join.
		return bundle.GetURL(platform, PlatformConstants.GAME_VERSION + "/");
	}

	/// <summary>
	/// Processes the incoming queue.
	/// </summary>
	private void ProcessQueue() {
		// Simple limit to number of concurrent requests
		while(OutgoingQueue.Count > 0 && InFlight.Count < RemoteAssetManager.ConcurrentRequests) {
			RemoteAsset asset = OutgoingQueue.Dequeue();
			// Added before the coroutine starts so the count checked in the loop already includes
			// it.
			InFlight.Add(asset);
			UnityRunner.Instance.StartCoroutine(LoadAsset(asset));
		}
	}
	
	
	/// <summary>
	/// Loads the asset via WWW Request.
	/// </summary>
	/// <returns>The asset.</returns>
	/// <param name="request">Request.</param>
	private IEnumerator LoadAsset(RemoteAsset request) {
		request.WWW = WWW.LoadFromCacheOrDownload(request.Url, request.Version);
		yield return request.WWW;
		if(!string.IsNullOrEmpty(request.WWW.error)) {
			Debug.LogError(request.WWW.error);
		} else {
			yield return request.Process();
		}
		
		// Clean up
		InFlight.Remove(request);
		// Removed only now, so a load of this URL during the download returns this request. After
		// this, the same URL starts a new download.
		PendingRequests.Remove(request.Url);
		
		if(request.OnComplete != null) {
			request.OnComplete(request);
			// Cleared so the callback runs at most once.
			request.OnComplete = null;
		}
		// This request's slot is free, so queued requests can start.
		ProcessQueue();
	}
}
