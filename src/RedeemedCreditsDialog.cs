/*
 * Shows how many free credits were earned; OK closes the dialog and then raises OnClose.
 */
using System;

public class RedeemedCreditsDialog : DialogView
{
	public tk2dTextMesh Text;
	public tk2dUIItem OKButton;

	public event Action OnClose;

	public void Init(float credits)
	{
		Text.text = "You earned " + Util.CreditFormat(credits) + " free credits!";
	}

	void Start()
	{
		OKButton.OnClick += () => CloseThen(OnClose);
	}
}
