/*
 * A count badge shown only while the count is above zero.
 */
using UnityEngine;

public class UIBadge : MonoBehaviour
{
	public tk2dTextMesh CountText;

	public void Show(int count)
	{
		CountText.text = count.ToString();
		gameObject.SetActive(count > 0);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
