using System;
using Engine;
using UnityEngine;

public class AchievementDialog : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem LobbyButton;
	public tk2dUIItem RulesButton;
	public tk2dUIItem PlayButton;
	public tk2dUIItem InfoButton;
	public tk2dUIItem LockedButton;
	public GameObject LockedDialog;
	public tk2dTextMesh LockedText;

	public event Action<Engine.Config.Achievement> OnInfoClick;
	public event Action OnLockedClick;

	public void Build(User user, GameConfig config)
	{
		Text.text = "Trials\n" + QuestDialog.Describe(user);
		HideLockedDialog();
	}

	public void ShowLockedDialog(string text)
	{
		LockedText.text = text;
		LockedDialog.SetActive(true);
	}

	public void HideLockedDialog()
	{
		LockedDialog.SetActive(false);
	}

	void Start()
	{
		// the config holds no achievement definitions, so the info is about the trials in general
		InfoButton.OnClick += () =>
		{
			if (OnInfoClick != null)
				OnInfoClick(null);
		};
		LockedButton.OnClick += () =>
		{
			if (OnLockedClick != null)
				OnLockedClick();
		};
	}
}
