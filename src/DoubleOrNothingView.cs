using UnityEngine;

// Screen where the player may double the last win or lose it.
public class DoubleOrNothingView : ScreenBehavior
{
	public tk2dTextMesh ResultText;

	public void Reset()
	{
		ResultText.text = string.Empty;
	}
}
