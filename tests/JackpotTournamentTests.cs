using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Engine;
using Xunit;

[Collection("Unity world")]
public class JackpotTournamentTests
{
	/// <summary>
	/// A score of 3,000 among rivals at 5,000, 4,000 and 2,000 places 3rd; the end time is long
	/// past.
	/// </summary>
	const string EndedTournament = "\"TournamentCollection\":{\"Tournaments\":{\"ChineseGarden\":{\"EndTime\":\"2020-01-01T00:00:00Z\",\"Score\":3000,\"HasWonOneSpin\":true,"
		+ "\"Players\":[{\"Name\":\"A\",\"Score\":5000},{\"Name\":\"B\",\"Score\":4000},{\"Name\":\"C\",\"Score\":2000}]}}}";

	// The screens of a run (trimmed lines), one per "screen" command: the host answers the "end" after each as unknown.
	static string[][] Screens(Session s, string user, string commands)
	{
		s.Write("User.json", "{\"UserID\":\"test\"," + user + "}");
		// Each "end" makes the host print the split marker, so there is one chunk per screen plus
		// a trailing chunk after the last marker.
		return s.Run(commands.Replace("screen\n", "screen\nend\n")).Split("unknown command end").Select(o => Session.Screen(o).Select(l => l.Trim()).ToArray()).ToArray();
	}

	static string[] Shown(string[] screen, string name)
	{
		return screen.Where(l => l.StartsWith(name)).ToArray();
	}

	// The lobby marks the progressive card; the bet dialog follows the help; the jackpots show; crossing MinBet 1,000 toasts.
	[Fact]
	public void ProgressiveMachine()
	{
		using (var s = new Session())
		{
			string[][] screens = Screens(s, "\"Credits\":10000,\"Exp\":17000,\"Level\":8," + Session.SeenTournamentIntro,
				"wait 10\nscreen\nclick PlaySafari\nwait 3\nscreen\nclick PlayButton\nwait 1\nscreen\nclick BetButton2\nwait 1\nscreen\nclick BetSubtractButton\nwait 1\nscreen\n");

			int card = Array.FindIndex(screens[0], l => l == "ProgressiveBackground <card_progressive>");
			// The machine's header sprite sits two lines above its progressive card.
			Assert.Equal("HeaderSprite <Safari>", screens[0][card - 2]);
			Assert.Single(Shown(screens[0], "ProgressiveBackground"));
			Assert.Contains("PlayButton [button]", screens[1]);
			Assert.Empty(Shown(screens[1], "BetText"));
			Assert.Equal(new[] { "BetText0: \"200\"", "BetText1: \"500\"", "BetText2: \"1,000\"", "BetText3: \"2,500\"" }, Shown(screens[2], "BetText"));
			Assert.Contains("TitleText: \"Safari Progressive\"", screens[2]);
			double grand = double.Parse(Shown(screens[2], "GrandJackpot")[0].Split('"')[1].Replace(",", ""));
			// The grand counter runs from its reset value of 250,000 up to its 500,000 top.
			Assert.InRange(grand, 250000, 500000);
			// BetButton2 is the 1,000 bet, shown as "1K".
			Assert.Equal(new[] { "BetDisplay: \"1K\"" }, Shown(screens[3], "BetDisplay"));
			Assert.Contains("Label: \"Jackpot bet!\"", screens[3]);
			Assert.Empty(Shown(screens[3], "RedProgressiveToasterBetText"));
			// Stepping the bet down below MinBet 1,000 brings up the toaster and drops the label.
			Assert.Equal(new[] { "RedProgressiveToasterBetText: \"Min Bet: 1,000\"" }, Shown(screens[4], "RedProgressiveToasterBetText"));
			Assert.DoesNotContain("Label: \"Jackpot bet!\"", screens[4]);
		}
	}

	// A bet of 2,500 qualifies: the markers run up to it and offer nothing above it.
	[Fact]
	public void ProgressiveMarkersWhenTheBetQualifies()
	{
		using (var s = new Session())
		{
			string[][] screens = Screens(s, "\"Credits\":100000,\"Exp\":17000,\"Level\":8,\"ViewedHelp\":[\"Safari\"]," + Session.SeenTournamentIntro, "wait 10\nclick PlaySafari\nwait 3\nscreen\n");

			Assert.Equal(new[] { "BetText0: \"200\"", "BetText1: \"500\"", "BetText2: \"2,500\"" }, Shown(screens[0], "BetText"));
		}
	}

