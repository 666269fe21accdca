/*
 * Shows a finished quest's reward. On Collect, it adds the quest's credits and exp to the user,
 * saves, raises OnReward, then closes and raises OnClose. Init must come first, because the
 * collect handler reads the quest it stores.
 */
using System;
using Engine;

public class QuestCompleteDialog : DialogView
{
	public tk2dTextMesh Text;
	public tk2dUIItem CollectButton;

	public event Action OnClose;
	public event Action OnReward;

	private Achievement quest;

	public void Init(Achievement achievement)
	{
		quest = achievement;
		Text.text = "Quest complete: " + quest.Name.Replace('_', ' ') + "!\nReward: " + Util.CreditFormat(quest.Credits) + " credits, " + quest.Exp + " exp";
	}

	void Start()
	{
		CollectButton.OnClick += () =>
		{
			User user = UserManager.Instance.User;
			user.Credits += quest.Credits;
			user.Exp += quest.Exp;
			UserManager.Instance.Save(true);
			if (OnReward != null)
				OnReward();
			CloseThen(OnClose);
		};
	}
}
