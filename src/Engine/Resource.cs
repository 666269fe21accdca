using System.Collections.Generic;

namespace Engine
{
	public class Resource
	{
		public string Name { get; set; }
		public double Count { get; set; }
	}

	public class Incentive
	{
		public List<Resource> Reward { get; set; }

		public Incentive()
		{
			Reward = new List<Resource>();
		}
	}
}
