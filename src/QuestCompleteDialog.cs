using System;

public class QuestCompleteDialog : DialogView
{
	public tk2dTextMesh Text;
	public tk2dUIItem CollectButton;

	public event Action OnClose;
	public event Action OnReward;

	public void Init(Engine.Achievement achievement)
	{
		Text.text = "Quest complete! Collect your reward.";
	}

	void Start()
	{
		CollectButton.OnClick += () =>
		{
			if (OnReward != null)
				OnReward();
			CloseThen(OnClose);
		};
	}
}
