/*
 * Tests that start the game in a Session, drive it with a newline-separated script of commands
 * ("wait", "click", "screen") and check its printed output, the parsed screen lines and the files
 * left in the session's data folder. Several tests run one Session more than once, and the later
 * runs are expected to see the user and config files saved by the earlier ones. ServeConfig sets
 * what the server answers, and Write puts saved copies in place before a run.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

public class BootTests
{
	[Fact]
	public void FreshStartOpensLobbyOne()
	{
		using (var s = new Session())
		{
			string output = s.Run("wait 10\nscreen\n");
			string[] screen = Session.Screen(output);

			Assert.DoesNotContain("error:", output);
			Assert.Contains("  CreditsText: \"25,000\"", screen);
			Assert.Contains(screen, l => l.EndsWith("LevelText: \"Level 1\""));
			string[] map = { "PlayMayan [button]", "LevelText: \"2\"", "PlayChineseGarden [button]", "LevelText: \"4\"", "LevelText: \"5\"",
				"PlaySafari [button]", "LevelText: \"7\"", "ComingSoon <ComingSoon>", "LevelText: \"9\"", "NextLobbyButton(Clone) [button]" };
			// Each expected entry is looked up by its trimmed text, and -1 means it is missing.
			// The ascending check then proves the lobby lists them in this order: indices such as
			// [3, 5, 8] pass, but [5, 3, 8] fail.
			int[] at = map.Select(m => Array.FindIndex(screen, l => l.Trim() == m)).ToArray();
			Assert.DoesNotContain(-1, at);
			Assert.Equal(at.OrderBy(i => i), at);
			Assert.DoesNotContain(screen, l => l.Contains("Viking"));
			Assert.True(File.Exists(Path.Combine(s.Data, "User.json")));
		}
	}

	[Fact]
	public void SecondStartLoadsTheSavedUser()
	{
		using (var s = new Session())
		{
			// The first run collects the daily bonus, taking credits from 25,000 to 26,000, and
			// logs the user id. The second run must log that same id and show 26,000, so it loaded
			// the saved User.json instead of creating a new user.
			string first = s.Run("wait 10\nclick CollectButton\nwait 2\n");
			string second = s.Run("wait 10\nscreen\n");

			string user = first.Split('\n').First(l => l.StartsWith("log: User Loaded - "));
			Assert.Contains(user, second);
			Assert.Contains("  CreditsText: \"26,000\"", Session.Screen(second));
		}
	}

	// A copy in the data folder (downloaded earlier) is used only when its FileVersion is newer than the app's.
	[Theory]
	[InlineData("Bundles.bytes", "\"Uncover the temple's gold\"", "\"Saved copy\"", "DescriptionText: \"Saved copy\"")]
	[InlineData("Game.bytes", "{\"N\":2,\"Exp\":500", "{\"N\":2,\"Exp\":0", "LevelText: \"Level 2\"")]
	public void SavedConfigWinsOnlyWhenNewer(string file, string from, string to, string shown)
	{
		// The app's files carry FileVersion 1. A saved copy at version 2 is newer, so its edited
		// text must show; at version 1 it only ties, so the app's copy wins and the edit must not
		// appear.
		foreach (int version in new[] { 2, 1 })
			using (var s = new Session())
			{
				string saved = Session.AppFile(file).Replace("\"FileVersion\":1", "\"FileVersion\":" + version).Replace(from, to);
				s.Write(file, saved);

				string[] screen = Session.Screen(s.Run("wait 10\nscreen\n"));

				Assert.Equal(version == 2, screen.Any(l => l.EndsWith(shown)));
			}
	}

	[Fact]
	public void ServerConfigIsUsedAndSaved()
	{
		using (var s = new Session())
		{
			string output = s.Run("wait 10\n");

			Assert.Contains("\"LevelUpDialogv2\":1", output);
			// The saved Config.txt must match the server's file exactly, text for text.
			Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server", "Content", "1.0", "Config.txt")), s.Read("Config.txt"));
		}
	}

	// Without the server's Config.txt: the saved copy when newer, else the app's; the platform's experiments win.
	[Theory]
	[InlineData(null, "{\"FileVersion\":5,\"Experiments\":[{\"Name\":\"Saved\",\"Type\":\"Int\",\"Value\":7}]}", "\"Saved\":7", "LevelUpDialogv2")]
	[InlineData(null, "{\"FileVersion\":0,\"Experiments\":[{\"Name\":\"Saved\",\"Type\":\"Int\",\"Value\":7}]}", "\"LevelUpDialogv2\":0", "Saved")]
	[InlineData("{\"FileVersion\":3,\"Experiments\":[{\"Name\":\"Plain\",\"Type\":\"Int\",\"Value\":1}],\"ExperimentsAndroid\":[{\"Name\":\"Android\",\"Type\":\"Int\",\"Value\":2}]}", null, "\"Android\":2", "Plain")]
	public void ConfigExperiments(string server, string saved, string used, string unused)
	{
		using (var s = new Session())
		{
			s.ServeConfig(server);
			if (saved != null)
				s.Write("Config.txt", saved);

			// Only the first "[Stats] Experiments" log line is checked: the expected entry must be
			// in it and the rejected one must not.
			string experiments = s.Run("wait 10\n").Split('\n').First(l => l.Contains("[Stats] Experiments"));

			Assert.Contains(used, experiments);
			Assert.DoesNotContain(unused, experiments);
		}
	}

	// With Facebook login on, the lobby asks a player to log in on the second start, and no more after that.
	[Fact]
	public void FacebookPromptOnTheSecondStartOnly()
	{
		using (var s = new Session())
		{
			s.ServeConfig("{\"FileVersion\":3,\"Experiments\":[{\"Name\":\"FacebookLogin\",\"Type\":\"Int\",\"Value\":1}]}");

			// ToArray enumerates the three runs in order on the same session, each checking for
			// the login button, so the expected pattern is false, true, false.
			bool[] asked = new bool[3].Select(b => Session.Screen(s.Run("wait 10\nscreen\n")).Contains("    LoginButton [button]")).ToArray();

			Assert.Equal(new[] { false, true, false }, asked);
		}
	}
}