	// The jackpot UI and its toaster stay behind in Safari: Mayan, its help seen, shows neither.
	[Fact]
	public void JackpotUIOnlyInAProgressiveMachine()
	{
		using (var s = new Session())
		{
			string[][] screens = Screens(s, "\"Credits\":10000,\"Exp\":17000,\"Level\":8,\"ViewedHelp\":[\"Safari\",\"Mayan\"]," + Session.SeenTournamentIntro,
				"wait 10\nclick PlaySafari\nwait 3\nclick BetButton2\nwait 1\nkey Escape\nwait 5\nclick PlayMayan\nwait 3\nscreen\n");

			Assert.Contains("Reel1: \"Mask / Idol / Jade\"", screens[0]);
			Assert.Empty(Shown(screens[0], "GrandJackpot").Concat(Shown(screens[0], "Label: \"Jackpot bet!\"")));
		}
	}

	// All three counters at their top: the first pass resets them and toasts two of the wins, each hidden after its duration
	// (Mini on the first screen only, Major on the second only, none on the third).
	[Fact]
	public void JackpotNews()
	{
		using (var s = new Session())
		{
			// Each counter is one below its top, so the first pass tops all three.
			string[][] screens = Screens(s, "\"Credits\":25000,\"Jackpots\":{\"Safari_MiniJackpot\":19999,\"Safari_MajorJackpot\":99999,\"Safari_GrandJackpot\":499999}," + Session.SeenTournamentIntro,
				"wait 2\nscreen\nwait 3\nscreen\nwait 4\nscreen\n");

			string[] toasts = screens.SelectMany(screen => Shown(screen, "Text: ")).ToArray();
			Assert.Equal(2, toasts.Length);
			Assert.Matches("^Text: \"\\w+ [A-Z]\\. just won the Mini Jackpot: 20,004!\"$", toasts[0]);
			Assert.Matches("^Text: \"\\w+ [A-Z]\\. just won the Major Jackpot: 100,009!\"$", toasts[1]);
			// The grand counter was reset too, but only two toasts show.
			Assert.True(s.User().GetProperty("Jackpots").GetProperty("Safari_GrandJackpot").GetDouble() < 499999);
		}
	}

	[Fact]
	public void JackpotCountersResetOnlyAtTheirTop()
	{
		Session.GameConfig();
		// Mini reaches its top at 19,995 + 5 and resets to 10,000; Major only grows, from 50,000
		// to 50,010; the missing Grand counter is created at 250,000.
		var user = new User { Jackpots = new Dictionary<string, double> { { "Safari_MiniJackpot", 19995 }, { "Safari_MajorJackpot", 50000 } } };

		List<JackpotResetEntry> resets = user.InitJackpotCounters();

		Assert.Equal("MiniJackpot", Assert.Single(resets).JackpotName);
		Assert.Equal(20000, resets[0].JackpotValue);
		Assert.Equal(10000, user.Jackpots["Safari_MiniJackpot"]);
		Assert.Equal(50010, user.Jackpots["Safari_MajorJackpot"]);
		Assert.Equal(250000, user.Jackpots["Safari_GrandJackpot"]);
	}

	// The machine joins its tournament and shows the place; a winning spin scores; the menu's toggle hides the window.
	[Fact]
	public void TournamentInTheMachine()
	{
		using (var s = new Session())
		{
			s.Seed = "6";
			string[][] screens = Screens(s, "\"Credits\":25000,\"Exp\":1500,\"Level\":3,\"ViewedHelp\":[\"ChineseGarden\"]," + Session.SeenTournamentIntro,
				"wait 10\nclick PlayChineseGarden\nwait 3\nscreen\nclick SpinButton\nwait 3\nclick SpinButton\nwait 3\nscreen\nclick MenuButton\nwait 1\nclick TournamentButton\nwait 1\nscreen\n");

			Assert.Matches("^Place [1-5]$", Shown(screens[0], "PlaceText")[0].Split('"')[1]);
			// Seed 6 makes the second spin win 1,667, which becomes the tournament score.
			Assert.Contains("LinesText: \"Win 1,667\"", screens[1]);
			Assert.Empty(Shown(screens[2], "PlaceText"));
			JsonElement tournament = s.User().GetProperty("TournamentCollection").GetProperty("Tournaments").GetProperty("ChineseGarden");
			Assert.True(tournament.GetProperty("HasWonOneSpin").GetBoolean());
			// The score is stored as a double, hence the rounding.
			Assert.Equal(1667, Math.Round(tournament.GetProperty("Score").GetDouble()));
		}
	}

