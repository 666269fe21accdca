/*
 * A singleton holding the game data. The private constructor runs Load over an empty dictionary,
 * so the properties are assigned before LoadConfig parses the real JSON and sets Loaded. Load
 * rebuilds every collection, then builds Variants objects from the "Variants" section; the Level
 * and MachineBet ones get delegates that replace Levels or the named machines' bets with the value
 * passed in. Lookups combine this data with experiment values from SetExperimentValues, reading 0
 * for any absent name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Engine
{
	public class VIPPointsEntry
	{
		public int Level { get; set; }
		public int Points { get; set; }
	}

	// Game.bytes: levels, machines, progressive/tournament/VIP data, display strings and variants.
	public class GameConfig
	{
		static readonly GameConfig instance = new GameConfig();
		public static GameConfig Instance { get { return instance; } }

		bool defaultMinBet;
		List<ProgressiveConfig> progressiveConfigs;
		Dictionary<string, object> strings;
		/// <summary>
		/// Starts empty, so every experiment reads as 0 until SetExperimentValues runs.
		/// </summary>
		Dictionary<string, int> experimentValues = new Dictionary<string, int>();

		public bool Loaded { get; set; }
		public List<Level> Levels { get; set; }
		public List<SlotConfig> Machines { get; set; }
		public List<VIPPointsEntry> VIPPoints { get; set; }
		// null when the data has no VIP tiers: VIP is not sold
		public VIPConfig VIP { get; set; }
		public List<Achievement> Quests { get; set; }
		public List<TournamentConfig> TournamentConfigs { get; set; }
		public List<ProgressiveJackpotConfig> ProgressiveJackpotConfigs { get; set; }
		public List<Config.Achievement> Achievements { get; set; }
		public Variants LevelVariants { get; set; }
		public Variants MachineLevelVariants { get; set; }
		public Variants MachineBetVariants { get; set; }
		public Variants WheelRewardPayoutVariants { get; set; }
		public Variants WheelFTUEVariants { get; set; }
		public Variants AchievementVariants { get; set; }
		public Variants AchievementGroupRewardVariants { get; set; }

		GameConfig()
		{
			Load(new Dictionary<string, object>());
		}

		public static int FindVersionNumber(Stream stream)
		{
			return JsonUtil.Version(stream);
		}

		public void LoadConfig(Stream stream)
		{
			Load(JsonUtil.Read(stream));
			// Set only after Load returns; if parsing throws, Loaded keeps its previous value.
			Loaded = true;
		}

		void Load(Dictionary<string, object> d)
		{
			defaultMinBet = JsonUtil.Bool(d, "DefaultMinBet");
			Levels = ParseLevels(JsonUtil.List(d, "Levels"));
			Machines = new List<SlotConfig>();
			foreach (Dictionary<string, object> m in JsonUtil.Objs(d, "Machines"))
				Machines.Add(SlotConfig.Parse(m));
			progressiveConfigs = new List<ProgressiveConfig>();
			// A machine may have several "Progressives" entries, one per Variant;
			// GetProgressiveConfigForMachine picks among them.
			foreach (Dictionary<string, object> p in JsonUtil.Objs(d, "Progressives"))
				progressiveConfigs.Add(new ProgressiveConfig { Machine = JsonUtil.Str(p, "Machine"), MinBet = JsonUtil.Num(p, "MinBet"), Variant = JsonUtil.Int(p, "Variant") });
			ProgressiveJackpotConfigs = new List<ProgressiveJackpotConfig>();
			// Each jackpot entry maps its "Machine" and "Name" keys to MachineName and
			// JackpotName.
			foreach (Dictionary<string, object> j in JsonUtil.Objs(d, "Jackpots"))
				ProgressiveJackpotConfigs.Add(new ProgressiveJackpotConfig { MachineName = JsonUtil.Str(j, "Machine"), JackpotName = JsonUtil.Str(j, "Name"), Seed = JsonUtil.Num(j, "Seed"), Max = JsonUtil.Num(j, "Max"), Step = JsonUtil.Num(j, "Step") });
			Achievements = new List<Config.Achievement>();
			// The trial's "Text" key becomes its Description.
			foreach (Dictionary<string, object> a in JsonUtil.Objs(d, "Achievements"))
				Achievements.Add(new Config.Achievement { Name = JsonUtil.Str(a, "Name"), Description = JsonUtil.Str(a, "Text"), Resource = JsonUtil.Str(a, "Resource"), Goal = JsonUtil.Num(a, "Goal"), Group = JsonUtil.Int(a, "Group") });
			TournamentConfigs = new List<TournamentConfig>();
			// Each tournament's "Rewards" list is converted entry by entry to double.
			foreach (Dictionary<string, object> t in JsonUtil.Objs(d, "Tournaments"))
				TournamentConfigs.Add(new TournamentConfig { Id = JsonUtil.Str(t, "Id"), Rewards = JsonUtil.List(t, "Rewards").ConvertAll(Convert.ToDouble) });
			VIPPoints = new List<VIPPointsEntry>();
			// VIPPoints keys are level numbers as text, so {"5": 120} gives Level 5 with 120
			// points; a key that is not an integer throws FormatException.
			foreach (KeyValuePair<string, object> v in JsonUtil.Obj(d, "VIPPoints"))
				VIPPoints.Add(new VIPPointsEntry { Level = int.Parse(v.Key), Points = Convert.ToInt32(v.Value) });
			List<VIPTier> tiers = new List<VIPTier>();
			foreach (Dictionary<string, object> t in JsonUtil.Objs(d, "VIPTiers"))
				tiers.Add(new VIPTier { MinPoints = JsonUtil.Int(t, "MinPoints"), DailyBonusPercent = JsonUtil.Num(t, "DailyBonusPercent") });
			VIP = tiers.Count > 0 ? new VIPConfig { Tiers = tiers } : null;
			// Quests use Engine.Achievement, the quest type, while the trials above use
			// Engine.Config.Achievement.
			Quests = new List<Achievement>();
			foreach (Dictionary<string, object> q in JsonUtil.Objs(d, "Quests"))
				Quests.Add(new Achievement { Name = JsonUtil.Str(q, "Name"), Goal = JsonUtil.Num(q, "Goal"), Credits = JsonUtil.Num(q, "Credits"), Exp = JsonUtil.Num(q, "Exp") });
			strings = JsonUtil.Obj(d, "Strings");

			Dictionary<string, object> variants = JsonUtil.Obj(d, "Variants");
			// The Level delegate reparses its value with ParseLevels and replaces Levels, so a
			// level variant must have the same list shape as "Levels".
			LevelVariants = new Variants(JsonUtil.Obj(variants, "Level"), delegate(object levels) { Levels = ParseLevels((List<object>)levels); });
			MachineBetVariants = new Variants(JsonUtil.Obj(variants, "MachineBet"), delegate(object machines)
			{
				// A MachineBet value maps machine names to bet lists; names with no SlotConfig are
				// skipped.
				foreach (KeyValuePair<string, object> m in (Dictionary<string, object>)machines)
				{
					SlotConfig config = GetSlotConfig(m.Key);
					if (config != null)
						config.Bets = SlotConfig.ParseBets((List<object>)m.Value);
				}
			});
			// The remaining variant sets are built without a delegate.
			MachineLevelVariants = new Variants(JsonUtil.Obj(variants, "MachineLevel"), null);
			WheelRewardPayoutVariants = new Variants(JsonUtil.Obj(variants, "WheelRewardPayout"), null);
			WheelFTUEVariants = new Variants(JsonUtil.Obj(variants, "WheelFTUE"), null);
			AchievementVariants = new Variants(JsonUtil.Obj(variants, "Achievement"), null);
			AchievementGroupRewardVariants = new Variants(JsonUtil.Obj(variants, "AchievementGroupReward"), null);
		}

		// [{"N","Exp","Type","Grant","Bonus","Mult","Low","Win"}, ..] in level order.
		static List<Level> ParseLevels(List<object> list)
		{
			// Trace: {"N": 3, "Exp": 500} gives level 3 needing 500 exp, with DialogType
			// "Credits", the default when "Type" is absent.
			List<Level> levels = new List<Level>();
			foreach (object o in list)
			{
				Dictionary<string, object> l = (Dictionary<string, object>)o;
				levels.Add(new Level
				{
					LevelNum = JsonUtil.Int(l, "N"),
					ExpRequired = JsonUtil.Num(l, "Exp"),
					DialogType = JsonUtil.Str(l, "Type") ?? "Credits",
					CreditGrant = JsonUtil.Num(l, "Grant"),
					DailyBonus = JsonUtil.Num(l, "Bonus"),
					ExpSpinMultiplier = JsonUtil.Num(l, "Mult"),
					LowBalanceThreshold0 = JsonUtil.Num(l, "Low"),
					WinPointsOnCollect = JsonUtil.Num(l, "Win")
				});
			}
			return levels;
		}

		public void SetExperimentValues(Dictionary<string, int> experimentValues)
		{
			// The dictionary is copied, so later changes to the caller's dictionary do not reach
			// it.
			this.experimentValues = new Dictionary<string, int>(experimentValues);
		}

		int GetExperimentValue(string name)
		{
			int value;
			return experimentValues.TryGetValue(name, out value) ? value : 0;
		}

		public SlotConfig GetSlotConfig(string machineName)
		{
			return Machines.Find(m => m.Name == machineName);
		}

		public SlotMachine GetMachine(string machineName)
		{
			SlotConfig config = GetSlotConfig(machineName);
			// Each call builds a new SlotMachine; an unknown name gives null.
			return config == null ? null : new SlotMachine(config);
		}

		// The level reached with this much exp.
		public Level GetLevelForExp(double exp)
		{
			// FindLast relies on Levels being in ascending exp order. With requirements 0, 100 and
			// 250, exp 180 gives the level needing 100 and exp 300 the one needing 250. Exp below
			// every requirement falls back to the first level, and an empty list gives null.
			Level level = Levels.FindLast(l => l.ExpRequired <= exp);
			return level ?? (Levels.Count > 0 ? Levels[0] : null);
		}

		public string GetDisplayString(string key)
		{
			// When JsonUtil.Str yields null for the key, the key itself is returned as the text.
			return JsonUtil.Str(strings, key) ?? key;
		}

		// The machine's config for the ProgressiveEconomy experiment's value, else its default (Variant 0).
		public ProgressiveConfig GetProgressiveConfigForMachine(string machineName)
		{
			// Trace: with economy value 2 and entries for the machine only in Variants 0 and 1,
			// the first search fails and the Variant 0 entry is returned. With no entry for the
			// machine at all, the result is null.
			int economy = GetExperimentValue("ProgressiveEconomy");
			return progressiveConfigs.Find(p => p.Machine == machineName && p.Variant == economy)
				?? progressiveConfigs.Find(p => p.Machine == machineName && p.Variant == 0);
		}

		public bool HasProgressiveConfigForMachine(string machineName)
		{
			return GetProgressiveConfigForMachine(machineName) != null;
		}

		public bool HasTournamentConfigForMachine(string machineName)
		{
			// Tournament configs are matched by Id against the machine name.
			return TournamentConfigs.Exists(t => t.Id == machineName);
		}

		// New players start at the lowest bet when the data says so or the E3 experiment is on.
		public bool DefaultMinBet()
		{
			// Only an E3 value of exactly 1 counts; any other value, or none, leaves the decision
			// to the data flag.
			return defaultMinBet || GetExperimentValue("E3") == 1;
		}
	}
}
