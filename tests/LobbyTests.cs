/*
 * Checks the lobby by running the example as its own process: each test sets up a saved User.json
 * or a content server folder, sends a script of wait, click, key and screen commands, then checks
 * the printed screen lines and the saved user. Serve copies the whole example server into the
 * session's own server and then writes given files over it, so a test changes one remote file and
 * keeps the rest as served. Resource and Due read counts and incentive times from the saved user.
 * List builds generic lists of the game's own types for the setups that RunHere makes in this
 * process. Screen lines are matched with their exact indentation, so each element's depth in the
 * printed tree is part of the check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Xunit;

public class LobbyTests
{
	/// <summary>
	/// Folder of the example content server next to the test binaries; Serve copies all of it into
	/// each session's own server.
	/// </summary>
	static readonly string Example = Path.Combine(AppContext.BaseDirectory, "server");

	[Fact]
	public void DailyBonusIsGrantedOnceAndTheCountdownRestarts()
	{
		using (var s = new Session())
		{
			// Two collect clicks six seconds apart. The second must grant nothing, so the last
			// credits read 26,000: one +1,000 over the 25,000 that a session without User.json
			// starts with.
			string[] screen = Session.Screen(s.Run("wait 10\nscreen\nclick CollectButton\nscreen\nwait 6\nclick CollectButton\nwait 6\nscreen\n"));

			// Index of the first reward line; the slice before it holds only output printed before
			// that reward showed.
			int collected = Array.IndexOf(screen, "  Text: \"+1000 Credits\"");
			Assert.Contains("    Label: \"Collect\"", screen.Take(collected));
			// The last countdown printed before the reward text reads 3:59:xx, which is four hours
			// less the seconds passed, the same span checked on the saved DailyBonus incentive.
			Assert.StartsWith("    Time: \"3:59:", screen.Take(collected).Last(l => l.Contains("Time:")));
			Assert.Equal("  CreditsText: \"26,000\"", screen.Last(l => l.Contains("CreditsText")));
			// The sale button needs an active sale, and this user has none.
			Assert.DoesNotContain(screen, l => l.Contains("SaleButton"));
			JsonElement user = s.User();
			// 1, not 2: the early second click left the count alone.
			Assert.Equal(1, Resource(user, "Quest_Daily_Bonus_Collected"));
			// The next bonus falls due exactly four hours after the saved LastCollection.
			Assert.Equal(user.GetProperty("LastCollection").GetDateTime().AddHours(4), Due(user, "DailyBonus"));
		}
	}

	[Fact]
	public void CollectUnderTheLowBalanceGrantsWinPoints()
	{
		using (var s = new Session())
		{
			// 500 + 1,000 gives 1,500 on screen, and the low balance also earns 10 WinPoints.
			s.Write("User.json", "{\"Credits\":500}");

			Assert.Contains("  CreditsText: \"1,500\"", Session.Screen(s.Run("wait 10\nclick CollectButton\nwait 6\nscreen\n")));
			Assert.Equal(10, Resource(s.User(), "WinPoints"));
		}
	}

	// Lobby 2 is remote: downloaded (progress bar) the first time only.
	[Fact]
	public void NextLobbyLoadsLobbyTwoAndLastGoesBack()
	{
		using (var s = new Session())
		{
			// Next, a screen while the lobby loads, a screen after it, back, then Next again with
			// a screen, so the second entry must reuse the downloaded lobby.
			string[] screen = Session.Screen(s.Run("wait 10\nclick NextLobbyButton(Clone)\nscreen\nwait 5\nscreen\nclick LastLobbyButton(Clone)\nwait 5\nclick NextLobbyButton(Clone)\nscreen\nwait 5\n"));

			// The first occurrences of the two lobby root lines split the output into three
			// slices: before one, between the two, and from two on.
			int one = Array.IndexOf(screen, "  Lobby1(Clone) <lobby1_background>"), two = Array.IndexOf(screen, "  Lobby2(Clone) <lobby2_background>");
			Assert.Contains("        Bar <ui_progress_bar>", screen[..one]);
			Assert.Contains("      PlayViking [button]", screen[one..two]);
			Assert.Contains("    LastLobbyButton(Clone) [button]", screen[one..two]);
			Assert.Contains("      PlayMayan [button]", screen[two..]);
			// No progress bar on the re-entry, so nothing is downloaded twice.
			Assert.DoesNotContain(screen[two..], l => l.Contains("Bar <"));
			// The script ends right after Next, so the saved lobby is 2.
			Assert.Equal(2, s.User().GetProperty("CurrentLobby").GetInt32());
		}
	}

	// A remote lobby file that is not an asset bundle is a logged error: the lobby opens without its background.
	[Fact]
	public void RemoteLobbyThatIsNotABundleStillOpens()
	{
		using (var s = new Session())
		{
			// Overwrites only the lobby 2 file in the copied server, with text that is not a
			// bundle.
			Serve(s, "Content/1.0/Android/Lobbies/Lobby2.unity3d", "\0not a bundle");
			// Level 10 with CurrentLobby 2 makes the game open lobby 2 at start, so the broken
			// file is fetched without a click.
			s.Write("User.json", "{\"Credits\":25000,\"Level\":10,\"CurrentLobby\":2}");

			string output = s.Run("wait 10\nscreen\n");

			Assert.Contains("error: The AssetBundle '", output);
			Assert.Contains("      PlayViking [button]", output);
			Assert.DoesNotContain("Lobby2(Clone)", output);
		}
	}

	// The next start uses the saved bundles, skips the mod, only logs a broken Bundles.bytes.
	[Fact]
	public void NetworkUpdatesSaveTheBundlesAndApplyTheUserModOnce()
	{
		using (var s = new Session())
		{
			// FileVersion goes from 1 to 2 so the served copy counts as newer. One description
			// becomes "Served" so a later run shows which copy it used.
			string bundles = Session.Newer("Bundles.bytes", "Uncover the temple's gold", "Served");
			// The mod for user u5 carries a message, 5,000 credits, 2 Tickets and an experiment.
			string server = Serve(s, "Content/1.0/Bundles.bytes", bundles, "Users/u5/UserMod.bytes",
				"{\"Version\":3,\"Message\":\"A gift\",\"Credits\":5000,\"Resources\":{\"Tickets\":2},\"Experiments\":[{\"Name\":\"ModTest\",\"Value\":1}]}");
			// The UserID selects the mod path Users/u5.
			s.Write("User.json", "{\"UserID\":\"u5\"}");

			string first = s.Run("wait 10\nscreen\n");
			Assert.Equal(bundles, s.Read("Bundles.bytes"));
			// The text of every cached file; the served Viking and LobbyCards bundles must each be
			// among them after the first run.
			string[] cached = Directory.GetFiles(Path.Combine(s.Data, "Cache")).Select(File.ReadAllText).ToArray();
			foreach (string bundle in new[] { "Viking", "LobbyCards" })
				Assert.Contains(File.ReadAllText(Path.Combine(server, "Content/1.0/Android", bundle + ".unity3d")), cached);
			// The served Bundles.bytes is broken for the second run, so "Served" there must come
			// from the saved copy.
			Session.Write(server, "Content/1.0/Bundles.bytes", "broken");
			string second = s.Run("wait 10\nscreen\n");

			Assert.Contains("    Text: \"A gift\"", first);
			// The user file holds no credits, so 5,000 is the mod's credits alone.
			Assert.Contains("  CreditsText: \"5,000\"", first);
			Assert.Contains("\"ModTest\":1", first);
			Assert.DoesNotContain("UserMod_Executed", second);
			Assert.Contains("error: Exception while retrieving bundle file", second);
			Assert.Contains("      DescriptionText: \"Served\"", second);
			// Still 5,000, and 2 Tickets below, so the second run did not apply the mod again.
			Assert.Contains("  CreditsText: \"5,000\"", second);
			Assert.Equal(2, Resource(s.User(), "Tickets"));
		}
	}

	[Fact]
	public void RewardLinkAddsTheRewardToTheCredits()
	{
		using (var s = new Session())
		{
			string server = Serve(s, "Rewards/r7.bytes", "{\"Version\":7,\"Credits\":2500}");
			// The Action runs between "wait 10" and "wait 6", inside the freshly loaded game.
			string output = s.RunHere(null, "wait 10", (Action<Assembly>)(game =>
			{
				// The types come from the loaded assembly, because the test's compile-time types
				// belong to a different load. FindObjectOfType gives the lobby's UILogic.
				dynamic ui = game.GetType("UnityEngine.Object").GetMethod("FindObjectOfType", new[] { typeof(Type) }).Invoke(null, new[] { game.GetType("UILogic") });
				ui.StartCoroutine(ui.RedeemReward("r7"));
			}), "wait 6", "screen");

			// 25,000 + 2,500 = 27,500.
			Assert.Contains("  CreditsText: \"27,500\"", Session.Screen(output));
		}
	}

	// Locked below the config's 1,000,000 credits; the collect that reaches it unlocks, stored once.
	[Fact]
	public void HighRollerUnlocksWhenTheCreditsReachTheAmount()
	{
		using (var s = new Session())
		{
			// A server copy with no extra files, so the mod written before the second run is
			// served from it.
			string server = Serve(s);
			s.Write("User.json", "{\"UserID\":\"u5\",\"Credits\":999500}");

			// At 999,500 the click shows the locked dialog. OK closes it, and the collect's +1,000
			// reaches 1,000,500, past the amount.
			string first = s.Run("wait 10\nclick HighRollerButton\nscreen\nclick OKButton\nclick CollectButton\nwait 1\nscreen\n");
			Session.Write(server, "Users/u5/UserMod.bytes", "{\"Version\":1,\"Credits\":100}");
			string second = s.Run("wait 10\nscreen\n");

			// Shared prefix: the art ends in gray while locked and in blue once unlocked.
			string button = "  HighRollerButton [button]\n    Art <ui_button_chrome_";
			Assert.Contains("        Text: \"Reach 1,000,000 credits to unlock the High Roller Room!\"", first);
			Assert.Contains(button + "gray>", first);
			Assert.Contains(button + "blue>", first);
			Assert.Contains(button + "blue>", second);
			JsonElement user = s.User();
			// 999,500 + 1,000 from the collect + 100 from the mod = 1,000,600.
			Assert.Equal(1000600, user.GetProperty("Credits").GetDouble());
			// Still 1 after two runs, so the unlock is stored once.
			Assert.Equal(1, Resource(user, "HighRollerUnlocked_HighRoller"));
		}
	}

	// Due: granted at the lobby start; not due: kept; the noon one armed for the next noon.
	[Fact]
	public void DueIncentivesAreCollectedAndTheRestKeptWithTheUser()
	{
		using (var s = new Session())
		{
			DateTime tomorrow = DateTime.Now.AddDays(1);
			// Noon fell due yesterday, and Gift falls due tomorrow.
			s.Write("User.json", "{\"Incentives\":[{\"Name\":\"Noon\",\"Due\":\"" + DateTime.Now.AddDays(-1).ToString("o") + "\",\"Reward\":{\"Credits\":1000}}," +
				"{\"Name\":\"Gift\",\"Due\":\"" + tomorrow.ToString("o") + "\",\"Reward\":{\"Credits\":500}}]}");

			// With no credits in the file, 1,000 is Noon's reward alone; Gift's 500 is not added
			// yet.
			Assert.Contains("  CreditsText: \"1,000\"", Session.Screen(s.Run("wait 10\nscreen\n")));
			JsonElement user = s.User();
			Assert.Equal(tomorrow, Due(user, "Gift"));
			// Noon is re-armed for the next noon: Today + 12 h before midday, else Today + 36 h.
			// For example, at 14:00 that is tomorrow at 12:00.
			Assert.Equal(DateTime.Today.AddHours(DateTime.Now.Hour < 12 ? 12 : 36), Due(user, "Noon"));
		}
	}

	[Fact]
	public void ActiveSaleOpensItsDialogAndShowsTheButtonWithTheTimeLeft()
	{
		using (var s = new Session())
		{
			// The before action sets up the sale ahead of the game's start.
			string output = s.RunHere(game =>
			{
				dynamic sale = Activator.CreateInstance(game.GetType("SaleConfig"));
				// The sale started an hour ago and ends in two, so about ten seconds in the timer
				// reads 1:59:xx.
				sale.StartTime = DateTime.Now.AddHours(-1);
				sale.EndTime = DateTime.Now.AddHours(2);
				// Packages is a list of lists of PurchasePackage; List builds each one as the
				// game's own generic type.
				sale.Packages = List(List(Activator.CreateInstance(game.GetType("PurchasePackage"))));
				// Sales is a static field, so it is set by reflection on the fresh load.
				game.GetType("PlatformConstants").GetField("Sales").SetValue(null, List(sale));
			}, "wait 10", "screen");

			Assert.Contains("Text: \"Sale! More credits for your money!\"", output);
			Assert.Contains("  SaleButton [button]\n    SaleTimer: \"1:59:", output);
		}
	}

	static double Resource(JsonElement user, string name)
	{
		JsonElement count;
		// Gives 0 for a resource never granted, so tests check counts and absence alike.
		return user.GetProperty("Resources").TryGetProperty(name, out count) ? count.GetDouble() : 0;
	}

	static DateTime Due(JsonElement user, string incentive)
	{
		// Single throws unless exactly one incentive has the name.
		return user.GetProperty("Incentives").EnumerateArray().Single(i => i.GetProperty("Name").GetString() == incentive).GetProperty("Due").GetDateTime();
	}

	// The session's own content server's folder: the example's, with files (path, text, ...) added.
	static string Serve(Session s, params string[] files)
	{
		// A new empty server for this session (Content/1.0 with no Config.txt), which the
		// example's files then fill.
		string server = s.ServeConfig(null);
		foreach (string file in Directory.GetFiles(Example, "*", SearchOption.AllDirectories))
			Session.Write(server, Path.GetRelativePath(Example, file), File.ReadAllText(file));
		// files alternates path and text, so its length must be even.
		for (int i = 0; i < files.Length; i += 2)
			Session.Write(server, files[i], files[i + 1]);
		return server;
	}

	static dynamic List(object item)
	{
		// Built from the item's runtime type, so the list matches the game's type from the fresh
		// load.
		dynamic list = Activator.CreateInstance(typeof(List<>).MakeGenericType(item.GetType()));
		list.Add((dynamic)item);
		return list;
	}
}
