// Stand-in for the tournament server: answers on the next frame; a tournament is an hour against a few rivals with scores.
using System;
using System.Collections.Generic;
using Engine;

public class TournamentServer
{
	static TournamentServer instance;
	public static TournamentServer Instance { get { if (instance == null) instance = new TournamentServer(); return instance; } }

	public int Rivals = 4;
	public double Minutes = 60;
	readonly Dictionary<string, TournamentPlayer> players = new Dictionary<string, TournamentPlayer>();

	public void GetPlayer(string userId, Action<TournamentPlayer> answer)
	{
		TournamentPlayer player;
		if (!players.TryGetValue(userId, out player))
			players[userId] = player = new TournamentPlayer { Name = "You" };
		Answer(delegate { answer(player); });
	}

	public void UpdatePlayer(string userId, TournamentPlayer player, Action<TournamentPlayer> answer)
	{
		players[userId] = player;
		Answer(delegate { answer(player); });
	}

	// Null for a machine without a tournament config.
	public void RequestTournament(string machineName, Action<Tournament> answer)
	{
		Tournament t = null;
		if (GameConfig.Instance.HasTournamentConfigForMachine(machineName))
		{
			t = new Tournament { Id = machineName, EndTime = DateTime.Now.AddMinutes(Minutes) };
			for (int i = 0; i < Rivals; i++)
				t.Players.Add(new TournamentPlayer { Name = NameGenerator.GenerateName(), Score = UnityEngine.Random.Range(1, 50) * 1000 });
		}
		Answer(delegate { answer(t); });
	}

	public void CompleteTournament(string machineName, string userId, Action answer)
	{
		Answer(answer);
	}

	static void Answer(Action answer)
	{
		UnityRunner.Instance.QueueAction(answer);
	}
}
