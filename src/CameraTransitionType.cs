/*
 * Holds the name of a camera transition, such as "FlyUp".
 */
using UnityEngine;

public class CameraTransitionType : MonoBehaviour
{
	public string TransitionType;
}
