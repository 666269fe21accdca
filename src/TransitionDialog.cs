/*
 * Transition screens that hide themselves and fire OnComplete once when their button, or any of
 * the three pick buttons, is tapped.
 */
using System;
using UnityEngine;

public class TransitionDialog : MonoBehaviour
{
	public event Action OnComplete;

	// Each showing is answered once: GameLogic subscribes again for every transition.
	protected void Complete()
	{
		Action complete = OnComplete;
		// Cleared before hiding and calling, so a second tap does not run this showing's handlers
		// again.
		OnComplete = null;
		gameObject.SetActive(false);
		if (complete != null)
			complete();
	}
}

public class TouchToBeginTransitionDialog : TransitionDialog
{
	public tk2dUIItem TouchButton;

	void Start()
	{
		TouchButton.OnClick += Complete;
	}
}

public class PickRewardTransitionDialog : TransitionDialog
{
	public tk2dUIItem PickButton1;
	public tk2dUIItem PickButton2;
	public tk2dUIItem PickButton3;

	void Start()
	{
		PickButton1.OnClick += Complete;
		PickButton2.OnClick += Complete;
		PickButton3.OnClick += Complete;
	}
}
