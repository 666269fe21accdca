using System;

namespace Engine
{
	// A quest from Game.bytes: done when the user's "Quest_<Name>" count reaches Goal; it pays Credits and Exp.
	public class Achievement
	{
		public string Name { get; set; }
		public double Goal { get; set; }
		public double Credits { get; set; }
		public double Exp { get; set; }
	}
}

namespace Engine.Config
{
	// A high-roller trial: the user's Resource counts toward Goal; a trial opens once every trial of a lower Group is complete.
	public class Achievement
	{
		public string Name { get; set; }
		public string Description { get; set; }
		public string Resource { get; set; }
		public double Goal { get; set; }
		public int Group { get; set; }

		public double GetProgress(User user)
		{
			return Math.Min(user.GetResource(Resource).Count, Goal);
		}

		public bool IsComplete(User user)
		{
			return GetProgress(user) >= Goal;
		}

		public bool IsUnlocked(User user, GameConfig config)
		{
			return config.Achievements.TrueForAll(a => a.Group >= Group || a.IsComplete(user));
		}
	}
}
