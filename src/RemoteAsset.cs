using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// Remote asset. A generic asset encapsulating a possibley blocking request.
/// </summary>
public abstract class RemoteAsset : IDisposable {
	public string Url { get; set; }
	public int Version { get; set; }
	public int Priority { get; set; }
	public WWW WWW { get; set; }
	public Action<RemoteAsset> OnComplete { get; set; }
	/// <summary>
	/// Counts as cached only for this exact Url and Version; another version of the same Url does
	/// not count.
	/// </summary>
	public bool IsCached() { return Caching.IsVersionCached(Url,Version); }
	
	/// <summary>
	/// To be implemented by subclasses, rebuilds the asset after the WWW call.
	/// </summary>
	public abstract IEnumerator Process();
	
	/// <summary>
	/// Cleanup.
	/// </summary>
	public virtual void Dispose() {
		// WWW is assigned only when the manager starts the download, so this needs a load that has
		// already begun.
		WWW.Dispose();
	}
}

/// <summary>
/// Remote texture.
/// </summary>
public class RemoteTexture : RemoteAsset {
	public Texture2D Texture { get; set; }
	public RemoteTexture() {}
	
	/// <summary>
	/// Process the downloaded texture.
	/// </summary>
	public override IEnumerator Process() {
		Texture = WWW.texture;
		// Returning null gives the manager nothing to wait on, so the texture is ready at once.
		return null;
	}
}

/// <summary>
/// Remote lobby.
/// </summary>
public class RemoteLobby : RemoteAsset {
	public LobbyConfig Config { get; set; }
	public GameObject LobbyPrefab { get; set; }
	public RemoteLobby() {}
	
	/// <summary>
	/// Processes the downloaded lobby.
	/// </summary>
	public override IEnumerator Process() {
		// Without a Config nothing is loaded, and the bundle stays loaded.
		if(Config != null) {
			// The prefab name is the filename up to its first dot, e.g. "Beach.unity3d" gives
			// "Beach". A filename with no dot makes IndexOf return -1, and Substring throws.
			string prefabName = Config.Filename.Substring(0, Config.Filename.IndexOf("."));
			AssetBundle bundle = WWW.assetBundle;
			AssetBundleRequest bundleRequest = bundle.LoadAssetAsync(prefabName);
			yield return bundleRequest;
			LobbyPrefab = bundleRequest.asset as GameObject;
			// Unload(false) frees the bundle while LobbyPrefab stays usable.
			bundle.Unload(false);
		}
	}
	
	/// <summary>
	/// Don't leave this around.
	/// </summary>
	public override void Dispose() {
		LobbyPrefab = null;
		Config = null;
		base.Dispose();
	}
}

/// <summary>
/// Remote machine.
/// </summary>
public class RemoteMachine : RemoteAsset {
	public BundleDescription Bundle { get; set; }
	public GameObject Machine { get; set; }
	public RemoteMachine() {}
	
	/// <summary>
	/// Process the downloaded prefab.
	/// </summary>
	public override IEnumerator Process() {
		AssetBundle assetBundle = WWW.assetBundle;
		// With no Bundle.Name the bundle's main asset is used, read at once instead of
		// asynchronously.
		if(string.IsNullOrEmpty(Bundle.Name)) {
			Machine = assetBundle.mainAsset as GameObject;
		} else {
			AssetBundleRequest request = assetBundle.LoadAssetAsync(Bundle.Name);
			yield return request;
			Machine = request.asset as GameObject;
		}
	}
}

/// <summary>
/// Remote bundle config.
/// </summary>
public class RemoteBundleConfig : RemoteAsset {
	public RemoteBundleConfig() {}
	public override IEnumerator Process() {
		return null;
	}
}
