using System;
using System.Collections.Generic;
using Engine;

// Incentives (rewards for coming back at a given time) are kept in memory, by name.
public class IncentiveManager
{
	public const double NOON_CREDITS = 1000;

	static IncentiveManager instance;
	public static IncentiveManager Instance { get { if (instance == null) instance = new IncentiveManager(); return instance; } }

	class Pending
	{
		public string Name;
		public DateTime Due;
		public Incentive Incentive;
	}

	readonly List<Pending> pending = new List<Pending>();

	// Grants and returns the incentives that are due.
	public List<Incentive> CollectRewards()
	{
		List<Incentive> due = new List<Incentive>();
		User user = UserManager.Instance.User;
		foreach (Pending p in pending.ToArray())
		{
			if (p.Due > DateTime.Now)
				continue;
			pending.Remove(p);
			foreach (Resource r in p.Incentive.Reward)
			{
				if (r.Name == "Credits")
					user.Credits += r.Count;
				else
					user.UpdateResource(r);
			}
			due.Add(p.Incentive);
		}
		return due;
	}

	// Keeps the daily noon reward armed.
	public void RefreshIncentives()
	{
		if (pending.Find(p => p.Name == "Noon") == null)
			FlushAndCreateNoonIncentive();
	}

	public void FlushAndCreateNoonIncentive()
	{
		DateTime noon = DateTime.Today.AddHours(12);
		Create("Noon", noon > DateTime.Now ? noon : noon.AddDays(1), new Resource { Name = "Credits", Count = NOON_CREDITS });
	}

	// A reminder, without reward, for when the daily bonus is ready again.
	public void FlushAndCreateDailyBonusIncentive()
	{
		User user = UserManager.Instance.User;
		Create("DailyBonus", user.LastCollection.AddMinutes(user.DailyBonusMinuteDuration), null);
	}

	void Create(string name, DateTime due, Resource reward)
	{
		pending.RemoveAll(p => p.Name == name);
		Incentive incentive = new Incentive();
		if (reward != null)
			incentive.Reward.Add(reward);
		pending.Add(new Pending { Name = name, Due = due, Incentive = incentive });
	}
}
