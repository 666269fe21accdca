using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;

[Collection("Unity world")]
public class DialogTests
{
	// The lobby's menu flips sound and tournaments (saved), Support mails the user id; a machine's menu has Map back to the lobby and Help.
	[Fact]
	public void MenuFromLobbyAndMachine()
	{
		using (var s = new Session())
		{
			string output = s.Run("wait 10\nclick MenuButton\nclick SoundButton\nclick TournamentButton\nscreen\nclick SupportButton\nwait 1\nclick OKButton\n"
				+ "wait 1\nclick PlayMayan\nwait 3\nclick OKButton\nwait 1\nclick PlayButton\nwait 1\nclick MenuButton\nwait 1\nscreen\nclick MapButton\nwait 5\nscreen\n");
			string[] screen = Session.Screen(output);
			// "log: User Loaded - " is 19 characters, so Substring(19) leaves just the id, and
			// Trim drops a trailing carriage return.
			string id = output.Split('\n').First(l => l.StartsWith("log: User Loaded - ")).Substring(19).Trim();

			Assert.Contains("        SoundText: \"Sound: Off\"", screen);
			Assert.Contains("        TournamentText: \"Tournaments: Off\"", screen);
			// Single across all three screens: only the machine's menu shows Map and Help, never
			// the lobby's menu or the lobby after returning.
			Assert.Single(screen, l => l == "        MapButton [button]");
			Assert.Single(screen, l => l == "        HelpButton [button]");
			Assert.Contains(screen, l => l.StartsWith("open: mailto:") && l.Contains(id));
			// One load at the start and one after Map; a third would mean an extra reload.
			Assert.Equal(2, output.Split('\n').Count(l => l == "log: Lobby Loaded"));
			Assert.Contains("\"MuteMusic\":true,", s.Read("User.json"));
			Assert.Contains("\"TournamentsDisabled\":true,", s.Read("User.json"));
		}
	}

	// The lobby's purchase button lists the store's packs (in the VIP dialog when the data has VIP tiers); the billing
	// stand-in answers unpaid: the dialog says so and grants nothing; Close takes it away.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void UnpaidPurchaseGrantsNothing(bool vip)
	{
		using (var s = new Session())
		{
			// Renaming the "VIPTiers" key leaves the data without tiers, so the plain purchase
			// dialog opens instead of the VIP one.
			if (!vip)
				s.Write("Game.bytes", Session.Newer("Game.bytes", "\"VIPTiers\"", "\"Unused\""));

			string[] screen = Session.Screen(s.Run("wait 10\nclick PurchaseButton\nwait 1\nclick BuyButton0\nscreen\nclick CloseButton\nwait 1\nscreen\n"));

			Assert.Single(screen, l => l.EndsWith("BuyText0: \"10,000 credits for $1.99\""));
			Assert.Single(screen, l => l.EndsWith("Text: \"The purchase was not completed. You have not been charged.\""));
			// The tier line belongs to the VIP dialog only.
			Assert.Equal(vip, screen.Contains("  TierText: \"Tier 0 (yours): +0% daily bonus\""));
			// One balance line per screen, before and after Close, both 25,000: nothing was
			// granted.
			Assert.Equal(2, screen.Count(l => l == "  CreditsText: \"25,000\""));
			Assert.Contains("\"Credits\":25000,", s.Read("User.json"));
		}
	}

	// Made paid by the test's own answer from the billing stand-in, a purchase grants the pack's credits and a VIP point a dollar.
	[Fact]
	public void PaidPurchaseGrantsCreditsAndVIPPoints()
	{
		using (var s = new Session())
		{
			UnityEngine.Application.persistentDataPath = s.Data;
			var user = new User();
			user.EnsureSetup();
			UserManager.Instance.User = user;
			PlatformConstants.PurchaseManager.InitPackages();
			PlatformConstants.PurchaseManager.AnswerPaid = true;
			var dialog = UnityEngine.Host.Create<PurchaseDialog>("Purchase");
			bool completed = false;
			dialog.OnPurchaseComplete += (sender, e) => completed = true;

			dialog.Purchase("credits_medium");
			// Reset before the asserts, so a failing assert cannot leave paid answers on for the
			// next test in the shared collection.
			PlatformConstants.PurchaseManager.AnswerPaid = false;

			Assert.True(completed);
			Assert.Equal(10, user.GetResource("VIPPoints").Count);
			// 60,000 is the fresh user's 25,000 plus the pack's 35,000.
			Assert.Contains("\"Credits\":60000,", s.Read("User.json"));
		}
	}

	// A paid purchase that raises the tier shows the member card once its dialog closes, the card and the dialog at the new tier.
	[Fact]
	public void PurchaseRaisingTheTierShowsTheMemberCard()
	{
		using (var s = new Session())
		{
			// 9 points, one short of tier 1's 10, so any paid pack crosses it.
			s.Write("User.json", "{\"Credits\":25000,\"Resources\":{\"VIPPoints\":9}}");

			// The game runs from the assembly passed in, so its PurchaseManager is reached by name
			// there, not through this test's own PlatformConstants.
			string output = s.RunHere(game => ((dynamic)game.GetType("PlatformConstants").GetField("PurchaseManager").GetValue(null)).AnswerPaid = true,
				"wait 10", "click PurchaseButton", "wait 1", "click BuyButton0", "wait 1", "click CloseButton", "wait 1", "screen");

			// Two lines: one on the member card and one in the dialog.
			Assert.Equal(2, Session.Screen(output).Count(l => l.EndsWith("TierText: \"VIP Tier 1\"")));
		}
	}

