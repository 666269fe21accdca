// The host's part: it stands where Unity would, builds the scenes and prefabs (Scenes.cs), reads commands from standard
// input, runs the frames and prints the screen as text.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main()
	{
		Run(Console.In, Console.Out);
	}

	/// <summary>
	/// Order matters: REMOTE_GAME_BASE is set before Scenes.Register and the first level load,
	/// since PlatformConstants reads it once at first use.
	/// </summary>
	public static void Run(TextReader input, TextWriter output)
	{
		Host.Out = output;
		string data = Environment.GetEnvironmentVariable("GAME_DATA");
		Application.persistentDataPath = string.IsNullOrEmpty(data) ? Path.Combine(Path.GetTempPath(), "slot-game") : data;
		Directory.CreateDirectory(Application.persistentDataPath);
		string seed = Environment.GetEnvironmentVariable("GAME_SEED");
		// A fixed seed makes the reel stops repeat from run to run; a seed that is not an integer
		// makes int.Parse throw.
		if (!string.IsNullOrEmpty(seed)) UnityEngine.Random.InitState(int.Parse(seed));
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("REMOTE_GAME_BASE")))
			Environment.SetEnvironmentVariable("REMOTE_GAME_BASE", "file://" + Path.Combine(AppContext.BaseDirectory, "server"));
		Scenes.Register();
		Application.LoadLevel("PreLobby");
		Host.Frame();

		string line;
		// The loop ends at the end of input or once a command has asked to quit.
		while (!Host.QuitRequested && (line = input.ReadLine()) != null)
		{
			// An empty or blank line leaves one empty word, which the empty case skips.
			string[] words = line.Trim().Split(' ');
			switch (words[0])
			{
				case "click":
				case "press":
				case "release":
					// Everything after the command word is the button name, so names with single
					// spaces still match.
					string name = string.Join(" ", words.Skip(1));
					tk2dUIItem item = Item(name);
					if (item == null) output.WriteLine("no button " + name);
					else if (words[0] == "click") item.Click();
					else if (words[0] == "press") item.Press();
					else item.Release();
					break;
				case "pause":
				case "resume":
					Host.Pause(words[0] == "pause");
					break;
				case "key":
					KeyCode key;
					if (Enum.TryParse(words.ElementAtOrDefault(1), out key)) Host.Key(key);
					else output.WriteLine("no key " + words.ElementAtOrDefault(1));
					break;
				case "wait":
					float seconds;
					if (float.TryParse(words.ElementAtOrDefault(1), System.Globalization.CultureInfo.InvariantCulture, out seconds)) Host.Run(seconds);
					else output.WriteLine("no seconds " + words.ElementAtOrDefault(1));
					// Continue skips the Host.Frame below, so only button, pause, key and screen
					// commands run an extra frame.
					continue;
				case "screen":
					foreach (GameObject root in Host.Roots) Print(root, 0, output);
					break;
				case "quit":
					Host.Quit();
					continue;
				case "":
					continue;
				default:
					output.WriteLine("unknown command " + words[0]);
					continue;
			}
			Host.Frame();
		}
		// End of input still quits the host.
		if (!Host.QuitRequested) Host.Quit();
	}

	// The first active button of that name.
	static tk2dUIItem Item(string name)
	{
		foreach (GameObject root in Host.Roots)
			foreach (tk2dUIItem item in root.GetComponentsInChildren<tk2dUIItem>(false))
				if (item.name == name) return item;
		return null;
	}

	static void Print(GameObject go, int depth, TextWriter output)
	{
		// An inactive object hides its whole subtree, even active children.
		if (!go.activeSelf) return;
		string shown = "";
		tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
		tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
		// Line breaks are escaped so each object prints on one line; null text prints as empty
		// quotes.
		if (text != null) shown += ": \"" + (text.text ?? "").Replace("\r", "").Replace("\n", "\\n") + "\"";
		if (sprite != null) shown += " <" + sprite.SpriteName + ">";
		if (go.GetComponent<tk2dUIItem>() != null) shown += " [button]";
		// Objects with nothing to show print no line, but their children still print, indented two
		// spaces per depth, so depth 3 gets six spaces.
		if (shown.Length > 0) output.WriteLine(new string(' ', depth * 2) + go.name + shown);
		for (int i = 0; i < go.transform.childCount; i++) Print(go.transform.GetChild(i).gameObject, depth + 1, output);
	}
}
