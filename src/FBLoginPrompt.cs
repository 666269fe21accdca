using System;
using UnityEngine;

public class FBLoginPrompt : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem LoginButton;
	public tk2dUIItem CloseButton;

	public event Action OnLoginFacebook;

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
		Action login = OnLoginFacebook;
		Hide();
		if (login != null)
			login();
	}

	// Each Show is answered once: the lobby subscribes again before every Show.
	private void Hide()
	{
		OnLoginFacebook = null;
		gameObject.SetActive(false);
	}
}
