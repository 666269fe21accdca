using System;
using System.Collections.Generic;
using Engine;

// Incentives (rewards for coming back at a given time) are kept with the user, one by name.
public class IncentiveManager
{
	public const double NOON_CREDITS = 1000;

	static IncentiveManager instance;
	public static IncentiveManager Instance { get { if (instance == null) instance = new IncentiveManager(); return instance; } }

	// Grants and returns the incentives that are due.
	public List<Incentive> CollectRewards()
	{
		User user = UserManager.Instance.User;
		List<Incentive> due = user.Incentives.FindAll(i => i.Due <= DateTime.Now);
		foreach (Incentive incentive in due)
		{
			user.Incentives.Remove(incentive);
			foreach (Resource r in incentive.Reward)
			{
				if (r.Name == "Credits")
					user.Credits += r.Count;
				else
					user.UpdateResource(r);
			}
		}
		return due;
	}

	// Keeps the daily noon reward armed.
	public void RefreshIncentives()
	{
		if (UserManager.Instance.User.Incentives.Find(i => i.Name == "Noon") == null)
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
		List<Incentive> incentives = UserManager.Instance.User.Incentives;
		incentives.RemoveAll(i => i.Name == name);
		Incentive incentive = new Incentive { Name = name, Due = due };
		if (reward != null)
			incentive.Reward.Add(reward);
		incentives.Add(incentive);
	}
}
