/*
 * Lists every quest from GameConfig with the user's progress, which is read from a resource named
 * "Quest_" plus the quest name. OpenInit refreshes the text and scales the dialog up from zero
 * over 0.3 seconds.
 */
using System;
using System.Text;
using Engine;
using Holoville.HOTween;
using UnityEngine;

public class QuestDialog : DialogView
{
	public tk2dTextMesh Text;
	public tk2dUIItem CloseButton;

	public event Action OnClose;

	public void Refresh()
	{
		Text.text = Describe(UserManager.Instance.User);
	}

	public void OpenInit()
	{
		Refresh();
		transform.localScale = Vector3.zero;
		HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)));
	}

	void Start()
	{
		CloseButton.OnClick += () => CloseThen(OnClose);
	}

	// Each quest of the game data with the user's progress toward its goal.
	public static string Describe(User user)
	{
		StringBuilder text = new StringBuilder();
		foreach (Achievement quest in GameConfig.Instance.Quests)
			text.AppendLine(quest.Name.Replace('_', ' ') + ": " + user.GetResource("Quest_" + quest.Name).Count + "/" + quest.Goal);
		// An empty quest list leaves the builder empty, which selects the fallback message;
		// TrimEnd drops the last line break.
		return text.Length > 0 ? text.ToString().TrimEnd() : "No quests in progress. Play to start new ones!";
	}
}
