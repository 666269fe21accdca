using UnityEngine;

// A level on the lobby map without a machine card.
public class MapDot : MonoBehaviour
{
	public tk2dTextMesh LevelText;
	public int Level;

	void Start()
	{
		LevelText.text = Level.ToString();
	}
}
