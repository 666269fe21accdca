using Engine;
using UnityEngine;

public class AchievementInfoDialog : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem CloseButton;

	public void Build(Engine.Config.Achievement achievement, User user)
	{
		Text.text = "Complete trials to earn rewards. Your progress:\n" + QuestDialog.Describe(user);
	}

	void Start()
	{
		CloseButton.OnClick += () => gameObject.SetActive(false);
	}
}
