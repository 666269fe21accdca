using System;
using System.IO;
using System.Linq;
using Xunit;

[Collection("Unity world")]
public class FacebookPromoTests
{
	/// <summary>
	/// Waits out the start, opens the prompt and gives the login 8 seconds to finish.
	/// </summary>
	const string Login = "wait 10\nclick FacebookButton\nwait 1\nclick LoginButton\nwait 8\n";

	static string User(int exp, int level, int lobby = 1)
	{
		return "{\"Credits\":25000,\"Exp\":" + exp + ",\"Level\":" + level + ",\"CurrentLobby\":" + lobby + "}";
	}

	// Gifts ask a logged-out player to log in (their dialog's OK opens the login prompt); the login grants 2,500 credits once, makes the cloud copy and gives the
	// tournament player its Facebook id; the next start brings in the cloud copy that is ahead.
	[Fact]
	public void FacebookLoginGrantsTheBonusOnceAndSyncs()
	{
		using (var s = new Session())
		{
			string first = s.Run("wait 10\nclick GiftButton\nwait 1\nclick OKButton\nwait 1\nclick LoginButton\nwait 8\nscreen\nclick OKButton\nclick CollectButton\nwait 2\n");
			string[] screen = Session.Screen(first);

			Assert.Contains(screen, l => l.Contains("You've successfully connected!"));
			// 25,000 + the 2,500 login bonus; the collect comes after this screen.
			Assert.Contains("  CreditsText: \"27,500\"", screen);
			Assert.DoesNotContain("  FacebookButton [button]", screen);
			Assert.Contains("\"FacebookId\":\"local-test-user\"", s.Read("User.json"));
			Assert.Contains("\"FBLoginBonus\":1", s.Read("User.json"));
			// Puts the cloud copy ahead (Exp 8,000, Level 6) so that the next start brings it in.
			s.Write("Parse/local-test-user.json", s.Read("Parse/local-test-user.json").Replace("\"Exp\":0,", "\"Exp\":8000,").Replace("\"Level\":1,", "\"Level\":6,"));

			string second = s.Run("wait 10\nscreen\n");

			Assert.DoesNotContain("FBSyncCreditsGranted", second);
			Assert.DoesNotContain("  FacebookButton [button]", Session.Screen(second));
			Assert.Contains("    LevelText: \"Level 6\"", Session.Screen(second));
			// 28,500 is 27,500 plus the 1,000 daily bonus; the cloud's 8,000 exp replaced the
			// local 0.
			Assert.Contains("\"Credits\":28500,\"Exp\":8000,", s.Read("User.json"));
		}
	}

	// The prompt the lobby opened by itself, opened again by the Facebook button, logs in once: one bonus.
	[Fact]
	public void PromptOpenedTwiceGrantsOneBonus()
	{
		using (var s = new Session())
		{
			// FBLoginPrompt makes the lobby open the prompt by itself before Login clicks the
			// button.
			s.Write("User.json", "{\"Credits\":25000,\"Resources\":{\"FBLoginPrompt\":1}}");

			Assert.DoesNotContain("error:", s.Run(Login));
			Assert.Contains("\"Credits\":27500,", s.Read("User.json"));
		}
	}

	// At login the higher experience wins on both sides.
	[Theory]
	[InlineData(8000, 0)]
	[InlineData(0, 8000)]
	public void LoginSyncsTheHigherExp(int cloud, int local)
	{
		using (var s = new Session())
		{
			// 8,000 exp is paired with level 6 and 0 exp with level 1, on whichever side holds it.
			s.Write("Parse/local-test-user.json", User(cloud, cloud > 0 ? 6 : 1));
			s.Write("User.json", User(local, local > 0 ? 6 : 1));

			s.Run(Login);

			// Either way round, both copies end at 8,000.
			Assert.Contains("\"Exp\":8000,\"BetAmount\":100,\"Level\":6,", s.Read("User.json"));
			Assert.Contains("\"Exp\":8000,", s.Read("Parse/local-test-user.json"));
		}
	}

