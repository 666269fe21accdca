/*
 * A notice whose OK button simply hides it.
 */
using UnityEngine;

public class UserModNotif : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem OKButton;

	void Start()
	{
		OKButton.OnClick += () => gameObject.SetActive(false);
	}
}
