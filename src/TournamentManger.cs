using System.Collections.Generic;
using Engine;

// The client of the tournament server: the user's player and the user's tournaments (kept in User.TournamentCollection).
public class TournamentManger
{
	const int MAX_ATTEMPTS = 3;

	readonly TournamentServer server = TournamentServer.Instance;
	readonly List<string> initializing = new List<string>();

	public bool Ready { get; set; }
	public bool InializingUser { get; set; }

	TournamentCollection Collection { get { return UserManager.Instance.User.TournamentCollection; } }

	public void GetPlayer()
	{
		InializingUser = true;
		server.GetPlayer(UserManager.Instance.User.UserID, delegate(TournamentPlayer player)
		{
			if (Collection.UserPlayer == null)
				Collection.UserPlayer = player;
			InializingUser = false;
			Ready = true;
		});
	}

	// Sends the user's Facebook id with the player.
	public void UpdatePlayer()
	{
		TournamentPlayer player = Collection.UserPlayer ?? new TournamentPlayer { Name = "You" };
		player.FacebookId = FB.UserId;
		server.UpdatePlayer(UserManager.Instance.User.UserID, player, delegate(TournamentPlayer p) { Collection.UserPlayer = p; UserManager.Instance.Save(); });
	}

	public bool IsTournamentInializing(string id)
	{
		return initializing.Contains(id);
	}

	public void RequestTournament(string id, int attempt)
	{
		initializing.Add(id);
		server.RequestTournament(id, delegate(Tournament t)
		{
			initializing.Remove(id);
			if (t != null)
				Collection.Tournaments[id] = t;
			else if (attempt + 1 < MAX_ATTEMPTS)
				RequestTournament(id, attempt + 1);
		});
	}

	// The tournament leaves the user's collection at once, so that no later update reports it again before the server answers.
	public void CompleteTournament(string id)
	{
		Collection.Tournaments.Remove(id);
		server.CompleteTournament(id, UserManager.Instance.User.UserID, delegate { UserManager.Instance.Save(); });
	}
}