	// An ended tournament pays the place's reward with a toast; with tournaments off but recording on it only goes.
	[Theory]
	[InlineData(null, "Text: \"You placed 3rd in the Chinese Garden tournament: +1000 credits!\"", "26,000")]
	[InlineData("{\"FileVersion\":3,\"Experiments\":[{\"Name\":\"TournamentRecordingEnabled\",\"Type\":\"Int\",\"Value\":1}]}", null, "25,000")]
	public void TournamentEnd(string config, string toast, string credits)
	{
		using (var s = new Session())
		{
			if (config != null)
				s.ServeConfig(config);
			// The toast shows within 3 seconds; the credits are read in Mayan after the lobby
			// settles.
			string[][] screens = Screens(s, "\"Credits\":25000," + Session.SeenTournamentIntro + "," + EndedTournament, "wait 3\nscreen\nwait 7\nclick PlayMayan\nwait 3\nscreen\n");

			Assert.Equal(toast == null ? new string[0] : new[] { toast }, Shown(screens[0], "Text: \"You placed"));
			// 26,000 = 25,000 + 1,000 for 3rd place; with the config, nothing is paid.
			Assert.Equal(new[] { "CreditDisplay: \"" + credits + "\"" }, Shown(screens[1], "CreditDisplay"));
			Assert.Empty(s.User().GetProperty("TournamentCollection").GetProperty("Tournaments").EnumerateObject());
		}
	}

	// A tournament that ends while its machine is played is paid once the machine is left.
	[Fact]
	public void TournamentEndedInItsMachineIsPaidAfterLeaving()
	{
		using (var s = new Session())
		{
			// The Replace moves the end time into the future, so the tournament is still running
			// when the machine opens; the action below ends it mid-play.
			s.Write("User.json", "{\"UserID\":\"test\",\"Credits\":25000,\"Exp\":1500,\"Level\":3,\"ViewedHelp\":[\"ChineseGarden\"]," + Session.SeenTournamentIntro + "," + EndedTournament.Replace("2020", "2100") + "}");

			string[] screens = s.RunHere(null, "wait 10", "click PlayChineseGarden", "wait 3",
				(Action<System.Reflection.Assembly>)(game => ((dynamic)game.GetType("UserManager").GetProperty("Instance").GetValue(null)).User.TournamentCollection.Tournaments["ChineseGarden"].EndTime = DateTime.Now),
				"wait 1", "screen", "key Escape", "wait 3", "screen").Split('\f');

			Assert.DoesNotContain("You placed", screens[1]);
			Assert.Contains("Text: \"You placed 3rd in the Chinese Garden tournament: +1000 credits!\"", screens[2]);
			Assert.Contains("\"Credits\":26000,", s.Read("User.json"));
			Assert.Empty(s.User().GetProperty("TournamentCollection").GetProperty("Tournaments").EnumerateObject());
		}
	}

