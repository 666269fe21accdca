/*
 * Checks the slot machines: entering one from the lobby, help on the first visit only, the
 * starting bet, downloading a remote machine with its retries, and the tournament intro. Most
 * tests run the example as a process and cut the raw output with Between, which uses log markers
 * as bounds and then drops the log lines through Session.Screen. One test drives AssetBundleLoader
 * frame by frame in this process, on the shared Unity statics. That test is why the class joins a
 * collection whose classes xUnit runs one at a time.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The CRC test sets Application.persistentDataPath and runs frames in this process, so this class
/// shares the collection.
/// </summary>
[Collection("Unity world")]
public class MachineTests
{
	// The screen lines between the last `from` before `to` and `to` (null: the end).
	static string[] Between(string output, string from, string to)
	{
		int end = to == null ? output.Length : output.IndexOf(to);
		// Searching backwards from `to` picks the nearest `from`. For example, it takes the second
		// visit's Machine_StartComplete when both visits come before the end. `to` must be in the
		// output.
		int start = output.LastIndexOf(from, end);
		Assert.True(start >= 0, from + " before " + to);
		// Session.Screen drops the log lines that hold the markers.
		return Session.Screen(output.Substring(start, end - start));
	}

	static int Count(string[] lines, string text)
	{
		return lines.Count(l => l.Contains(text));
	}

	static Session InLobbyTwo()
	{
		var s = new Session();
		// Lobby 2 at level 10, with the intro flag so no tournament dialog covers the machine;
		// callers dispose the session.
		s.Write("User.json", "{\"UserID\":\"u\",\"Credits\":25000,\"Level\":10,\"CurrentLobby\":2," + Session.SeenTournamentIntro + "}");
		return s;
	}

	[Fact]
	public void LocalMachineShowsItsHelpOnTheFirstVisitOnly()
	{
		using (var s = new Session())
		{
			// First visit with its help screen; PlayButton closes the help and Escape goes back to
			// the lobby. Then a second visit with a screen, and finally the help opened from the
			// menu.
			string output = s.Run(Session.Mayan + "screen\nclick PlayButton\nwait 1\nkey Escape\nwait 5\nscreen\n" +
				"click PlayMayan\nwait 3\nscreen\nclick MenuButton\nwait 1\nclick HelpButton\nwait 1\nscreen\n");

			// First visit: each help part appears once, with no reels behind it.
			string[] first = Between(output, "Machine_StartComplete", "Machine_HelpClosed");
			foreach (string shown in new[] { "CreditDisplay: \"25,000\"", "BetDisplay: \"200\"", "WinDisplay: \"0\"", "MachineHUD <ui_reel_bg>", "BetAddButton [button]",
				"Text: \"3 in a row on a line pays\"", "Sprite <MayanLogo>", "Text: \"3x = 800\"", "Sprite <Mask>", "Text: \"3x = 550\"", "Sprite <MayanSymbols>",
				"Text: \"Win big to reach the High Roller Room\"", "  PlayButton [button]" })
				Assert.Equal(1, Count(first, shown));
			Assert.Equal(0, Count(first, "Keep spinning to level up") + Count(first, "Reel1:"));

			// The lobby screen and the second visit: reels, and no help.
			string[] after = Between(output, "Machine_HelpClosed", "UI_Menu_Help");
			Assert.Equal(1, Count(after, "PlayMayan [button]"));
			Assert.Equal(1, Count(after, "Reel1: \"Mask / Idol / Jade\""));
			Assert.Equal(0, Count(after, "PlayButton [button]"));
			// Help opened from the menu: its PlayButton, and no reels.
			Assert.Equal(new[] { "  PlayButton [button]" }, Between(output, "UI_Menu_Help", null).Where(l => l.Contains("PlayButton") || l.Contains("Reel1")));
			// Saved, so the help is skipped on later visits.
			Assert.Contains("\"ViewedHelp\":[\"Mayan\"]", s.Read("User.json"));
		}
	}

	// The machine starts at the bet nearest 4% of the credits among those of the player's level; bet buttons only for several bets.
	[Theory]
	[InlineData(15000, 8, null, "500", 1)]
	[InlineData(25000, 1, "[[300,1]]", "300", 0)]
	public void MachineStartsAtTheBetNearestFourPercent(int credits, int level, string bets, string bet, int betButtons)
	{
		// For example, 15,000 × 4% = 600, and 500 is the nearest bet at level 8. With Game.bytes
		// cut to one bet, 300 is the start and no bet buttons show.
		using (var s = new Session())
		{
			s.Write("User.json", "{\"UserID\":\"u\",\"Credits\":" + credits + ",\"Level\":" + level + "}");
			if (bets != null)
				s.Write("Game.bytes", Session.Newer("Game.bytes", "[[100,1],[200,1],[500,2],[1000,8]]", bets));

			string[] screen = Session.Screen(s.Run("wait 10\nclick PlayMayan\nwait 3\nclick PlayButton\nwait 1\nscreen\n"));

			Assert.Contains("      BetDisplay: \"" + bet + "\"", screen);
			Assert.Equal(betButtons, Count(screen, "BetAddButton [button]"));
			Assert.Equal(betButtons, Count(screen, "BetSubtractButton [button]"));
		}
	}

	[Fact]
	public void RemoteMachineIsDownloadedAndStarted()
	{
		using (Session s = InLobbyTwo())
		{
			string output = s.Run("wait 10\nclick PlayViking\nwait 5\nscreen\n");

			// Only the output after the download started is searched.
			Assert.Contains("[Stats] MachineLoadedFromCache {\"machine\":\"VikingMachine\"}", output.Substring(output.IndexOf("Downloading: Viking")));
			Assert.Contains("      Text: \"3x = 550\\n4x = 1,350\\n5x = 5,400\"", Between(output, "Machine_StartComplete", null));
			// The downloaded bundle stays in the cache folder.
			Assert.NotEmpty(Directory.GetFiles(Path.Combine(s.Data, "Cache")));
		}
	}

	// A bundle the server cannot give is tried again three times, then the game goes back to the lobby.
	[Fact]
	public void FailedDownloadGivesUpAfterThreeRetries()
	{
		using (Session s = InLobbyTwo())
		{
			// An empty server, so the Viking bundle cannot be found.
			s.ServeConfig(null);

			string output = s.Run("wait 10\nclick PlayViking\nwait 5\nscreen\n");

			string[] retries = output.Substring(output.IndexOf("Downloading: Viking")).Split('\n');
			// Counts retries only up to the fail line: exactly three.
			Assert.Equal(3, Count(retries.TakeWhile(l => !l.Contains("MachineLoadFail")).ToArray(), "MachineLoadRetry"));
			// The lobby is back after the fail.
			Assert.Contains("      PlayViking [button]", Between(output, "MachineLoadFail", null));
			Assert.DoesNotContain("Machine_Started", output);
		}
	}

	// A bundle served corrupt (no error, no bundle) is fetched again through the CRC path; once it comes right, it loads.
	[Fact]
	public void CorruptBundleIsRecoveredThroughTheCrcPath()
	{
		using (var s = new Session())
		{
			// The loader reads this static path; the collection keeps other classes from changing
			// it meanwhile.
			Application.persistentDataPath = s.Data;
			string file = Path.Combine(s.Data, "Viking.unity3d");
			// Three bytes that are not a bundle.
			File.WriteAllBytes(file, new byte[] { 0, 1, 2 });
			var loader = new AssetBundleLoader();
			IEnumerator load = loader.LoadBundle("file://" + file, 1, "VikingMachine");

			// Each MoveNext runs the loader to its next yield, and Host.Frame advances one frame.
			// At step 2 the file is rewritten, so the next fetch finds a loadable bundle.
			for (int step = 1; load.MoveNext(); step++)
			{
				if (step == 2)
					File.WriteAllText(file, "VikingMachine\n");
				Host.Frame();
			}

			Assert.NotNull(loader.Bundle);
			// The recovered bundle is cached under version 1 of its URL.
			Assert.True(Caching.IsVersionCached("file://" + file, 1));
		}
	}

	// With tournaments on, the first machine shows the tournament intro (after any open dialog), then its help; never again.
	[Fact]
	public void TournamentIntroShowsOnceBeforeTheHelp()
	{
		using (var s = new Session())
		{
			// A served config that turns the Tournaments experiment on; this user has no intro
			// flag.
			s.ServeConfig("{\"FileVersion\":3,\"Experiments\":[{\"Name\":\"Tournaments\",\"Type\":\"Int\",\"Value\":1}]}");
			// Three rounds of OK, wait and screen, which close the open dialogs one by one.
			string close = string.Concat(Enumerable.Repeat("click OKButton\nwait 1\nscreen\n", 3));

			string output = s.Run("wait 10\nclick PlayMayan\nwait 3\n" + close + "click PlayButton\nwait 1\nkey Escape\nwait 5\nclick PlayMayan\nwait 3\nscreen\n");

			string[] first = Between(output, "Machine_StartComplete", "Machine_HelpClosed");
			int intro = Array.FindIndex(first, l => l.Contains("Tournaments are here!"));
			Assert.True(intro >= 0);
			// In the first visit's screens, the help's PlayButton comes after the intro.
			Assert.True(Array.IndexOf(first, "  PlayButton [button]") > intro);
			Assert.Equal(1, Count(first, "Tournaments are here!"));
			// From the last start to the end: the second visit shows neither the intro nor the
			// help.
			string[] second = Between(output, "Machine_StartComplete", null);
			Assert.Equal(0, Count(second, "Tournaments are here!") + Count(second, "  PlayButton [button]"));
		}
	}
}
