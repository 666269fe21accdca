/*
 * Finds the user's current lobby config and stores its background in LobbyLogic.LobbyBG before
 * Lobby1 loads. A remote background is downloaded through LobbyLoader, and a local one is loaded
 * from Resources.
 */
using System.Collections;
using Engine;
using UnityEngine;

// The LobbyLoader scene's script: loads the current lobby's background, then the lobby.
public class LobbyLoaderLogic : MonoBehaviour
{
	IEnumerator Start()
	{
		LobbyConfig config = UserManager.Instance.User.LastBundleConfig.GetLobbyConfig(UserManager.Instance.User.CurrentLobby);
		// Cleared first, so a missing config leaves no background behind from an earlier lobby.
		LobbyLogic.LobbyBG = null;
		if (config != null && config.IsRemote)
		{
			LobbyLoader loader = new LobbyLoader(config);
			yield return StartCoroutine(loader.Load());
			LobbyLogic.LobbyBG = loader.LobbyBG;
		}
		else if (config != null)
		{
			string path = config.Filename;
			// The eight-character ".unity3d" suffix is cut, so "bg/Lobby.unity3d" is loaded as
			// "bg/Lobby".
			if (path.EndsWith(".unity3d"))
				path = path.Substring(0, path.Length - 8);
			LobbyLogic.LobbyBG = Resources.Load(path) as GameObject;
		}
		Application.LoadLevel("Lobby1");
	}
}