	// A logged-in player's gift inbox: opening a gift grants its credits, uses the request up and lowers the badge.
	[Fact]
	public void GiftInboxOpensAGiftThenSends()
	{
		using (var s = new Session())
		{
			// An id in Login.txt starts the player already logged in.
			s.Write("Facebook/Login.txt", "local-test-user");
			s.Write("Facebook/Graph.json", "{\"Requests\":[{\"Id\":\"r1\",\"FromId\":\"f1\"},{\"Id\":\"r2\",\"FromId\":\"f2\"}],\"Friends\":[{\"Id\":\"f1\",\"Name\":\"Ann\"}]}");

			string[] screen = Session.Screen(s.Run("wait 10\nscreen\nclick GiftButton\nwait 1\nscreen\nclick OpenButton\nwait 1\nscreen\nclick SendButton\nwait 1\nscreen\n"));

			string[] shown = { "    CountText: \"2\"", "    Text: \"2 gift(s) waiting. Next from Ann: 1,000 credits\"", "    CountText: \"1\"",
				"    Text: \"1 gift(s) waiting. Next from a friend: 1,000 credits\"", "    Text: \"Send a free gift to your 1 friend(s)!\"" };
			// -1 marks a missing line; the order check then requires the lines to appear in the
			// listed sequence.
			int[] at = shown.Select(m => Array.IndexOf(screen, m)).ToArray();
			Assert.DoesNotContain(-1, at);
			Assert.Equal(at.OrderBy(i => i), at);
			// 25,000 + one 1,000-credit gift; sending grants nothing.
			Assert.Contains("\"Credits\":26000,", s.Read("User.json"));
			// The opened request r1 is used up, while r2 stays.
			Assert.DoesNotContain("r1", s.Read("Facebook/Graph.json"));
		}
	}

	// The cross promo shows above level 5 in lobby 1 only and its click opens the link; the multi-promo dialog opens
	// after a collect only once its images are preloaded (above level 5).
	[Theory]
	[InlineData(8000, 6, 1, true, true)]
	[InlineData(0, 1, 1, false, false)]
	[InlineData(8000, 6, 2, false, true)]
	public void PromotionsInTheLobby(int exp, int level, int lobby, bool cross, bool multi)
	{
		using (var s = new Session())
		{
			s.Write("User.json", User(exp, level, lobby));

			string output = s.Run("wait 10\nclick CollectButton\nwait 3\nscreen\nclick CrossPromoSprite\nwait 1\n");
			string[] screen = Session.Screen(output);

			Assert.Equal(cross, screen.Contains("  CrossPromoSprite <Image> [button]"));
			Assert.Equal(cross, output.Contains("open: https://play.google.com/store/apps/details?id=com.rocketgames.bingo&campaign=RocketBingo&adgroup=Game&deep_link=rocketslots%3A%2F%2F"));
			Assert.Equal(cross, s.Read("User.json").Contains("CrossPromoClick_RocketBingo"));
			Assert.Equal(multi, screen.Contains("  Text: \"2 new offers for you!\""));
			Assert.Contains(lobby == 1 ? "  Lobby1(Clone) <lobby1_background>" : "  Lobby2(Clone) <lobby2_background>", screen);
		}
	}

	// The same URL queued twice is one request; at most ten are in flight; a failed download still completes.
	[Fact]
	public void RemoteAssetsQueueOnceAndComplete()
	{
		using (var s = new Session())
		{
			UnityEngine.Application.persistentDataPath = s.Data;
			var manager = new RemoteAssetManager();
			// 12 distinct missing files, two more than the ten allowed in flight; each download
			// fails.
			RemoteTexture[] assets = Enumerable.Range(0, 12).Select(i => manager.Load<RemoteTexture>("file:///missing/" + i + ".png")).ToArray();
			int completed = 0;
			foreach (RemoteTexture asset in assets)
				asset.OnComplete = a => completed++;

			// A repeated URL returns the queued instance and adds no request.
			Assert.Same(assets[3], manager.Load<RemoteTexture>("file:///missing/3.png"));
			UnityEngine.Host.Frame();
			// After one frame exactly ten have started; the other two wait.
			Assert.Equal(10, assets.Count(a => a.WWW != null));
			UnityEngine.Host.Run(1);
			// All 12 callbacks ran, failed downloads included.
			Assert.Equal(12, completed);
		}
	}
}
