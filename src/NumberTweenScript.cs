/*
 * Setting Value writes it, credit-formatted, into the tk2dTextMesh on the same object. Tween sets
 * the start value, then has HOTween animate Value to the target after a delay and call back when
 * done.
 */
using System;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

// Counts the text mesh beside it up to a number.
public class NumberTweenScript : MonoBehaviour
{
	double value;

	public double Value
	{
		get { return value; }
		set
		{
			this.value = value;
			GetComponent<tk2dTextMesh>().text = Util.CreditFormat(value);
		}
	}

	public void Tween(double from, double to, float duration, Action onComplete, float delay)
	{
		// Set first, so the text shows the start value at once, even during the delay.
		Value = from;
		TweenParms parms = new TweenParms().Prop("Value", new PlugDouble(to)).Delay(delay);
		if (onComplete != null)
			parms.OnComplete(() => onComplete());
		HOTween.To(this, duration, parms);
	}
}
