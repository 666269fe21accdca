using Holoville.HOTween;
using UnityEngine;

// One screen of a machine (main slot, free spins, bonus, double or nothing).
public class ScreenBehavior : MonoBehaviour
{
	protected ScreenStateMachine StateMachine = new ScreenStateMachine();

	// the message GameLogic sends the background when the screen shows
	public string ScreenType
	{
		get { return GetType().Name; }
	}

	public ScreenStateMachine GetStateMachine()
	{
		return StateMachine;
	}

	public void Shake()
	{
		Sequence shake = new Sequence();
		shake.Append(HOTween.To(transform, 0.05f, new TweenParms().Prop("localPosition", new Vector3(10, 0, 0), true)));
		shake.Append(HOTween.To(transform, 0.1f, new TweenParms().Prop("localPosition", new Vector3(-20, 0, 0), true)));
		shake.Append(HOTween.To(transform, 0.05f, new TweenParms().Prop("localPosition", new Vector3(10, 0, 0), true)));
		shake.Play();
	}
}
