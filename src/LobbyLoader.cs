using System.Collections;
using Engine;
using UnityEngine;

// Loads a remote lobby background through the AssetBundleManager's RemoteAssetManager.
public class LobbyLoader
{
	readonly RemoteLobby lobby;

	public WWW Request { get { return lobby.WWW; } }
	public GameObject LobbyBG { get { return lobby.LobbyPrefab; } }

	// The download is queued here and starts on the next frame.
	public LobbyLoader(LobbyConfig config)
	{
		lobby = AssetBundleManager.Instance.RemoteAssets.LoadLobby(config);
	}

	public string GetAssetUrl()
	{
		return lobby.Url;
	}

	public bool IsCached()
	{
		return lobby.IsCached();
	}

	public IEnumerator Load()
	{
		bool done = false;
		lobby.OnComplete = delegate { done = true; };
		while (!done)
			yield return null;
	}
}
