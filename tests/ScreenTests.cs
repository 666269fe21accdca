/*
 * Calls GameLogic and its UI directly in the test process through Session.RunHere, after the
 * commands that open Mayan and press PlayButton. Play runs one session and splits its output at
 * the '\f' written for each "screen" command. So screens[0] is the output before the first screen,
 * and screens[1] is the first screen. Do wraps a call so it receives the GameLogic of the freshly
 * loaded game and that object's UI. Do also stores that assembly in the static `game`, which
 * Objects, Enum and Go read, so these helpers work only inside a Do step. Types come from a new
 * load on each run, so game values are handled as dynamic and enums are parsed by name. Check
 * asserts which text parts a screen shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// The slot screens' calls, which nothing in the game makes yet: each test runs the example in a world of its own (the game
// loaded afresh, its singletons clean) and makes them between two commands.
public class ScreenTests
{
	/// <summary>
	/// Set anew by every Do step, so it refers to the current run's load.
	/// </summary>
	static Assembly game;

	// The screens after Mayan is opened; the steps as Session.RunHere takes them.
	static string[] Play(params object[] steps)
	{
		using (var s = new Session())
			return s.RunHere(null, Session.Mayan.TrimEnd('\n').Split('\n').Append("click PlayButton").Concat(steps).ToArray()).Split('\f');
	}

	static Action<Assembly> Do(Action<dynamic, dynamic> call)
	{
		return loaded =>
		{
			// Assigned first, because Objects reads it.
			game = loaded;
			// The first GameLogic found; FindObjectsOfType returns an array.
			dynamic logic = Objects("GameLogic")[0];
			call(logic, logic.UI);
		};
	}

	static dynamic Objects(string type)
	{
		return game.GetType("UnityEngine.Object").GetMethod("FindObjectsOfType").Invoke(null, new object[] { game.GetType(type) });
	}

	static dynamic Enum(string type, string value)
	{
		// Qualified, because this class's own Enum method hides System.Enum.
		return System.Enum.Parse(game.GetType(type), value);
	}

	static void Go(dynamic logic, string target, string type, string dialog = null)
	{
		// With a dialog name, its child under logic.Background and the matching component:
		// "TouchToBegin" gives TouchToBeginTransitionDialog. Without a name, no dialog is passed.
		dynamic shown = dialog == null ? null : logic.Background.transform.Find(dialog).GetComponent(game.GetType(dialog + "TransitionDialog"));
		logic.Transition(Enum("TransitionTarget", target), Enum("TransitionType", type), shown);
	}

	// each part is on the screen; one starting with '!' is not
	static void Check(string screen, params string[] parts)
	{
		foreach (string part in parts)
			Assert.Equal(part[0] != '!', screen.Contains(part.TrimStart('!')));
	}

	[Fact]
	public void TransitionsWaitForTheirDialogs()
	{
		int midway = 0, complete = 0;
		// Bonus behind a dialog, confirmed by a click; then Double, MainSlot, and FreeSpinSlot
		// behind a pick dialog, with screens in between.
		string[] screens = Play(
			Do((g, ui) =>
			{
				g.TransitionMidway += (EventHandler)((o, e) => midway++);
				g.TransitionComplete += (EventHandler)((o, e) => complete++);
				Go(g, "Bonus", "FlashWhite", "TouchToBegin");
			}),
			"wait 2", "screen", "click TransitionDialog", "wait 0.5", "screen", "wait 4",
			Do((g, ui) =>
			{
				// The Bonus screen is current only after the dialog was clicked and the wait
				// ended.
				Assert.Equal("Bonus", g.CurrentScreen.name);
				g.Bonus.PrizeText.text = "500";
				Go(g, "Double", "None");
				// Moving to Double cleared the prize text.
				Assert.Equal("", g.Bonus.PrizeText.text);
				Assert.Same(g.DoubleOrNothing, g.CurrentScreen);
				Go(g, "MainSlot", "None");
				Go(g, "FreeSpinSlot", "FadeBlack", "PickReward");
			}),
			"wait 2", "screen", "click PickButton2", "wait 4", "screen",
			Do((g, ui) =>
			{
				Assert.Same(g.FreeSpinSlot, g.LookupScreen(g.CurrentScreen.GetStateMachine()));
				// Four transitions each completed once, while midway fired for two of them.
				Assert.Equal(new[] { 2, 4 }, new[] { midway, complete });
			}));

		// While the dialog waits, the reels are still shown.
		Check(screens[1], "TransitionDialog [button]", "TouchButton", "Reel1:");
		// After the click: the bonus entrance effect, and no reels.
		Check(screens[2], "PrizeText", "<StartBonusEntrance>", "!TransitionDialog", "!TouchButton", "!Reel1:");
		Check(screens[3], "PickButton2");
		Check(screens[4], "Reel1:", "\"Playing 3 lines - Good Luck!\"", "!PickButton2");
	}

	// A second entry through the same dialog completes once; a None transition's dialog is gone once confirmed; each screen
	// is found by its own state machine.
	[Fact]
	public void SecondEntryThroughADialogTransitionsOnce()
	{
		int complete = 0;
		string[] screens = Play(
			Do((g, ui) =>
			{
				g.TransitionComplete += (EventHandler)((o, e) => complete++);
				// Bonus with no effect but the PickReward dialog, which PickButton1 confirms.
				Go(g, "Bonus", "None", "PickReward");
			}),
			"wait 1", "click PickButton1",
			Do((g, ui) =>
			{
				Go(g, "MainSlot", "None");
				// The same dialog entered a second time.
				Go(g, "Bonus", "None", "PickReward");
			}),
			"wait 1", "click PickButton1",
			Do((g, ui) =>
			{
				// Bonus, MainSlot and the second Bonus give 3: the second entry completed once.
				Assert.Equal(3, complete);
				foreach (dynamic screen in new[] { g.Bonus, g.Progressive, g.DoubleOrNothing })
					Assert.Same(screen, g.LookupScreen(screen.GetStateMachine()));
				Go(g, "MainSlot", "None");
				// FreeSpinSlot behind TouchToBegin; after the click the screen must show reels and
				// no TouchButton.
				Go(g, "FreeSpinSlot", "None", "TouchToBegin");
			}),
			"wait 1", "click TransitionDialog", "screen");

		Check(screens[1], "Reel1:", "!TouchButton");
	}

	[Theory]
	[InlineData("FreeSpinSlot", "Flip", "StartFreeSpinExit")]
	[InlineData("Bonus", "FlashWhiteFast", "StartBonusExit")]
	[InlineData("Progressive", "FadeBlack", "StartProgressiveExit")]
	public void BackToTheMainSlotTriggersTheExitEffect(string target, string type, string exit)
	{
		string[] screens = Play(
			Do((g, ui) => Go(g, target, type)),
			"wait 5",
			Do((g, ui) =>
			{
				Assert.Equal(target, g.CurrentScreen.name);
				// Only a Flip entry is required to turn drag mode on.
				Assert.True(type != "Flip" || g.CurrentScreen.DragModeEnabled);
				Go(g, "MainSlot", "None");
			}),
			"screen");

		// The return to MainSlot plays the target's exit effect.
		Check(screens[1], "<" + exit + ">", "Reel1:");
	}

	[Fact]
	public void WinsArePresented()
	{
		int hits = 0;
		string[] screens = Play(
			Do((g, ui) =>
			{
				// 5,000 + 50,000 is the 55,000 that the win display shows later.
				ui.ShowBoardWin(5000.0, 3f, false, true, false);
				ui.ShowBoardWin(50000.0, 3f, true, true, true);
				ui.ShowBoardBigWin(2f, Enum("BigWinType", "Mega"), (Action)(() => hits++));
				ui.ShowBoardText("Free Spins!", 1f);
				ui.UpdateLargeNotif("Big bet!");
				ui.SetLargeNotifLocation(120f);
				// Emits four spin doobers, checked through Emitted.
				ui.SpinExp(4);
				g.DisplayFreeSpinDialog(1234.0);
			}),
			"wait 0.6", "screen",
			Do((g, ui) =>
			{
				Assert.Equal(1, hits);
				// Not at the -150 x that the Front shift in OtherScreenCalls produces.
				Assert.NotEqual(-150f, g.MainSlot.transform.localPosition.x);
				// Music ducked to 0.25 during the wins; it is back at 1 after five more seconds.
				Assert.Equal(0.25f, g.Background.Music.volume);
				Assert.Equal(120f, ui.LargeNotifDisplay.transform.localPosition.y);
				Assert.Equal(4, ui.SpinDooberEmitter.Emitted);
				foreach (dynamic copy in Objects("NumberTweenScript"))
				{
					// Over 5,000 uses the big font and blue 1. The 5,000 win itself is not over,
					// so it keeps the normal font and blue 27/255.
					bool big = copy.Value > 5000;
					dynamic text = copy.GetComponent(game.GetType("tk2dTextMesh"));
					Assert.Same(big ? ui.BigWinFont : ui.NormalWinFont, text.font);
					Assert.Equal(big ? 1f : 27 / 255f, text.color.b);
				}
				// Clears the notification, so the next screen lacks "Big bet!".
				ui.UpdateLargeNotif(null);
			}),
			"wait 5", "screen",
			Do((g, ui) =>
			{
				Assert.Equal(1f, g.Background.Music.volume);
				ui.ShowBoardBigWin(5f, Enum("BigWinType", "Huge"), null);
				ui.CancelBigWin();
				// Cancelling hides the big win at once, with no wait.
				Assert.False(ui.BigWin.gameObject.activeSelf);
				// Ducking right before the sound is turned off, so the mute must hold through it.
				g.DuckBGAudio(2f);
			}),
			// the menu's sound off silences the music, also after the ducking
			"click MenuButton", "wait 1", "click SoundButton", "wait 3",
			Do((g, ui) => Assert.Equal(0f, g.Background.Music.volume)),
			// and a machine opened while muted starts silent
			"key Escape", "wait 5", "click PlayMayan", "wait 3",
			Do((g, ui) => Assert.Equal(0f, g.Background.Music.volume)));

		// A tweened copy still counting up at 0.6 s, showing 1,xxx to 4,xxx.
		Assert.Matches("\\(Clone\\): \"[1-4],", screens[1]);
		Check(screens[1], "\"Free Spins!\"", "\"MEGA WIN!\"", "\"Big bet!\"", "\"You won 1,234 credits!\"");
		// Five seconds later every win effect and text is gone.
		Check(screens[2], "WinDisplay: \"55,000\"", "!Clone", "!Title", "!Big bet!", "!SummaryText");
	}

	[Fact]
	public void FreeSpinCountAndMachineLevels()
	{
		string[] screens = Play(
			Do((g, ui) => ui.ShowFreeSpinCount(7)),
			"screen",
			Do((g, ui) =>
			{
				ui.HideFreeSpinCount();
				ui.EnableMachineLevelUI(3);
				// Experience values whose texts, "Level 2" and "Level 3", the second screen
				// checks.
				ui.UpdateExp(600.0);
				ui.UpdateMachineExp(1500.0);
				ui.ShowMachineLevelUpDialog("Mayan", 3, 1000.0, 500.0);
			}),
			"wait 2", "screen", "click OkButton",
			Do((g, ui) => ui.ShowLevelUpSpinDialog(5, 2)),
			"wait 1", "screen",
			// the UI's spin button has the same name
			Do((g, ui) => Objects("LevelUpSpinDialog")[0].SpinButton.Click()),
			"wait 5", "screen");

		Check(screens[1], "<ui_button_no_chrome_yellow>", "FreeSpinButtonText: \"7\"");
		Check(screens[2], "<ui_button_no_chrome_green>", "<ui_highroller_reel_bg>", "\"Level 2\"", "\"Rarity 3\"", "\"Level 3\"",
			"<Mayan>", "MachineLevelText: \"3\"", "\"1,000\"", "DailyBonusText: \"500\"", "!FreeSpinButtonText", "!Level 1");
		// The spin dialog shows level 5 and 2 spins, without the machine's image.
		Check(screens[3], "LevelText: \"5\"", "SpinText: \"2\"", "!MachineImage");
		Check(screens[4], "PlayMayan [button]");
	}

	// The rating prompt closed with no other dialog open ends the dialog block.
	[Fact]
	public void RatingPromptClosedAloneEndsTheDialogBlock()
	{
		int ended = 0;
		Play(Do((g, ui) =>
			{
				ui.OnDialogBlockComplete += (Action)(() => ended++);
				// 25 credits is enough to start the rating prompt.
				Assert.True(g.TryRateAppFlow(25.0));
			}),
			"wait 1", "click LaterButton");

		// Exactly one end when LaterButton closes it.
		Assert.Equal(1, ended);
	}

	[Fact]
	public void OtherScreenCalls()
	{
		int doubles = 0;
		dynamic users = null;
		string[] screens = Play(
			Do((g, ui) =>
			{
				// UserManager of this load, kept for the later steps.
				users = game.GetType("UserManager").GetProperty("Instance").GetValue(null);
				g.ShowAllPaylines();
				g.ShiftSlotMachine("Center", false);
				// The Center shift leaves FreeSpinSlot at x 0.
				Assert.Equal(0f, g.FreeSpinSlot.transform.localPosition.x);
				g.ShiftSlotMachine("Front");
				g.TriggerEffect(Enum("TriggerPoint", "StartProgressiveEntrance"));
				// The spin button is locked for 5 s, so the next click spends nothing and the
				// first screen still reads 25,000.
				g.LockSpinButton(5f);
				g.LoadingBetReminder();
				// No reminder at the starting bet.
				Assert.False(ui.BetReminderDialog.activeSelf);
				g.ToggleDoubleOrNothing(true);
				g.OnDoubleOrNothing += (Action)(() => doubles++);
				g.ToggleWatchToEarn(true);
				ui.ShowModalBG();
				Assert.True(g.TryRateAppFlow(25.0));
			}),
			"click SpinButton", "click DoubleOrNothingButton", "wait 1", "screen",
			Do((g, ui) =>
			{
				Assert.Equal(1, doubles);
				// The Front shift put MainSlot at x -150.
				Assert.Equal(-150f, g.MainSlot.transform.localPosition.x);
				ui.HideModalBG();
				ui.Modal = Enum("ModalMode", "Machine");
				// The Machine modal places its background at z 998.077; Blocked hides it.
				Assert.Equal(998.077f, ui.ModalBG.transform.localPosition.z);
				ui.Modal = Enum("ModalMode", "Blocked");
				Assert.False(ui.ModalBG.activeSelf);
				users.SetExperimentOverride("DON", 4);
				// With the DON override at 4, the second screen shows no DoubleOrNothingButton.
				g.ToggleDoubleOrNothing(true);
				g.ShowWatchToEarnDialog();
			}),
			"click RateButton", "click BetSubtractButton", "wait 5",
			Do((g, ui) =>
			{
				// Credits after the rating click and the wait; BetSubtract has lowered the bet.
				Assert.Equal(27500.0, users.User.Credits);
				g.LoadingBetReminder();
				// The lowered bet now brings the reminder up.
				Assert.True(ui.BetReminderDialog.activeSelf);
			}),
			"click SpinButton", "screen",
			Do((g, ui) => Assert.Equal(27400.0, users.User.Credits)));

		Check(screens[1], "\"3 lines\"", "<StartProgressiveEntrance>", "DoubleOrNothingButton", "ModalPrefab", "Enjoying the game?", "\"25,000\"", "!WatchToEarnButton");
		Check(screens[2], "No video is available", "!DoubleOrNothingButton", "!ModalPrefab", "!Enjoying the game?");
	}
}
