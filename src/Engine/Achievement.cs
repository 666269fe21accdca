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
	// An achievement's definition, shown by the achievement info dialog.
	public class Achievement
	{
	}
}
