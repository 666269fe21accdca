using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using UnityEngine;

public class UserManager
{
	const string QUEST = "Quest_";

	static UserManager instance;
	public static UserManager Instance { get { if (instance == null) instance = new UserManager(); return instance; } }

	public User User { get; set; }
	public string CurrentTheme { get; set; }
	public bool CrossPromosLoaded { get; set; }
	public List<CrossPromotion> CrossPromos { get; set; }
	public event Action OnFBInitialized;
	public event Action<Achievement> QuestComplete;
	public readonly Dictionary<string, int> ExperimentOverrides = new Dictionary<string, int>();

	readonly List<IPersistence> persistences = new List<IPersistence>(PlatformConstants.Persistence);
	bool dirty;
	bool fbInitialized;

	// The first persistence that has a saved user gives it; else a new user.
	public IEnumerator Initialize()
	{
		User loaded = null;
		foreach (IPersistence persistence in persistences)
		{
			bool answered = false;
			persistence.LoadUser(delegate(User u) { loaded = u; answered = true; });
			while (!answered)
				yield return null;
			if (loaded != null)
				break;
		}
		if (loaded == null)
		{
			loaded = new User();
			loaded.Credits = 25000;
			loaded.EnsureSetup();
			loaded.SetupNewUser();
		}
		User = loaded;
	}

	public void AddPersistence(IPersistence persistence)
	{
		persistences.RemoveAll(p => p.GetType() == persistence.GetType());
		persistences.Add(persistence);
	}

	// Without force the user is only marked dirty: CheckAndRunDelayedActions writes it on the next frame.
	public void Save(bool force = false)
	{
		if (!force)
		{
			dirty = true;
			return;
		}
		dirty = false;
		foreach (IPersistence persistence in persistences)
			persistence.SaveUser(User, null);
	}

	public void CheckAndRunDelayedActions()
	{
		if (dirty)
			Save(true);
		if (!fbInitialized && FB.IsInitialized)
		{
			fbInitialized = true;
			if (OnFBInitialized != null)
				OnFBInitialized();
		}
	}

	public int GetExperiment(string name)
	{
		int value;
		return ExperimentOverrides.TryGetValue(name, out value) ? value : 0;
	}

	public void SetExperimentOverrides(List<Experiment> overrides)
	{
		foreach (Experiment e in overrides)
			SetExperimentOverride(e.Name, e.Value);
	}

	public void SetExperimentOverride(string name, int value)
	{
		ExperimentOverrides[name] = value;
	}

	public void CheckPlayerLevelFallback()
	{
		if (User.Level == null)
			User.Level = GameConfig.Instance.GetLevelForExp(User.Exp);
	}

	// Quests (and achievements, shown as quests) count in user resources "Quest_<name>"; a quest whose count reached
	// its goal is reported and its count taken away, so that it can start again.
	public void CheckForCompleteQuests()
	{
		foreach (Achievement quest in GameConfig.Instance.Quests)
		{
			if (User.GetResource(QUEST + quest.Name).Count >= quest.Goal)
			{
				User.Resources.Remove(QUEST + quest.Name);
				Save();
				StatsManager.Instance.LogEvent("QuestComplete", new Dictionary<string, object> { { "quest", quest.Name } });
				if (QuestComplete != null)
					QuestComplete(quest);
			}
		}
	}

	public void CheckForCompletedAchievements()
	{
		CheckForCompleteQuests();
	}

	public void SetQuestResource(string name, int amount, bool add)
	{
		Resource r;
		if (!User.Resources.TryGetValue(QUEST + name, out r))
			User.Resources[QUEST + name] = r = new Resource { Name = QUEST + name };
		r.Count = add ? r.Count + amount : amount;
		Save();
	}

	public void InvokeSupportEmail(string source, string extra)
	{
		string body = "Support id: " + User.UserID + "\nSource: " + source + (extra == null ? "" : "\n" + extra);
		Application.OpenURL("mailto:support@rocketgames.com?subject=" + Uri.EscapeDataString("Slots support") + "&body=" + Uri.EscapeDataString(body));
	}

	public double SetBet(double bet)
	{
		User.BetAmount = bet;
		Save();
		return bet;
	}

	public double GetExpMultiplier()
	{
		return User.Level.ExpSpinMultiplier;
	}

	// The daily bonus timer restarts from now when the clock went back behind the last collection.
	public void ResetBonuses()
	{
		if (User.LastCollection > DateTime.Now)
			User.LastCollection = DateTime.Now;
	}

	// With Facebook logged in: the higher experience of the local and the cloud user wins, and the cloud save follows.
	public IEnumerator TryFacebookPersistenceSync()
	{
		if (!FB.IsLoggedIn)
			yield break;
		ParsePersistence parse = new ParsePersistence();
		User facebookUser = null;
		bool answered = false;
		parse.LoadUser(delegate(User u) { facebookUser = u; answered = true; });
		while (!answered)
			yield return null;
		if (facebookUser == null)
			yield break;
		if (facebookUser.Exp > User.Exp)
		{
			User.Exp = facebookUser.Exp;
			User.CheckLevelUp(true);
			GameStateMachine.Instance.Lobby.UpdateExp(User.Exp);
		}
		AddPersistence(FBParseSyncPersistence.FromParsePersistence(parse, facebookUser));
		Save(true);
	}

	// The first promo of the placement that the user has not followed yet.
	public CrossPromotion GetCrossPromotion(string placement)
	{
		if (CrossPromos != null)
		{
			foreach (CrossPromotion promo in CrossPromos)
			{
				if (promo.Placement == placement && !User.Resources.ContainsKey("CrossPromoClick_" + promo.ID))
					return promo;
			}
		}
		return null;
	}

	public void RegisterCrossPromoClick(CrossPromotion promo)
	{
		Mark("CrossPromoClick_" + promo.ID);
	}

	public void RegisterCrossPromoFirstView(CrossPromotion promo)
	{
		Mark("CrossPromoView_" + promo.ID);
	}

	void Mark(string key)
	{
		if (!User.Resources.ContainsKey(key))
		{
			User.Resources.Add(key, new Resource { Name = key, Count = 1 });
			Save();
		}
	}
}
