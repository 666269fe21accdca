/*
 * Holds a text mesh and a clipped sprite as public fields for other scripts to reach.
 */
using UnityEngine;

public class LoadingPanelEntry : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dClippedSprite Sprite;
}
