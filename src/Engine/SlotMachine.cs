using System.Collections.Generic;

namespace Engine
{
	public class SlotMachine
	{
		public const int Rows = 3;

		public SlotConfig Config { get; set; }

		public SlotMachine(SlotConfig config)
		{
			Config = config;
		}

		public List<Bet> GetBetsForLevel(int level)
		{
			return Config.Bets.FindAll(b => b.Level <= level);
		}

		// A random stop (index of the top visible symbol) per reel.
		public int[] Spin()
		{
			int[] stops = new int[Config.Reels.Count];
			for (int i = 0; i < stops.Length; i++)
				stops[i] = UnityEngine.Random.Range(0, Config.Reels[i].Count);
			return stops;
		}

		// The symbols shown on a reel stopped at stop, top to bottom.
		public Symbol[] GetRows(int reel, int stop)
		{
			Symbol[] rows = new Symbol[Rows];
			for (int r = 0; r < Rows; r++)
				rows[r] = At(reel, stop, r);
			return rows;
		}

		// Each payline pays for its first symbol and the count of equal symbols in a row from the left.
		public double Evaluate(int[] stops, double bet)
		{
			double win = 0;
			foreach (Payline line in Config.Paylines)
			{
				Symbol first = At(0, stops[0], line.Rows[0]);
				int count = 1;
				while (count < stops.Length && At(count, stops[count], line.Rows[count]) == first)
					count++;
				Payout payout = Config.Payouts.Find(p => p.Symbol == first && p.Count == count);
				if (payout != null)
					win += payout.Amount * bet / Config.Paylines.Count;
			}
			return win;
		}

		Symbol At(int reel, int stop, int row)
		{
			List<Symbol> strip = Config.Reels[reel];
			return strip[(stop + row) % strip.Count];
		}
	}
}
