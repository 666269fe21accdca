/*
 * Shows a banner titled after the win type, so Mega gives "MEGA WIN!", and runs a timed sequence.
 * The music event fires at once, then the shake event and the hit action half a second later, and
 * the banner hides after time more seconds. A new FireBigWin or CancelBigWin stops any sequence in
 * progress.
 */
using System;
using System.Collections;
using UnityEngine;

public enum BigWinType
{
	Big,
	Huge,
	Mega
}

public class BigWin : MonoBehaviour
{
	public tk2dTextMesh Title;

	public event Action OnShakeScreen;
	public event Action<float> OnMusicPlayed;

	public void FireBigWin(float time, BigWinType type, Action actionOnHit)
	{
		StopAllCoroutines();
		Title.text = type.ToString().ToUpper() + " WIN!";
		gameObject.SetActive(true);
		StartCoroutine(Play(time, actionOnHit));
	}

	IEnumerator Play(float time, Action actionOnHit)
	{
		if (OnMusicPlayed != null)
			OnMusicPlayed(time);
		yield return new WaitForSeconds(0.5f);
		if (OnShakeScreen != null)
			OnShakeScreen();
		if (actionOnHit != null)
			actionOnHit();
		yield return new WaitForSeconds(time);
		gameObject.SetActive(false);
	}

	public void CancelBigWin()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
	}
}
