using System;
using UnityEngine;

public class FBLoginPrompt : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem LoginButton;
	public tk2dUIItem CloseButton;

	Action onLoginFacebook;

	// Each Show is answered once: the lobby subscribes again before every Show, and only that handler is kept.
	public event Action OnLoginFacebook { add { onLoginFacebook = value; } remove { onLoginFacebook = null; } }

	public void Show()
	{
		Text.text = "Connect with Facebook to save your progress and send gifts to friends!";
		gameObject.SetActive(true);
	}

	void Start()
	{
		LoginButton.OnClick += Login;
		CloseButton.OnClick += Hide;
	}

	private void Login()
	{
		Action login = onLoginFacebook;
		Hide();
		if (login != null)
			login();
	}

	private void Hide()
	{
		onLoginFacebook = null;
		gameObject.SetActive(false);
	}
}
