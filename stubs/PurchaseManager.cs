// Stand-in for the store's billing: every purchase answers unpaid unless a test sets AnswerPaid.
using System;
using System.Collections.Generic;

public class PurchaseManager
{
	public List<PurchasePackage> Packages = new List<PurchasePackage>();
	public bool AnswerPaid;

	// The store's own credit packs, after any sale packages.
	public void InitPackages()
	{
		Packages.Add(new PurchasePackage { Id = "credits_small", Credits = 10000, Price = 1.99 });
		Packages.Add(new PurchasePackage { Id = "credits_medium", Credits = 60000, Price = 9.99 });
		Packages.Add(new PurchasePackage { Id = "credits_large", Credits = 150000, Price = 19.99 });
	}

	// Answers whether the package was paid for; the game grants what was bought.
	public void Purchase(string packageId, Action<bool> callback)
	{
		callback(AnswerPaid && Packages.Exists(p => p.Id == packageId));
	}
}
