/*
 * Holds a user's payer status and a running credit total per source; TrackInflow adds the amount
 * to that source's total, and a new source starts from zero.
 */
using System.Collections.Generic;

namespace Engine
{
	public class UserStats
	{
		public bool PayerStatus { get; set; }
		// Credits received per source.
		public Dictionary<string, double> Inflows { get; set; }

		public UserStats()
		{
			Inflows = new Dictionary<string, double>();
		}

		public void TrackInflow(string source, double amount)
		{
			double total;
			Inflows.TryGetValue(source, out total);
			Inflows[source] = total + amount;
		}
	}
}