	// 10 VIP points make tier 1: the lobby's card shows it, the lounge button is offered, the collected bonus gains 10%.
	[Fact]
	public void VIPTierCardAndBonusShare()
	{
		using (var s = new Session())
		{
			s.Write("User.json", "{\"Credits\":25000,\"Resources\":{\"VIPPoints\":10}}");

			string[] screen = Session.Screen(s.Run("wait 10\nscreen\nclick CollectButton\nwait 2\n"));

			Assert.Contains("    TierText: \"VIP Tier 1\"", screen);
			Assert.Contains("  VIPLoungeButton [button]", screen);
			// 26,100 = 25,000 + the 1,000 bonus + 10% of it (100).
			Assert.Contains("\"Credits\":26100,", s.Read("User.json"));
		}
	}

	[Theory]
	[InlineData(9, 0)]
	[InlineData(10, 1)]
	[InlineData(50, 2)]
	public void VIPTierIsTheHighestReached(int points, int tier)
	{
		// Tiers are listed in ascending MinPoints. 9 stays at tier 0; exactly 10 reaches tier 1,
		// so the bound is inclusive; 50 reaches tier 2.
		var tiers = new List<VIPTier> { new VIPTier { MinPoints = 0 }, new VIPTier { MinPoints = 10 }, new VIPTier { MinPoints = 50 } };
		var user = new User { Resources = new Dictionary<string, Resource>() };
		user.UpdateResource(new Resource { Name = "VIPPoints", Count = points });

		Assert.Equal(tier, user.CalculateVIPTier(tiers));
	}

	// The collected daily bonus completes its quest, shown on entering a machine; Collect pays it; the quest starts again.
	[Fact]
	public void DailyBonusQuestCompletes()
	{
		using (var s = new Session())
		{
			string[] screen = Session.Screen(s.Run("wait 10\nclick CollectButton\nwait 2\nclick PlayMayan\nwait 3\nclick OKButton\nwait 1\nscreen\nclick CollectButton\nwait 1\n"
				+ "click PlayButton\nwait 1\nclick QuestsButton\nwait 1\nscreen\n"));

			Assert.Contains("        Text: \"Quest complete: Daily Bonus Collected!\\nReward: 500 credits, 100 exp\"", screen);
			Assert.Contains("        Text: \"Daily Bonus Collected: 0/1\"", screen);
			// 26,500 = 25,000 + the 1,000 bonus + the 500 quest reward; the 100 exp comes from the
			// quest.
			Assert.Contains("\"Credits\":26500,\"Exp\":100,", s.Read("User.json"));
		}
	}

	[Fact]
	public void TwoCompletedQuestsShowInTurn()
	{
		using (var s = new Session())
		{
			// Inserting Big_Spender at the head of the list makes its notice come first, which is
			// the order checked below.
			s.Write("Game.bytes", Session.Newer("Game.bytes", "\"Quests\":[", "\"Quests\":[{\"Name\":\"Big_Spender\",\"Goal\":3,\"Credits\":200,\"Exp\":0},"));
			// Both quests already sit at their goals (3 of 3, 1 of 1), so both complete at the
			// start.
			s.Write("User.json", "{\"Credits\":25000,\"Resources\":{\"Quest_Big_Spender\":3,\"Quest_Daily_Bonus_Collected\":1}}");

			string[] screen = Session.Screen(s.Run("wait 10\nscreen\nclick CollectButton\nwait 1\nscreen\nclick CollectButton\nwait 1\nscreen\n"));

			string[] shown = screen.Where(l => l.Contains("Quest complete: ")).ToArray();
			Assert.Equal(2, shown.Length);
			Assert.Contains("Big Spender", shown[0]);
			Assert.Contains("Daily Bonus Collected", shown[1]);
			// 25,700 = 25,000 plus the two rewards, 200 and 500.
			Assert.Contains("\"Credits\":25700,", s.Read("User.json"));
		}
	}

	// Without a content server two downloads fail: the second notice is queued until the first one's OK closes it.
	[Fact]
	public void NetworkIssuesNoticesShowInTurn()
	{
		using (var s = new Session())
		{
			s.ServeConfig(null);

			string[] screen = Session.Screen(s.Run("wait 10\nscreen\nclick OKButton\nwait 1\nscreen\nclick OKButton\nwait 1\nscreen\n"));

			// The same text counted across three screens: the first notice, then the queued second
			// one.
			Assert.Equal(2, screen.Count(l => l == "        Text: \"We could not download the game data. Please check your connection and try again.\""));
		}
	}

	// The level-up's VIP toaster ignores the duration: it stays until the dialog's OK dismisses it.
	[Fact]
	public void VIPToasterStaysUntilDismissed()
	{
		using (var s = new Session())
		{
			// The fixed seed fixes the spin, and Exp 499 sits just under a level, so the spin
			// levels up.
			s.Seed = "5";
			s.Write("User.json", "{\"Credits\":25000,\"Exp\":499}");

			string[] screen = Session.Screen(s.Run(Session.Mayan + "click PlayButton\nwait 1\nclick SpinButton\nwait 15\nscreen\nclick OKButton\nwait 2\nscreen\n"));

			// wait 15 runs well past any duration, yet the toaster shows on exactly one screen.
			Assert.Single(screen, l => l == "  Text: \"VIP Tier 0\"");
		}
	}

	// The ad stand-in never has an ad: after the collect, the lobby offers no watch button and redeems no credits.
	[Fact]
	public void NoAdNoWatchButton()
	{
		using (var s = new Session())
		{
			string[] screen = Session.Screen(s.Run("wait 10\nclick CollectButton\nwait 10\nscreen\n"));

			Assert.DoesNotContain(screen, l => l.Contains("WatchButton") || l.Contains("free credits"));
		}
	}
}
