/*
 * A dialog with a text, an OK button, and an optional header, second button and X button, all set
 * up by Init. Init can also play the LevelUp clip from Resources through SlotsAudioManager.
 */
using System;
using UnityEngine;

public class GenericTextDialog : DialogView
{
	public GameObject Header;
	public tk2dTextMesh Text;
	public tk2dUIItem OKButton;
	public tk2dUIItem SecondButton;
	public tk2dUIItem XButton;

	private Action action;
	private Action action2;

	public void Init(string text, Action actionCallback, Action action2Callback, bool showHeader, bool playSound, bool showXButton)
	{
		Text.text = text;
		action = actionCallback;
		action2 = action2Callback;
		Header.SetActive(showHeader);
		// The second button shows only when a second callback is given; the X button closes
		// without calling either callback.
		SecondButton.gameObject.SetActive(action2Callback != null);
		XButton.gameObject.SetActive(showXButton);
		if (playSound)
			SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);
	}

	void Start()
	{
		OKButton.OnClick += () => CloseThen(action);
		SecondButton.OnClick += () => CloseThen(action2);
		XButton.OnClick += Close;
	}
}
