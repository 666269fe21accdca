/*
 * Finds the sale in PlatformConstants.Sales whose window holds the current time (start included,
 * end excluded) and formats how long a sale has left. SaleConfig groups its PurchasePackage offers
 * in nested lists.
 */
using System;
using System.Collections.Generic;

public class SaleConfig
{
	public string Id;
	public DateTime StartTime;
	public DateTime EndTime;
	public List<List<PurchasePackage>> Packages { get; set; }
}

public class PurchasePackage
{
	public string Id;
	public double Credits;
	public double Price;
}

public class SaleManager
{
	static SaleManager instance;
	public static SaleManager Instance { get { if (instance == null) instance = new SaleManager(); return instance; } }

	// The first sale of PlatformConstants.Sales that is running now.
	public SaleConfig ActiveSale
	{
		get
		{
			if (PlatformConstants.Sales != null)
			{
				foreach (SaleConfig sale in PlatformConstants.Sales)
				{
					if (sale.StartTime <= DateTime.Now && DateTime.Now < sale.EndTime)
						return sale;
				}
			}
			return null;
		}
	}

	public string FormatRemainingTime(SaleConfig sale)
	{
		TimeSpan left = sale.EndTime - DateTime.Now;
		if (left < TimeSpan.Zero)
			left = TimeSpan.Zero;
		// Hours are not wrapped at 24: with 26 h 5 min 9 s left this gives "26:05:09", and a sale
		// that is already over gives "0:00:00".
		return string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
	}
}
