/// <summary>
/// Names the five screens a transition can lead to.
/// </summary>
public enum TransitionTarget
{
	MainSlot,
	FreeSpinSlot,
	Bonus,
	Progressive,
	Double
}

public enum TransitionType
{
	Flip,
	FlashWhite,
	FlashWhiteFast,
	FadeBlack,
	// switches at once
	None
}
