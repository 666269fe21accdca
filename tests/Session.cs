using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

// Runs the example host as its user does: a process of its own, commands on standard input, a data folder of its own.
public sealed class Session : IDisposable
{
	public readonly string Data = Folder();
	// The content server's folder; null keeps the example's own stand-in server.
	string server;
	// Seeds UnityEngine.Random where a test must know the reels.
	public string Seed = "";

	public static string Folder()
	{
		string path = Path.Combine(Path.GetTempPath(), "slot-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}

	// A content server of its own that holds only this Config.txt (nothing for null).
	public void ServeConfig(string json)
	{
		server = Folder();
		Directory.CreateDirectory(Path.Combine(server, "Content", "1.0"));
		if (json != null)
			File.WriteAllText(Path.Combine(server, "Content", "1.0", "Config.txt"), json);
	}

	public static string AppFile(string name)
	{
		return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", name));
	}

	public string Run(string commands)
	{
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
		{
			RedirectStandardInput = true,
			RedirectStandardOutput = true
		};
		start.Environment["GAME_DATA"] = Data;
		start.Environment["GAME_SEED"] = Seed;
		start.Environment["REMOTE_GAME_BASE"] = server == null ? "" : "file://" + server;
		using (Process p = Process.Start(start))
		{
			p.StandardInput.Write(commands);
			p.StandardInput.Close();
			string output = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return output;
		}
	}

	// The screen lines of an output, without the log.
	public static string[] Screen(string output)
	{
		return output.Split('\n').Select(l => l.TrimEnd()).Where(l => !l.StartsWith("log: ") && !l.StartsWith("error: ") && !l.StartsWith("warning: ")).ToArray();
	}

	public void Dispose()
	{
		Directory.Delete(Data, true);
		if (server != null)
			Directory.Delete(server, true);
	}
}
