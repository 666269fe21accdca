using UnityEngine;

// Bonus screen where the player picks a hidden prize.
public class PickRandomBonusView : ScreenBehavior
{
	public tk2dTextMesh PrizeText;

	public void Reset()
	{
		PrizeText.text = string.Empty;
	}
}
