/*
 * Holds everything saved about the player, together with the rules that change it: credits with a
 * change event, experience and levels, the daily bonus timer, resources, jackpot counters,
 * tournaments and incentives. Level lookups, VIP points, jackpot and tournament configs all come
 * from GameConfig.Instance, so GameConfig has to be loaded before Deserialize, EnsureSetup,
 * CheckLevelUp, InitJackpotCounters or GrantTournamentReward run. Serialize and Deserialize
 * convert the user to and from a MiniJSON dictionary. The list and dictionary members are read
 * without null checks, so they must exist before use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
	// The saved player.
	public class User
	{
		/// <summary>
		/// Fallbacks used by EnsureSetup and SetupNewUser: a bet of 100 and a bonus every 240
		/// minutes, which is four hours.
		/// </summary>
		public const double DefaultBet = 100;
		public const double DefaultBonusMinutes = 240;

		/// <summary>
		/// The backing field for Credits, so that changes made through the property reach
		/// OnCreditsChanged.
		/// </summary>
		double credits;

		public string UserID { get; set; }
		public double Exp { get; set; }
		public double BetAmount { get; set; }
		public Level Level { get; set; }
		public BundleConfig LastBundleConfig { get; set; }
		public int CurrentLobby { get; set; }
		public DateTime LastCollection { get; set; }
		public double DailyBonusMinuteDuration { get; set; }
		public double DailyBonusCreditBuff { get; set; }
		public bool MuteMusic { get; set; }
		public bool MuteSound { get; set; }
		public bool IsFBUser { get; set; }
		public bool QuickAutoSpin { get; set; }
		public bool TournamentsDisabled { get; set; }
		public Dictionary<string, Resource> Resources { get; set; }
		public UserStats Stats { get; set; }
		public TournamentCollection TournamentCollection { get; set; }
		public List<string> ViewedHelp { get; set; }
		public List<string> Flags { get; set; }
		// Jackpot counters by "<machine>_<jackpot>".
		public Dictionary<string, double> Jackpots { get; set; }
		// Versions of the user mods already run.
		public List<int> AppliedMods { get; set; }
		public List<Incentive> Incentives { get; set; }

		/// <summary>
		/// Raised with the old and the new value.
		/// </summary>
		public event Action<double, double> OnCreditsChanged;

		public double Credits
		{
			get { return credits; }
			set
			{
				double old = credits;
				credits = value;
				// Doubles are compared exactly, so adding 0 or setting the same value raises
				// nothing.
				if (old != value && OnCreditsChanged != null)
					OnCreditsChanged(old, value);
			}
		}

		/// <summary>
		/// Fills only fields that are null, zero or negative, so calling it again on a user that is
		/// already set up changes nothing.
		/// </summary>
		public void EnsureSetup()
		{
			if (string.IsNullOrEmpty(UserID))
				UserID = Guid.NewGuid().ToString();
			if (Resources == null)
				Resources = new Dictionary<string, Resource>();
			if (Stats == null)
				Stats = new UserStats();
			if (TournamentCollection == null)
				TournamentCollection = new TournamentCollection();
			if (ViewedHelp == null)
				ViewedHelp = new List<string>();
			if (Flags == null)
				Flags = new List<string>();
			if (Jackpots == null)
				Jackpots = new Dictionary<string, double>();
			if (AppliedMods == null)
				AppliedMods = new List<int>();
			if (Incentives == null)
				Incentives = new List<Incentive>();
			// The level is derived from Exp, which also covers a saved level number that the
			// current config no longer has.
			if (Level == null)
				Level = GameConfig.Instance.GetLevelForExp(Exp);
			// 0 means unset here because lobbies count from 1.
			if (CurrentLobby == 0)
				CurrentLobby = 1;
			// Zero or negative durations and bets count as unset.
			if (DailyBonusMinuteDuration <= 0)
				DailyBonusMinuteDuration = DefaultBonusMinutes;
			if (BetAmount <= 0)
				BetAmount = DefaultBet;
		}

		// A brand-new player: first level, first lobby, lowest bet, daily bonus ready.
		public void SetupNewUser()
		{
			// Credits and the collections are left as they are, so EnsureSetup is still needed to
			// create them.
			Exp = 0;
			Level = GameConfig.Instance.GetLevelForExp(0);
			CurrentLobby = 1;
			BetAmount = DefaultBet;
			DailyBonusMinuteDuration = DefaultBonusMinutes;
			DailyBonusCreditBuff = 0;
			// With DateTime.MinValue, DateTime.Now - LastCollection exceeds any bonus interval.
			LastCollection = DateTime.MinValue;
		}

		// Moves up while Exp reaches the next level; each new level grants its credits unless silent.
		public void CheckLevelUp(bool silent)
		{
			// Without a level, the climb starts from the level for 0 exp.
			if (Level == null)
				Level = GameConfig.Instance.GetLevelForExp(0);
			while (Level != null)
			{
				// Levels are looked up by number, so a gap in LevelNum stops the climb at the gap.
				int next = Level.LevelNum + 1;
				Level nextLevel = GameConfig.Instance.Levels.Find(l => l.LevelNum == next);
				// Example: at level 3 with Exp 1200, where level 4 needs 1000 and level 5 needs
				// 1500, the loop moves to 4 and stops. A large gain can cross several levels in
				// one call, granting each of them.
				if (nextLevel == null || Exp < nextLevel.ExpRequired)
					break;
				Level = nextLevel;
				// When silent, Level still advances but no credits or VIP points are granted.
				if (!silent)
				{
					Credits += nextLevel.CreditGrant;
					// the level's VIP points, which the level-up dialogs announce
					VIPPointsEntry points = GameConfig.Instance.VIPPoints.Find(p => p.Level == next);
					// If the user has no VIPPoints resource yet, UpdateResource stores this new
					// Resource object itself.
					if (points != null)
						UpdateResource(new Resource { Name = "VIPPoints", Count = points.Points });
				}
			}
		}

		public bool HasViewedHelpForMachine(string machineName)
		{
			return ViewedHelp.Contains(machineName);
		}

		public void SetViewedHelpForMachine(string machineName)
		{
			// Duplicates are skipped, so the list acts as a set; the same holds for Flags below.
			if (!ViewedHelp.Contains(machineName))
				ViewedHelp.Add(machineName);
		}

		public bool HasFlag(string flag)
		{
			return Flags.Contains(flag);
		}

		public void SetFlag(string flag)
		{
			if (!Flags.Contains(flag))
				Flags.Add(flag);
		}

		public double GetJackpot(string machineName, string jackpotName, double defaultValue)
		{
			double value;
			// The key joins machine and jackpot with an underscore, the same way
			// InitJackpotCounters builds it. A counter that has not started gives defaultValue.
			return Jackpots.TryGetValue(machineName + "_" + jackpotName, out value) ? value : defaultValue;
		}

		// Starts a counter at Seed for each configured jackpot, else grows it by Step; returns the jackpots that reached Max (reset to Seed).
		public List<JackpotResetEntry> InitJackpotCounters()
		{
			List<JackpotResetEntry> resets = new List<JackpotResetEntry>();
			foreach (ProgressiveJackpotConfig c in GameConfig.Instance.ProgressiveJackpotConfigs)
			{
				string key = c.MachineName + "_" + c.JackpotName;
				double value;
				// An existing counter gets value + Step, while a new one starts at Seed with no
				// step. Example: with Seed 1000, Step 50 and Max 1100, calls give 1000, 1050, then
				// 1100, which reaches Max, is reported as 1100 and is stored as 1000.
				value = Jackpots.TryGetValue(key, out value) ? value + c.Step : c.Seed;
				// A counter that lands exactly on Max resets too, and the reported value is the
				// one from before the reset.
				if (value >= c.Max)
				{
					resets.Add(new JackpotResetEntry { MachineName = c.MachineName, JackpotName = c.JackpotName, JackpotValue = value });
					value = c.Seed;
				}
				// Counters whose jackpot has left the config stay in Jackpots untouched.
				Jackpots[key] = value;
			}
			return resets;
		}

		public bool HasTournamantExpired(string id)
		{
			Tournament t = GetTournamentForMachine(id);
			// A missing tournament counts as expired, and local DateTime.Now is compared with the
			// stored EndTime.
			return t == null || DateTime.Now >= t.EndTime;
		}

		public bool HasTournamentForMachine(string id)
		{
			return TournamentCollection.Tournaments.ContainsKey(id);
		}

		// The machines whose tournaments have ended, on every call until they are completed (the caller skips the machine
		// being played); one without a winning spin has nothing to pay and leaves at once, so that the machine joins anew.
		public List<string> UpdateTournaments()
		{
			List<string> ended = new List<string>();
			// The loop runs over a copy because tournaments without a win are removed from the
			// dictionary during it, and enumerating a dictionary while it changes would throw.
			foreach (Tournament t in new List<Tournament>(TournamentCollection.Tournaments.Values))
			{
				if (DateTime.Now >= t.EndTime)
				{
					// Tournaments kept for payout stay in the collection, and this method never
					// removes them.
					t.Ended = true;
					if (t.HasWonOneSpin)
						ended.Add(t.Id);
					else
						TournamentCollection.Tournaments.Remove(t.Id);
				}
			}
			return ended;
		}

		public Tournament GetTournamentForMachine(string machineName)
		{
			Tournament t;
			return TournamentCollection.Tournaments.TryGetValue(machineName, out t) ? t : null;
		}

		public int GetPlaceInTournament(string machineName)
		{
			Tournament t = GetTournamentForMachine(machineName);
			// A missing tournament reads as place 0, the same as first.
			return t == null ? 0 : t.GetPlace();
		}

		// Adds the tournament config's reward for the user's place to Credits.
		public double GrantTournamentReward(string machineName)
		{
			// The tournament config is matched on its Id against the machine name.
			TournamentConfig config = GameConfig.Instance.TournamentConfigs.Find(c => c.Id == machineName);
			int place = GetPlaceInTournament(machineName);
			// With no config, or a place past the end of Rewards, the reward is 0. Example:
			// Rewards [500, 200, 100] with two rivals ahead gives place 2 and 100 credits.
			double reward = config != null && place < config.Rewards.Count ? config.Rewards[place] : 0;
			// Adding a reward of 0 leaves Credits equal, so no change event fires.
			Credits += reward;
			return reward;
		}

		// When the bonus is due: adds Level.DailyBonus + DailyBonusCreditBuff to Credits.
		public Resource CollectBonus()
		{
			// The bonus is due once DailyBonusMinuteDuration minutes have passed since
			// LastCollection; before that, null is returned and nothing changes. With 240 minutes,
			// collecting at 10:00 makes the next bonus due at 14:00.
			if (DateTime.Now - LastCollection < TimeSpan.FromMinutes(DailyBonusMinuteDuration))
				return null;
			// Level must be set, which EnsureSetup arranges. The amount is returned as a Credits
			// resource but is not added to Resources.
			double amount = Level.DailyBonus + DailyBonusCreditBuff;
			Credits += amount;
			LastCollection = DateTime.Now;
			return new Resource { Name = "Credits", Count = amount };
		}

		public Resource GetResource(string name)
		{
			Resource resource;
			// A missing resource gives a new zero Resource that is not stored, so changing it does
			// not affect the user.
			return Resources.TryGetValue(name, out resource) ? resource : new Resource { Name = name, Count = 0 };
		}

		// Adds the resource's count to the user's (LobbyLogic counts its Facebook prompts this way).
		public void UpdateResource(Resource resource)
		{
			Resource own;
			// The first update for a name stores the passed object itself, and later ones add into
			// it. Later changes to that first object therefore show up in the user's resource.
			if (Resources.TryGetValue(resource.Name, out own))
				own.Count += resource.Count;
			else
				Resources[resource.Name] = resource;
		}

		public void GrantWinPoints(double points)
		{
			// Win points accumulate in the WinPoints resource.
			UpdateResource(new Resource { Name = "WinPoints", Count = points });
		}

		public string Serialize()
		{
			Dictionary<string, object> resources = new Dictionary<string, object>();
			// Resources are saved as a name-to-count map, and each Resource's Name is rebuilt from
			// the key on load.
			foreach (Resource r in Resources.Values)
				resources[r.Name] = r.Count;
			// Each incentive's rewards become a name-to-count map, so two rewards with the same
			// name make ToDictionary throw.
			List<object> incentives = Incentives.ConvertAll(i => (object)new Dictionary<string, object>
			{
				{ "Name", i.Name }, { "Due", JsonUtil.Date(i.Due) }, { "Reward", i.Reward.ToDictionary(r => r.Name, r => (object)r.Count) }
			});
			// Level is saved as its number, or 0 when unset, and only PayerStatus and Inflows of
			// Stats are kept.
			Dictionary<string, object> d = new Dictionary<string, object>
			{
				{ "UserID", UserID }, { "Credits", Credits }, { "Exp", Exp }, { "BetAmount", BetAmount },
				{ "Level", Level == null ? 0 : Level.LevelNum }, { "CurrentLobby", CurrentLobby },
				{ "LastCollection", JsonUtil.Date(LastCollection) },
				{ "DailyBonusMinuteDuration", DailyBonusMinuteDuration }, { "DailyBonusCreditBuff", DailyBonusCreditBuff },
				{ "MuteMusic", MuteMusic }, { "MuteSound", MuteSound }, { "IsFBUser", IsFBUser },
				{ "QuickAutoSpin", QuickAutoSpin }, { "TournamentsDisabled", TournamentsDisabled },
				{ "Resources", resources },
				{ "Stats", new Dictionary<string, object> { { "PayerStatus", Stats.PayerStatus }, { "Inflows", Stats.Inflows } } },
				{ "ViewedHelp", ViewedHelp }, { "Flags", Flags }, { "Jackpots", Jackpots },
				{ "TournamentCollection", TournamentCollection.ToJson() }, { "AppliedMods", AppliedMods },
				{ "Incentives", incentives }
			};
			return MiniJSON.Json.Serialize(d);
		}

		// The level is stored by number and relinked to GameConfig's levels (EnsureSetup fills what is missing).
		public static User Deserialize(string json)
		{
			// Text that is not a JSON object gives null instead of a user.
			Dictionary<string, object> d = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			if (d == null)
				return null;
			// A missing Level reads as 0, and Find then gives null unless the config has a level
			// 0.
			int level = JsonUtil.Int(d, "Level");
			Dictionary<string, object> stats = JsonUtil.Obj(d, "Stats");
			// Missing keys fall back to JsonUtil defaults such as 0, false, null and empty lists.
			// LastCollection becomes MinValue, which leaves the bonus due.
			User user = new User
			{
				UserID = JsonUtil.Str(d, "UserID"),
				Credits = JsonUtil.Num(d, "Credits"),
				Exp = JsonUtil.Num(d, "Exp"),
				BetAmount = JsonUtil.Num(d, "BetAmount"),
				Level = GameConfig.Instance.Levels.Find(l => l.LevelNum == level),
				CurrentLobby = JsonUtil.Int(d, "CurrentLobby"),
				LastCollection = JsonUtil.Date(d, "LastCollection"),
				DailyBonusMinuteDuration = JsonUtil.Num(d, "DailyBonusMinuteDuration"),
				DailyBonusCreditBuff = JsonUtil.Num(d, "DailyBonusCreditBuff"),
				MuteMusic = JsonUtil.Bool(d, "MuteMusic"),
				MuteSound = JsonUtil.Bool(d, "MuteSound"),
				IsFBUser = JsonUtil.Bool(d, "IsFBUser"),
				QuickAutoSpin = JsonUtil.Bool(d, "QuickAutoSpin"),
				TournamentsDisabled = JsonUtil.Bool(d, "TournamentsDisabled"),
				Resources = new Dictionary<string, Resource>(),
				Stats = new UserStats { PayerStatus = JsonUtil.Bool(stats, "PayerStatus") },
				ViewedHelp = JsonUtil.List(d, "ViewedHelp").ConvertAll(o => (string)o),
				Flags = JsonUtil.List(d, "Flags").ConvertAll(o => (string)o),
				Jackpots = new Dictionary<string, double>(),
				TournamentCollection = TournamentCollection.FromJson(JsonUtil.Obj(d, "TournamentCollection")),
				AppliedMods = JsonUtil.List(d, "AppliedMods").ConvertAll(Convert.ToInt32),
				Incentives = new List<Incentive>()
			};
			// The maps are filled after construction because the JSON holds bare numbers, which
			// become Resource objects or doubles here.
			foreach (KeyValuePair<string, object> r in JsonUtil.Obj(d, "Resources"))
				user.Resources[r.Key] = new Resource { Name = r.Key, Count = Convert.ToDouble(r.Value) };
			foreach (KeyValuePair<string, object> i in JsonUtil.Obj(stats, "Inflows"))
				user.Stats.Inflows[i.Key] = Convert.ToDouble(i.Value);
			foreach (KeyValuePair<string, object> j in JsonUtil.Obj(d, "Jackpots"))
				user.Jackpots[j.Key] = Convert.ToDouble(j.Value);
			// Entries that are not objects are skipped, and an incentive without Due gets
			// DateTime.MinValue.
			foreach (Dictionary<string, object> i in JsonUtil.Objs(d, "Incentives"))
			{
				Incentive incentive = new Incentive { Name = JsonUtil.Str(i, "Name"), Due = JsonUtil.Date(i, "Due") };
				foreach (KeyValuePair<string, object> r in JsonUtil.Obj(i, "Reward"))
					incentive.Reward.Add(new Resource { Name = r.Key, Count = Convert.ToDouble(r.Value) });
				user.Incentives.Add(incentive);
			}
			return user;
		}
	}
}
