/*
 * Drives the game end to end by feeding Session scripts of clicks, presses, waits and screen
 * dumps, then reads the shown values from the dumps and the saved fields from User.json. The later
 * tests skip the script and call the engine directly, through GameLogic.AdjustBet, a machine's
 * Evaluate, User.CheckLevelUp, the level-up dialogs and a HOTween double tween. Those direct tests
 * first load GameConfig.Instance with Session.GameConfig(). The User they need is set on
 * UserManager.Instance, so this state is shared between tests. The "Unity world" collection keeps
 * xUnit from running these tests in parallel with each other.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;
using Xunit;

[Collection("Unity world")]
public class SpinTests
{
	// A server with only Config.txt fails the remote downloads: two network dialogs to close in the lobby.
	const string OwnServer = "wait 10\nclick OKButton\nclick OKButton\nclick PlayMayan\nwait 3\n";

	// The shown values of that name, screen after screen.
	static string[] Shown(string output, string name)
	{
		// Keeps each trimmed screen line that starts with the name plus ':' or ' <' and drops the
		// name and that one character, so "BetDisplay: \"500\"" yields "\"500\"" and
		// "SpinButtonArt <ui_button_no_chrome_blue>" yields "<ui_button_no_chrome_blue>". The
		// result has one entry per dumped line that matches, in order.
		return Session.Screen(output).Select(l => l.Trim()).Where(l => l.StartsWith(name + ":") || l.StartsWith(name + " <"))
			.Select(l => l.Substring(name.Length + 1).Trim()).ToArray();
	}

	// A saved player who has seen the Mayan help, with these fields.
	static void Player(Session s, string fields)
	{
		// The fields are spliced in as raw JSON members after ViewedHelp, so they must be
		// comma-separated "key":value pairs with no leading comma.
		s.Write("User.json", "{\"UserID\":\"u\",\"ViewedHelp\":[\"Mayan\"]," + fields + "}");
	}

	static double Saved(Session s, string field)
	{
		// JsonElement.GetDouble throws if the field is missing or is not a number.
		return s.User().GetProperty(field).GetDouble();
	}

	// Level 2 bets: 100, 200 and 500, which the machine starts with.
	[Fact]
	public void BetStepsWithinTheLevelsBetsAndShowsTheReminder()
	{
		using (var s = new Session())
		{
			Player(s, "\"Credits\":25000,\"Exp\":500");

			string output = s.Run(Session.Mayan + "click BetAddButton\nscreen\nclick BetSubtractButton\nclick BetSubtractButton\nclick BetSubtractButton\nscreen\nclick BetAddButton\nwait 3\nscreen\n");

			// Starting at 500, the first add stays at 500 because it is the top bet. Three
			// subtracts go 200, 100, then stay at 100. The last add gives 200.
			Assert.Equal(new[] { "\"500\"", "\"100\"", "\"200\"" }, Shown(output, "BetDisplay"));
			Assert.Equal(new[] { "\"15\"", "\"3\"" }, Shown(output, "BetReminderAmount"));
			Assert.Equal(200, Saved(s, "BetAmount"));
		}
	}

	// Seed 6: Sun on the top line and Jade on the bottom one, (20 + 35) × 200 / 3 lines.
	[Fact]
	public void SpinTakesTheBetPaysTheLinesAndRollsTheCreditsUp()
	{
		using (var s = new Session { Seed = "6" })
		{
			// The first screen shows 25,000 − 200. The next screen falls mid roll-up. The last
			// comes after the roll ends at 24,800 + 3,666.67.
			string output = s.Run(Session.Mayan + "click PlayButton\nclick SpinButton\nclick SpinButton\nscreen\nwait 1\nclick SpinButton\nscreen\nwait 11\nscreen\n");

			string[] credits = Shown(output, "CreditDisplay");
			Assert.Equal("\"24,800\"", credits[0]);
			Assert.DoesNotContain(credits[1], new[] { credits[0], credits[2] });
			Assert.Equal("\"28,467\"", credits[2]);
			// Skip(1) drops the reels from the screen taken before the spin lands.
			Assert.Equal(new[] { "\"Sun / Exp / Jade\"", "\"Sun / Exp / Jade\"" }, Shown(output, "Reel1").Skip(1));
			Assert.Equal("\"3,667\"", Shown(output, "WinDisplay")[1]);
			// The win of 11,000 / 3 is shown rounded to 3,667 but saved unrounded as 28,466.67, so
			// the check allows two decimals.
			Assert.Equal(28466.67, Saved(s, "Credits"), 2);
			Assert.Equal(200, Saved(s, "Exp"));
		}
	}

	// Five seconds of auto-spin at bet 100 and 125 exp a spin (level 8).
	[Theory]
	[InlineData(0, 5)]
	[InlineData(1, 14)]
	public void HoldingSpinAutoSpinsUntilAClick(int quick, int spins)
	{
		using (var s = new Session { Seed = "3" })
		{
			// The served QuickAutospin value is what changes the number of spins in the same five
			// seconds: 5 spins at 0, 14 at 1.
			s.ServeConfig("{\"FileVersion\":3,\"Experiments\":[{\"Name\":\"QuickAutospin\",\"Type\":\"Int\",\"Value\":" + quick + "}]}");
			Player(s, "\"Credits\":3000,\"Exp\":17000,\"QuickAutoSpin\":true");

			string output = s.Run(OwnServer + "press SpinButton\nwait 2\nscreen\nwait 3\nclick SpinButton\nwait 2\nscreen\n");

			// The first screen is taken while the button is held and auto-spinning, with blue art.
			// The second comes after the click that stops it, with green art.
			Assert.Equal(new[] { "<ui_button_no_chrome_blue>", "<ui_button_no_chrome_green>" }, Shown(output, "SpinButtonArt"));
			Assert.Equal(17000 + spins * 125, Saved(s, "Exp"));
		}
	}

	// Exp 1400 + bet 500 reaches level 3 (1500), which unlocks ChineseGarden.
	[Fact]
	public void LevelUpDialogHoldsTheAutoSpinUntilOK()
	{
		using (var s = new Session())
		{
			s.ServeConfig("{\"FileVersion\":3,\"Experiments\":[]}");
			Player(s, "\"Credits\":25000,\"Exp\":1400");

			// 1,400 + 500 passes the 1,500 needed for level 3. The saved Exp shows three spins of
			// 500 in all.
			string output = s.Run(OwnServer + "press SpinButton\nwait 4\nscreen\nclick OKButton\nwait 2.5\n");

			Assert.Contains("\"You have unlocked\\na new slot machine!\"", Shown(output, "RewardText"));
			Assert.Contains("GotoMachineButton [button]", Session.Screen(output).Select(l => l.Trim()));
			Assert.Contains("log: [Ads] after_level_up: no ad ready", output);
			Assert.Equal(1400 + 3 * 500, Saved(s, "Exp"));
		}
	}

	// Seed 1 loses the spin.
	[Fact]
	public void NewMachineLevelUpGoesToTheMachine()
	{
		using (var s = new Session { Seed = "1" })
		{
			Player(s, "\"Credits\":25000,\"Exp\":1400");

			string output = s.Run(Session.Mayan + "click SpinButton\nwait 3\nscreen\nclick GotoMachineButton\nwait 5\nclick PlayButton\nscreen\n");

			Assert.Equal(new[] { "\"New machine unlocked!\"" }, Shown(output, "RewardTextMiddle"));
			Assert.Equal(new[] { "\"Fan / Exp / Lotus\"" }, Shown(output, "Reel4"));
			// The lost spin costs 500 and the level-up grants 1,500 credits.
			Assert.Equal(25000 - 500 + 1500, Saved(s, "Credits"));
		}
	}

	// Seed 1 loses two spins of 100.
	[Fact]
	public void OutOfCreditsStopsTheAutoSpinAndOffersCredits()
	{
		using (var s = new Session { Seed = "1" })
		{
			Player(s, "\"Credits\":250");

			string output = s.Run(Session.Mayan + "press SpinButton\nwait 12\nscreen\nclick BuyButton\nwait 1\nscreen\n");

			Assert.Equal(new[] { "\"You're out of credits! Get more to keep spinning.\"", "\"Get more credits!\"" }, Shown(output, "Text"));
			Assert.Equal("<ui_button_no_chrome_green>", Shown(output, "SpinButtonArt")[0]);
			// Two lost spins of 100 leave 50, too few for a third, so the out-of-credits offer
			// appears.
			Assert.Equal(50, Saved(s, "Credits"));
		}
	}

	[Fact]
	public void SecondMachineAfterTheLobbyPlaysAndPauseEndsTheSession()
	{
		using (var s = new Session { Seed = "6" })
		{
			string output = s.Run(Session.Mayan + "click PlayButton\nclick SpinButton\nwait 1\nkey Escape\nwait 5\nclick PlayMayan\nwait 3\nclick SpinButton\nwait 2\npause\nresume\nscreen\n");

			Assert.DoesNotContain("error:", output);
			// 25,000 − 2 × 200 + 3,666.67 = 28,266.67, shown as 28,267.
			Assert.Equal(new[] { "\"28,267\"" }, Shown(output, "CreditDisplay"));
			Assert.Equal(400, Saved(s, "Exp"));
			// Pausing logs SessionEnd, and resuming logs the next SessionStart right after it.
			Assert.Matches("SessionEnd .*\nlog: \\[Stats\\] SessionStart", output);
		}
	}

	// Credit counts roll in double precision: at tens of millions each credit of the way shows.
	[Fact]
	public void CreditRollUpKeepsLargeCountsExact()
	{
		NumberTweenScript credits = new GameObject("Credits").AddComponent<tk2dTextMesh>().gameObject.AddComponent<NumberTweenScript>();
		credits.Value = 50000001;

		// A linear 1-second tween from 50,000,001 to 50,000,011 is half done after 0.5 s, at
		// 50,000,006. Precision 0 compares the doubles rounded to whole numbers.
		HOTween.To(credits, 1f, new TweenParms().Prop("Value", new PlugDouble(50000011, EaseType.Linear)));
		Host.Run(0.5f);

		Assert.Equal(50000006, credits.Value, 0);
	}

	// Mayan's bets: 100 and 200 from level 1, 500 from level 2.
	[Theory]
	[InlineData(2, 500, 1, 0, 500)]
	[InlineData(2, 100, -1, 0, 100)]
	[InlineData(1, 50, 0, 1, 100)]
	[InlineData(1, 50, 0, 0, 200)]
	[InlineData(2, 50, 0, 0, 100)]
	public void AdjustBetStopsAtTheEndsAndDefaultsByPlayer(int level, double current, int direction, int defaultMinBet, double bet)
	{
		Session.GameConfig();
		// E3 is the experiment that, with the level, picks the default bet. A current value of 50
		// is not one of the bets, so direction 0 falls back to it: 100 or 200 at level 1 depending
		// on E3, and 100 at level 2.
		GameConfig.Instance.SetExperimentValues(new Dictionary<string, int> { { "E3", defaultMinBet } });
		UserManager.Instance.User = new User { Level = GameConfig.Instance.Levels[level - 1] };
		GameLogic game = new GameObject("Game").AddComponent<GameLogic>();
		SlotMachineView slot = new GameObject("Slot").AddComponent<SlotMachineView>();
		slot.MachineName = "Mayan";
		// AdjustBet finds the machine's bets through the slot view in Screens, named Mayan.
		game.Screens = new ScreenBehavior[] { slot };

		Assert.Equal(bet, game.AdjustBet(direction, current));
	}

	// Mayan at bet 300: 3 lines, each pays amount × 300 / 3 for three of a kind from the left. Stops 4, 6, 5: Sun on the
	// top line and Jade on the bottom one pay, the middle line does not.
	[Fact]
	public void PaylinesPayTheirRunOfSymbols()
	{
		Session.GameConfig();

		// 300 / 3 lines = 100 per unit of payout, so Sun's 20 and Jade's 35 give 5,500.
		Assert.Equal((20 + 35) * 100, GameConfig.Instance.GetMachine("Mayan").Evaluate(new[] { 4, 6, 5 }, 300), 6);
	}

	[Fact]
	public void ExpCrossingTwoLevelsGrantsBoth()
	{
		Session.GameConfig();
		// 1,600 Exp from level 1 passes both the level 2 and level 3 thresholds, so a single check
		// grants both levels' rewards.
		var user = new User { Level = GameConfig.Instance.Levels[0], Exp = 1600, Resources = new Dictionary<string, Resource>() };

		user.CheckLevelUp(false);

		Assert.Equal(3, user.Level.LevelNum);
		Assert.Equal(1000 + 1500, user.Credits);
		Assert.Equal(5, user.GetResource("VIPPoints").Count);
	}

	// Level 3 unlocks ChineseGarden; no machine comes at level 4.
	[Theory]
	[InlineData("Bet", 2, false, "coins_large", "Icon-Credits")]
	[InlineData("NewMachine", 4, true, "coins_large", "Icon-Credits")]
	[InlineData("NewMachine", 3, true, "levelup_imageNewmachine", "Icon-New-Machine")]
	public void LevelUpRewardFallsBackToCredits(string type, int number, bool hasNewBet, string image, string imageV2)
	{
		Session.GameConfig();
		// The dialogs read bundle data from the user's LastBundleConfig, parsed here from the
		// app's Bundles.bytes.
		UserManager.Instance.User = new User { LastBundleConfig = new BundleConfig(new MemoryStream(Encoding.UTF8.GetBytes(Session.AppFile("Bundles.bytes")))) };
		Level level = new Level { LevelNum = number, DialogType = type, CreditGrant = 1000 };
		LevelUpDialog dialog = Host.Create<LevelUpDialog>("LevelUpDialog");
		LevelUpV2Dialog dialogV2 = Host.Create<LevelUpV2Dialog>("LevelUpV2Dialog");

		dialog.Init(level, hasNewBet);
		// Both dialogs get the same level. A Bet dialog, or a NewMachine one at level 4 where no
		// machine unlocks, falls back to the credits images.
		dialogV2.Init(level, hasNewBet, 500);

		Assert.Equal(image, dialog.RewardImage.SpriteName);
		Assert.Equal(imageV2, dialogV2.RewardImage.SpriteName);
	}
}
