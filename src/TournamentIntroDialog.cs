/*
 * Intro dialog whose OK button closes it and then runs the action last given to Init, read at the
 * moment of the click.
 */
using System;

public class TournamentIntroDialog : DialogView
{
	public tk2dTextMesh Text;
	public tk2dUIItem OKButton;

	private Action onClose;

	public void Init(Action onClose)
	{
		this.onClose = onClose;
		Text.text = "Tournaments are here! Win big on a machine to climb its leaderboard and earn rewards.";
	}

	void Start()
	{
		OKButton.OnClick += () => CloseThen(onClose);
	}
}
