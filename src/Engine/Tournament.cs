/*
 * Holds the user's tournament standings and converts them to and from MiniJSON dictionaries. A
 * TournamentCollection maps ids to Tournament objects, each holding the user's score, the rival
 * players and an end time. ToJson writes the tournaments keyed by id, and FromJson rebuilds them,
 * taking each Id back from its key. EndTime passes through JsonUtil's round-trip date format, so
 * its Kind survives a save.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
	public class TournamentPlayer
	{
		public string FacebookId { get; set; }
		public string Name { get; set; }
		public double Score { get; set; }

		internal Dictionary<string, object> ToJson()
		{
			return new Dictionary<string, object> { { "FacebookId", FacebookId }, { "Name", Name }, { "Score", Score } };
		}

		internal static TournamentPlayer FromJson(object o)
		{
			Dictionary<string, object> d = o as Dictionary<string, object>;
			// A value that is not an object gives null, and the collection's FromJson keeps that
			// null as an entry in Players.
			return d == null ? null : new TournamentPlayer { FacebookId = JsonUtil.Str(d, "FacebookId"), Name = JsonUtil.Str(d, "Name"), Score = JsonUtil.Num(d, "Score") };
		}
	}

	// A machine's tournament: the user's Score against rival Players until EndTime; Ended once reported as over.
	public class Tournament
	{
		public string Id { get; set; }
		public DateTime EndTime { get; set; }
		public double Score { get; set; }
		public bool HasWonOneSpin { get; set; }
		public bool Ended { get; set; }
		public List<TournamentPlayer> Players { get; set; }

		public Tournament()
		{
			Players = new List<TournamentPlayer>();
		}

		// 0 = first: the number of rivals with a higher score.
		public int GetPlace()
		{
			// Ties do not count against the user: with rivals at 50, 30 and 30 and Score 30, only
			// one rival is higher, so the place is 1, second.
			return Players.FindAll(p => p.Score > Score).Count;
		}
	}

	public class TournamentCollection
	{
		public Dictionary<string, Tournament> Tournaments { get; set; }
		public TournamentPlayer UserPlayer { get; set; }

		public TournamentCollection()
		{
			Tournaments = new Dictionary<string, Tournament>();
		}

		internal Dictionary<string, object> ToJson()
		{
			Dictionary<string, object> tournaments = new Dictionary<string, object>();
			foreach (Tournament t in Tournaments.Values)
			{
				// The id is the key and is not repeated inside the entry.
				tournaments[t.Id] = new Dictionary<string, object>
				{
					{ "EndTime", JsonUtil.Date(t.EndTime) }, { "Score", t.Score }, { "HasWonOneSpin", t.HasWonOneSpin }, { "Ended", t.Ended },
					{ "Players", t.Players.ConvertAll(p => (object)p.ToJson()) }
				};
			}
			// A null UserPlayer is written as a JSON null.
			return new Dictionary<string, object> { { "UserPlayer", UserPlayer == null ? null : UserPlayer.ToJson() }, { "Tournaments", tournaments } };
		}

		internal static TournamentCollection FromJson(Dictionary<string, object> d)
		{
			// A missing or null UserPlayer reads back as null.
			TournamentCollection c = new TournamentCollection { UserPlayer = TournamentPlayer.FromJson(JsonUtil.Get(d, "UserPlayer")) };
			foreach (KeyValuePair<string, object> kv in JsonUtil.Obj(d, "Tournaments"))
			{
				// Every tournament value must be an object, or the cast throws.
				Dictionary<string, object> t = (Dictionary<string, object>)kv.Value;
				// Missing fields fall back to JsonUtil defaults: EndTime is DateTime.MinValue
				// (already past), Score is 0, the flags are false and Players is empty.
				c.Tournaments[kv.Key] = new Tournament
				{
					Id = kv.Key,
					EndTime = JsonUtil.Date(t, "EndTime"),
					Score = JsonUtil.Num(t, "Score"),
					HasWonOneSpin = JsonUtil.Bool(t, "HasWonOneSpin"),
					Ended = JsonUtil.Bool(t, "Ended"),
					Players = JsonUtil.List(t, "Players").ConvertAll(TournamentPlayer.FromJson)
				};
			}
			return c;
		}
	}
}
