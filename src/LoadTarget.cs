using UnityEngine;

// Carries the lobby's machine choice into the Slot scene.
public class LoadTarget : MonoBehaviour
{
	public string MachineName;
	public string LoadType;
	public bool IsHighRoller;
	public int Rarity;

	void Awake()
	{
		// only a root object survives a level load
		transform.parent = null;
		DontDestroyOnLoad(gameObject);
	}
}
