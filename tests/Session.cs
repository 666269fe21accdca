using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Text.Json;

// Runs the example host as its user does: a process of its own, commands on standard input, a data folder of its own.
public sealed class Session : IDisposable
{
	// Enters Mayan from the lobby and closes the tournament intro.
	public const string Mayan = "wait 10\nclick PlayMayan\nwait 3\nclick OKButton\nwait 1\n";
	// A saved user's flag (a field of User.json) that keeps the tournament intro from showing.
	public const string SeenTournamentIntro = "\"Flags\":[\"SeenTournamentIntroDialog\"]";

	/// <summary>
	/// A temp folder per session, deleted with its contents on Dispose.
	/// </summary>
	public readonly string Data = Folder();
	// The content server's folder; null keeps the example's own stand-in server.
	string server;
	// Seeds UnityEngine.Random where a test must know the reels.
	public string Seed = "";

	static string Folder()
	{
		string path = Path.Combine(Path.GetTempPath(), "slot-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}

	// A content server of its own that holds only this Config.txt (nothing for null); gives its folder.
	public string ServeConfig(string json)
	{
		// A new folder on each call; the config sits under Content/1.0.
		server = Folder();
		Directory.CreateDirectory(Path.Combine(server, "Content", "1.0"));
		if (json != null)
			File.WriteAllText(Path.Combine(server, "Content", "1.0", "Config.txt"), json);
		return server;
	}

	// A file of the data folder, its folders made.
	public void Write(string path, string text)
	{
		Write(Data, path, text);
	}

	public static void Write(string folder, string path, string text)
	{
		// Nested paths need their folders made first; for a top-level file this is just the data
		// folder.
		Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, path)));
		File.WriteAllText(Path.Combine(folder, path), text);
	}

	public string Read(string path)
	{
		return File.ReadAllText(Path.Combine(Data, path));
	}

	// The saved user.
	public JsonElement User()
	{
		return JsonDocument.Parse(Read("User.json")).RootElement;
	}

	public static string AppFile(string name)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", name));
	}

	// The app's file, newer (so a saved copy wins) and changed.
	public static string Newer(string file, string from, string to)
	{
		// Both strings must appear verbatim, with no spaces; where one does not, Replace changes
		// nothing and the file goes out as it was.
		return AppFile(file).Replace("\"FileVersion\":1", "\"FileVersion\":2").Replace(from, to);
	}

	// The app's Game.bytes, loaded in this process (once).
	public static Engine.GameConfig GameConfig()
	{
		// Engine.GameConfig.Instance is process-wide, so the config is parsed on the first call
		// only and shared after that.
		if (!Engine.GameConfig.Instance.Loaded)
			Engine.GameConfig.Instance.LoadConfig(new MemoryStream(Encoding.UTF8.GetBytes(AppFile("Game.bytes"))));
		return Engine.GameConfig.Instance;
	}

	// The environment the example reads: its data folder, its seed, its content server.
	Dictionary<string, string> Variables()
	{
		return new Dictionary<string, string>
		{
			{ "GAME_DATA", Data },
			{ "GAME_SEED", Seed },
			{ "REMOTE_GAME_BASE", server == null ? "" : "file://" + server }
		};
	}

	public string Run(string commands)
	{
		// A new process per run, so no static state carries over between runs.
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true
		};
		foreach (KeyValuePair<string, string> variable in Variables())
			start.Environment[variable.Key] = variable.Value;
		using (Process p = Process.Start(start))
		{
			// All commands are written and the input closed before any reading; the closed input
			// ends the command stream.
			p.StandardInput.Write(commands);
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	/// <summary>
	/// Environment variables are process-wide, so in-process runs go one at a time.
	/// </summary>
	static readonly object here = new object();

	// Runs the example in this process, the game loaded afresh (its statics clean), for the calls no command makes: a
	// string step is a command, an Action<Assembly> step runs between two commands, `before` before the start. Each
	// "screen" starts with '\f' in the output.
	public string RunHere(Action<Assembly> before, params object[] steps)
	{
		lock (here)
		{
			foreach (KeyValuePair<string, string> variable in Variables())
				Environment.SetEnvironmentVariable(variable.Key, variable.Value);
			// A collectible context that loads Game and Example anew, so their statics start
			// clean.
			var context = new Fresh();
			// Game is loaded before `before` runs, so it gets the same assembly Example binds to
			// in this context.
			var input = new Steps { Game = context.LoadFromAssemblyName(new AssemblyName("Game")), Next = new Queue<object>(steps) };
			if (before != null)
				before(input.Game);
			context.LoadFromAssemblyName(new AssemblyName("Example")).GetType("Program").GetMethod("Run").Invoke(null, new object[] { input, input.Output });
			return input.Output.ToString();
		}
	}

	sealed class Fresh : AssemblyLoadContext
	{
		public Fresh() : base(true) { }

		protected override Assembly Load(AssemblyName name)
		{
			// Null hands every other assembly to the default context, shared with the test
			// process.
			return name.Name == "Game" || name.Name == "Example" ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}

	sealed class Steps : TextReader
	{
		public Assembly Game;
		public Queue<object> Next;
		public readonly StringWriter Output = new StringWriter();

		public override string ReadLine()
		{
			object step;
			// Action steps run in turn until a command turns up. With the queue empty, step is
			// null and ReadLine returns null, which ends the input.
			while (Next.TryDequeue(out step) && step is Action<Assembly>)
				((Action<Assembly>)step)(Game);
			// The '\f' marks where each screen starts, so splitting the output at it gives the
			// screens in order from index 1.
			if ((step as string) == "screen")
				Output.Write('\f');
			return step as string;
		}
	}

	// The screen lines of an output, without the log.
	public static string[] Screen(string output)
	{
		// Only lines beginning "log: " or "error: " are dropped; trailing spaces go, indentation
		// stays.
		return output.Split('\n').Select(l => l.TrimEnd()).Where(l => !l.StartsWith("log: ") && !l.StartsWith("error: ")).ToArray();
	}

	public void Dispose()
	{
		Directory.Delete(Data, true);
		if (server != null)
			Directory.Delete(server, true);
	}
}

// The test classes that also drive the Unity stand-in (its statics) in the test process: one at a time.
[Xunit.CollectionDefinition("Unity world")]
public class UnityWorld
{
}
