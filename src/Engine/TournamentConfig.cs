using System.Collections.Generic;

namespace Engine
{
	// Id = machine name; Rewards = credits by place (0 = first).
	public class TournamentConfig
	{
		public string Id { get; set; }
		public List<double> Rewards { get; set; }
	}
}
