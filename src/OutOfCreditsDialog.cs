/*
 * Tells the player they are out of credits. Buy closes the dialog and then raises OnBuy, while
 * Close just closes it.
 */
using System;

public class OutOfCreditsDialog : DialogView
{
	public tk2dTextMesh Text;
	public tk2dUIItem BuyButton;
	public tk2dUIItem CloseButton;

	public event Action OnBuy;

	void Start()
	{
		Text.text = "You're out of credits! Get more to keep spinning.";
		BuyButton.OnClick += () => CloseThen(OnBuy);
		CloseButton.OnClick += Close;
	}
}
