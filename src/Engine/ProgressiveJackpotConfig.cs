namespace Engine
{
	// A machine's progressive mode (Variant: the ProgressiveEconomy experiment value it is for).
	public class ProgressiveConfig
	{
		public string Machine { get; set; }
		public double MinBet { get; set; }
		public int Variant { get; set; }
	}

	// A jackpot counter: starts at Seed, grows by Step per update and resets to Seed when it reaches Max.
	public class ProgressiveJackpotConfig
	{
		public string MachineName { get; set; }
		public string JackpotName { get; set; }
		public double Seed { get; set; }
		public double Max { get; set; }
		public double Step { get; set; }
	}

	public class JackpotResetEntry
	{
		public string MachineName { get; set; }
		public string JackpotName { get; set; }
		public double JackpotValue { get; set; }
	}
}
