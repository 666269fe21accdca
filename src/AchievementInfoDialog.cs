/*
 * Fills one text mesh with a trial's name, description and progress over goal, and hides itself
 * when its close button is clicked, wired in Start.
 */
using Engine;
using UnityEngine;

public class AchievementInfoDialog : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem CloseButton;

	public void Build(Engine.Config.Achievement achievement, User user)
	{
		Text.text = achievement.Name + "\n" + achievement.Description + "\nProgress: " + achievement.GetProgress(user).ToString("n0") + " / " + achievement.Goal.ToString("n0");
	}

	void Start()
	{
		CloseButton.OnClick += () => gameObject.SetActive(false);
	}
}
