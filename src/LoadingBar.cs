/*
 * Shows a value from 0 to 1 as a progress bar and a rounded percentage, so 0.456 reads "46%".
 */
using UnityEngine;

public class LoadingBar : MonoBehaviour
{
	public tk2dUIProgressBar Bar;
	public tk2dTextMesh PercentText;
	float value;

	public float Value
	{
		get { return value; }
		set
		{
			this.value = value;
			Bar.Value = value;
			PercentText.text = Mathf.RoundToInt(value * 100) + "%";
		}
	}
}
