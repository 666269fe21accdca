using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

// Plays spins on a slot machine screen.
public class SlotsStateMachine : ScreenStateMachine
{
	public const float SpinTime = 1f;
	// after a spin the button stays locked this long, so that a late tap does not start the next one
	public const float LockTime = 0.5f;
	readonly SlotMachineView view;
	bool spinning, waiting;

	public SlotsStateMachine(SlotMachineView view)
	{
		this.view = view;
	}

	public bool Autospinning { get; set; }

	public void Spin()
	{
		if (spinning)
			return;
		User user = UserManager.Instance.User;
		UILogic ui = (UILogic)Object.FindObjectOfType(typeof(UILogic));
		if (user.Credits < user.BetAmount)
		{
			if (GameStateMachine.Instance.Game != null)
				GameStateMachine.Instance.Game.Autospinning = false;
			Autospinning = false;
			ui.DisplayOutOfCreditsDialog();
			return;
		}
		view.StartCoroutine(Play(user, ui, user.BetAmount));
	}

	// a screen that is switched off ends its spin where it is
	public void Stop()
	{
		spinning = waiting = false;
	}

	// the screen's win and level-up animations (and dialogs) are over
	public void AnimationComplete()
	{
		waiting = false;
	}

	IEnumerator Play(User user, UILogic ui, double bet)
	{
		spinning = true;
		GameLogic game = GameStateMachine.Instance.Game;
		user.Credits -= bet;
		ui.UpdateCredits(user.Credits);
		ui.UpdateWin(0);
		view.RaiseClearAnimations();
		int[] stops = view.Machine.Spin();
		yield return new WaitForSeconds(SpinTime * game.SpinSpeedModifier);

		view.ShowStops(stops);
		double win = view.Machine.Evaluate(stops, bet);
		user.Credits += win;
		RecordSpin(user, ui, win);
		Level level = user.Level;
		user.Exp += bet * level.ExpSpinMultiplier;
		user.CheckLevelUp(false);
		ui.UpdateCredits(user.Credits);
		ui.UpdateWin(win);
		ui.UpdateExp(user.Exp);
		if (win > 0)
			view.ShowWin(win);
		UserManager.Instance.Save();
		if (user.Level.LevelNum > level.LevelNum)
		{
			List<Bet> oldBets = view.Machine.GetBetsForLevel(level.LevelNum);
			List<Bet> newBets = view.Machine.GetBetsForLevel(user.Level.LevelNum);
			double newBet = newBets[newBets.Count - 1].BetAmount;
			waiting = true;
			ui.ShowLevelUpDialog(user.Level, newBets.Count > oldBets.Count, newBet);
			while (waiting)
				yield return null;
		}
		spinning = false;
		game.LockSpinButton(LockTime);
		if (Autospinning)
		{
			// with a dialog open GameLogic stops the auto-spin
			game.WaitForBlockingDialog();
			if (Autospinning)
				Spin();
		}
	}

	// The spin counts toward the machine's tournament, the high-roller trials and the high-roller unlock.
	void RecordSpin(User user, UILogic ui, double win)
	{
		Tournament tournament = user.GetTournamentForMachine(view.MachineName);
		if (win > 0 && tournament != null && !tournament.Ended)
		{
			tournament.Score += win;
			tournament.HasWonOneSpin = true;
		}
		HighRollerConfig highRoller = user.LastBundleConfig.HighRollerConfigs.Find(c => c.Id == view.MachineName);
		if (highRoller != null)
		{
			user.UpdateResource(new Resource { Name = "HighRollerSpins", Count = 1 });
			user.UpdateResource(new Resource { Name = "HighRollerWins", Count = win });
		}
		foreach (HighRollerConfig config in user.LastBundleConfig.HighRollerConfigs)
		{
			if (UserManager.Instance.GetExperiment("HighRoller") > 0 && !user.Resources.ContainsKey(config.GetUnlockKey()) && user.Credits >= config.CreditAmount)
			{
				user.Resources.Add(config.GetUnlockKey(), new Resource { Name = config.GetUnlockKey(), Count = 1 });
				ui.ShowHighRollerUnlockDialog(config);
			}
		}
	}
}
