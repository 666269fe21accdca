using System;
using System.Collections.Generic;

namespace Engine
{
	public class Resource
	{
		public string Name { get; set; }
		public double Count { get; set; }
	}

	// A reward for coming back at a given time; kept with the user until it is due.
	public class Incentive
	{
		public string Name { get; set; }
		public DateTime Due { get; set; }
		public List<Resource> Reward { get; set; }

		public Incentive()
		{
			Reward = new List<Resource>();
		}
	}
}
