using UnityEngine;

// A lobby card that can show the download of its remote machine.
public class DownloadableLobbyCard : MonoBehaviour
{
	public tk2dUIProgressBar DownloadBar;
	AssetBundleLoader loader;

	public bool IsRemoteDownloading()
	{
		return loader != null;
	}

	public void ShowDownloadProgress(AssetBundleLoader loader)
	{
		this.loader = loader;
		DownloadBar.Value = 0;
		DownloadBar.gameObject.SetActive(true);
	}

	public void EndDownloadProgress()
	{
		loader = null;
		DownloadBar.gameObject.SetActive(false);
	}

	void Update()
	{
		if (loader != null && loader.m_WWW != null)
			DownloadBar.Value = loader.m_WWW.progress;
	}
}