	// Two fixed updates before the server answers (a slow frame) pay an ended tournament once.
	[Fact]
	public void EndedTournamentIsPaidOnce()
	{
		using (var s = new Session())
		{
			s.Write("User.json", "{\"UserID\":\"test\",\"Credits\":25000," + Session.SeenTournamentIntro + "," + EndedTournament.Replace("2020", "2100") + "}");

			s.RunHere(null, "wait 10", (Action<System.Reflection.Assembly>)(game =>
			{
				dynamic persisted = game.GetType("PersistedLogicManager").GetProperty("Instance").GetValue(null);
				((dynamic)game.GetType("UserManager").GetProperty("Instance").GetValue(null)).User.TournamentCollection.Tournaments["ChineseGarden"].EndTime = DateTime.Now;
				// Two updates run back to back before any frame lets the server answer; 26,000
				// rather than 27,000 proves a single payment.
				for (int i = 0; i < 2; i++)
					persisted.GetType().GetMethod("FixedUpdate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(persisted, null);
			}), "wait 1");

			Assert.Contains("\"Credits\":26000,", s.Read("User.json"));
		}
	}

	// An ended tournament is reported on every update until it is completed; one without a winning spin leaves at once.
	[Fact]
	public void EndedTournamentWithoutAWinningSpinLeaves()
	{
		var user = new User { TournamentCollection = new TournamentCollection() };
		foreach (string id in new[] { "Won", "Lost" })
			user.TournamentCollection.Tournaments[id] = new Tournament { Id = id, EndTime = DateTime.Now, HasWonOneSpin = id == "Won" };

		Assert.Equal(new[] { "Won" }, user.UpdateTournaments());
		// The won tournament is reported again because nothing completed it; Lost went on the
		// first call.
		Assert.Equal(new[] { "Won" }, user.UpdateTournaments());
		Assert.Equal(new[] { "Won" }, user.TournamentCollection.Tournaments.Keys);
	}

	// Rivals score 5000, 4000 and 2000; the config pays the first three places.
	[Theory]
	[InlineData(3000, 2, 1000)]
	[InlineData(1000, 3, 0)]
	public void TournamentPlaceAndReward(double score, int place, double reward)
	{
		Session.GameConfig();
		var tournament = new Tournament { Id = "ChineseGarden", Score = score };
		foreach (double rival in new[] { 5000, 4000, 2000 })
			tournament.Players.Add(new TournamentPlayer { Score = rival });
		var user = new User { Credits = 100, TournamentCollection = new TournamentCollection() };
		user.TournamentCollection.Tournaments["ChineseGarden"] = tournament;

		// Places count from 0: 3,000 is behind 5,000 and 4,000, so place 2, shown as "3rd".
		Assert.Equal(place, user.GetPlaceInTournament("ChineseGarden"));
		Assert.Equal(reward, user.GrantTournamentReward("ChineseGarden"));
		// The reward is added to the 100 already held.
		Assert.Equal(100 + reward, user.Credits);
	}

	// Reaching the unlock amount in a machine offers the jump to the room; its trials open on an info or the locked
	// message; Rules goes to the help and back; a spin there counts; the lobby's button flies up into the room.
	[Fact]
	public void HighRollerRoom()
	{
		using (var s = new Session())
		{
			// 2,000,000 credits is above the 1,000,000 unlock amount.
			string[][] screens = Screens(s, "\"Credits\":2000000,\"ViewedHelp\":[\"Mayan\"]," + Session.SeenTournamentIntro,
				"wait 10\nclick PlayMayan\nwait 3\nclick SpinButton\nwait 3\nscreen\nclick OKButton\nwait 4\nscreen\n"
				+ "click Trial1\nwait 1\nscreen\nclick Trial3\nwait 1\nscreen\nclick RulesButton\nwait 1\nscreen\nclick PlayButton\nwait 1\nscreen\n"
				+ "click PlayButton\nwait 1\nclick SpinButton\nwait 3\nclick AchievementButton\nwait 1\nscreen\n"
				+ "click LobbyButton\nwait 5\nclick HighRollerButton\nwait 1\nscreen\nwait 3\nscreen\n");

			Assert.Contains(screens[0], l => l.Contains("Text: \"Congratulations, you've unlocked the High Roller Machine!"));
			Assert.Contains("MachineHUD <ui_highroller_reel_bg>", screens[1]);
			Assert.Equal(new[] { "Trial1: \"High Stakes: 0 / 5\" [button]", "Trial2: \"Big Winner: 0 / 100,000\" [button]", "Trial3: \"Legend: locked\" [button]" },
				Shown(screens[1], "Trial"));
			Assert.Contains("HelpTrigger [button]", screens[1]);
			Assert.Contains("Text: \"High Stakes\\nSpin 5 times in the High Roller room\\nProgress: 0 / 5\"", screens[2]);
			Assert.Empty(Shown(screens[3], "Text: \"High Stakes"));
			Assert.Contains("LockedText: \"Complete the current open trials to unlock more and gain rewards!\"", screens[3]);
			Assert.Empty(Shown(screens[4], "Trial"));
			Assert.Contains("PlayButton [button]", screens[4]);
			Assert.Equal(3, Shown(screens[5], "Trial").Length);
			// The single spin in the room counts toward High Stakes.
			Assert.Contains("Trial1: \"High Stakes: 1 / 5\" [button]", Shown(screens[6], "Trial"));
			Assert.Contains("HighRollerTransition(Clone) <highroller_transition>", screens[7]);
			Assert.Contains("MachineHUD <ui_highroller_reel_bg>", screens[8]);
		}
	}

	// A regular machine has no achievement button: the trials are the high-roller room's.
	[Fact]
	public void NoAchievementButtonInARegularMachine()
	{
		using (var s = new Session())
		{
			string output = s.Run(Session.Mayan + "click PlayButton\nwait 1\nclick AchievementButton\nwait 1\nscreen\n");

			Assert.Contains("no button AchievementButton", output);
			Assert.Contains("Reel1: \"Mask / Idol / Jade\"", output);
		}
	}

	// Legend (group 2) opens only when both trials of group 1 are complete.
	[Theory]
	[InlineData(5, 100000, true)]
	[InlineData(5, 99999, false)]
	public void LaterTrialsOpenWhenTheOpenOnesAreComplete(double spins, double wins, bool open)
	{
		GameConfig config = Session.GameConfig();
		var user = new User { Resources = new Dictionary<string, Resource> { { "HighRollerSpins", new Resource { Name = "HighRollerSpins", Count = spins } },
			{ "HighRollerWins", new Resource { Name = "HighRollerWins", Count = wins } } } };

		Assert.True(config.Achievements[0].IsUnlocked(user, config));
		// 99,999 wins is one short of Big Winner's 100,000, so Legend stays locked.
		Assert.Equal(open, config.Achievements.Single(a => a.Name == "Legend").IsUnlocked(user, config));
	}
}
