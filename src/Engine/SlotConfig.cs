/*
 * Describes a slot machine built from JSON: reels as strips of symbols, paylines as row indexes,
 * payouts per symbol and run length, bet tiers and a paytable layout. Parse fills a SlotConfig
 * through JsonUtil and GetSymbol. GetSymbol interns symbols by name per config, so every reel
 * cell, payout and paytable item that names a symbol shares one object. Bets are parsed before
 * payouts because the first bet becomes the BaseBet of each payout.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
	// One object per symbol name and machine: payouts and reels compare symbols by reference.
	public class Symbol
	{
		public string Name { get; set; }
	}

	// The row (0 = top) the line crosses on each reel.
	public class Payline
	{
		public List<int> Rows { get; set; }
	}

	public class Payout
	{
		public Symbol Symbol { get; set; }
		public int Count { get; set; }
		public double Amount { get; set; }
		public string RewardType { get; set; }
		public double BaseBet { get; set; }

		// Count grows with the bet (BaseBet = the machine's lowest bet), as the Exp symbol shows it.
		public Payout GetScaledPayout(double bet, User user)
		{
			// Example: Count 10, BaseBet 100 and bet 250 give (int)(10 * 250 / 100) = 25, with any
			// fraction truncated. With BaseBet 0 the count stays as it is.
			int count = BaseBet > 0 ? (int)(Count * bet / BaseBet) : Count;
			// Symbol, Amount and RewardType are carried over unchanged; only Count scales.
			return new Payout { Symbol = Symbol, Count = count, Amount = Amount, RewardType = RewardType, BaseBet = BaseBet };
		}
	}

	public class Bet
	{
		public double BetAmount { get; set; }
		public int Level { get; set; }
	}

	public class PaytableLayoutItem
	{
		public string Experiment { get; set; }
		public int Variant { get; set; }
		public string Type { get; set; }
		public string Text { get; set; }
		public string Image { get; set; }
		public Symbol Symbol { get; set; }
	}

	public class SlotConfig
	{
		public string Name { get; set; }
		public List<List<Symbol>> Reels { get; set; }
		public List<Payline> Paylines { get; set; }
		public List<Payout> Payouts { get; set; }
		public List<PaytableLayoutItem> PaytableLayout { get; set; }
		public double HelpDialogMultiplier { get; set; }
		public List<Bet> Bets { get; set; }

		/// <summary>
		/// The interning table for this config, filled on demand by GetSymbol.
		/// </summary>
		Dictionary<string, Symbol> symbols = new Dictionary<string, Symbol>();

		public SlotConfig()
		{
			Reels = new List<List<Symbol>>();
			Paylines = new List<Payline>();
			Payouts = new List<Payout>();
			PaytableLayout = new List<PaytableLayoutItem>();
			Bets = new List<Bet>();
		}

		public Symbol GetSymbol(string name)
		{
			Symbol symbol;
			// An unknown name creates and stores a new symbol. A misspelled reel symbol therefore
			// becomes a symbol with no payout instead of an error.
			if (!symbols.TryGetValue(name, out symbol))
				symbols[name] = symbol = new Symbol { Name = name };
			return symbol;
		}

		// {"Name","Reels":["A B C",..],"Lines":["111",..],"Pays":{"A":[x3,x4,x5]},"Bets":[[amount,level],..],"HelpMult","Paytable":[{"Type","Text","Image","Symbol","Experiment","Variant"}]}
		internal static SlotConfig Parse(Dictionary<string, object> d)
		{
			// A missing HelpMult reads as 0 and a missing Name as null.
			SlotConfig c = new SlotConfig { Name = JsonUtil.Str(d, "Name"), HelpDialogMultiplier = JsonUtil.Num(d, "HelpMult") };
			foreach (object strip in JsonUtil.List(d, "Reels"))
				c.Reels.Add(new List<Symbol>(Array.ConvertAll(((string)strip).Split(' '), c.GetSymbol)));
			foreach (object line in JsonUtil.List(d, "Lines"))
				c.Paylines.Add(new Payline { Rows = new List<int>(Array.ConvertAll(((string)line).ToCharArray(), ch => ch - '0')) });
			c.Bets = ParseBets(JsonUtil.List(d, "Bets"));
			// The first listed bet is the base for count scaling; with no bets the base falls back
			// to 1.
			double baseBet = c.Bets.Count > 0 ? c.Bets[0].BetAmount : 1;
			foreach (KeyValuePair<string, object> pay in JsonUtil.Obj(d, "Pays"))
			{
				List<object> amounts = (List<object>)pay.Value;
				// Index i pays for a run of 3 + i, so {"A":[5,20,50]} adds payouts for 3, 4 and 5
				// As, each of type Credits.
				for (int i = 0; i < amounts.Count; i++)
					c.Payouts.Add(new Payout { Symbol = c.GetSymbol(pay.Key), Count = 3 + i, Amount = Convert.ToDouble(amounts[i]), RewardType = "Credits", BaseBet = baseBet });
			}
			foreach (Dictionary<string, object> item in JsonUtil.Objs(d, "Paytable"))
			{
				string symbol = JsonUtil.Str(item, "Symbol");
				// Image is never null, because an absent one becomes empty; Symbol stays null when
				// the item names none.
				c.PaytableLayout.Add(new PaytableLayoutItem
				{
					Type = JsonUtil.Str(item, "Type"),
					Text = JsonUtil.Str(item, "Text"),
					Image = JsonUtil.Str(item, "Image") ?? string.Empty,
					Experiment = JsonUtil.Str(item, "Experiment"),
					Variant = JsonUtil.Int(item, "Variant"),
					Symbol = symbol == null ? null : c.GetSymbol(symbol)
				});
			}
			return c;
		}

		// [[amount, level], ..] in bet order.
		internal static List<Bet> ParseBets(List<object> list)
		{
			// Each entry must be a list of at least two numbers; otherwise the cast or the index
			// throws.
			List<Bet> bets = new List<Bet>();
			foreach (object o in list)
			{
				List<object> pair = (List<object>)o;
				bets.Add(new Bet { BetAmount = Convert.ToDouble(pair[0]), Level = Convert.ToInt32(pair[1]) });
			}
			return bets;
		}
	}
}
