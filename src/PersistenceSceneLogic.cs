using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Engine;

/// <summary>
/// Loads the LobbyLoader scene as soon as this component starts.
/// </summary>
public class PersistenceSceneLogic : MonoBehaviour {

	// Use this for initialization
	void Start () {
        Application.LoadLevel("LobbyLoader");
	}
}
