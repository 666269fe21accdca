/*
 * Sets a text at a local position, tweens it 60 units up over 1.5 seconds with HOTween, then
 * destroys its game object.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;

public class FlyupText : MonoBehaviour
{
	public tk2dTextMesh Text;

	public void Fire(string text, Vector3 position)
	{
		Text.text = text;
		transform.localPosition = position;
		StartCoroutine(Fly(position + new Vector3(0, 60, 0)));
	}

	IEnumerator Fly(Vector3 target)
	{
		yield return HOTween.To(transform, 1.5f, new TweenParms().Prop("localPosition", target)).WaitForCompletion();
		Destroy(gameObject);
	}
}
