/*
 * Lists up to three credit packages and buys them through PlatformConstants.PurchaseManager. Setup
 * shows the store's packs or none. ShowPackages fills the buttons from a list that it keeps for
 * the clicks. Purchase logs the start, waits for the store's answer, and once paid adds the
 * package's credits and VIP points, saves and raises OnPurchaseComplete. Subclasses reuse
 * ShowPackages and source for their own offers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseDialog : DialogView
{
	public tk2dTextMesh Text;
	public tk2dUIItem BuyButton0;
	public tk2dUIItem BuyButton1;
	public tk2dUIItem BuyButton2;
	public tk2dTextMesh BuyText0;
	public tk2dTextMesh BuyText1;
	public tk2dTextMesh BuyText2;
	public tk2dUIItem CloseButton;

	public event EventHandler OnPurchaseComplete;
	public event EventHandler OnClose;

	private List<PurchasePackage> packages;
	protected string source;

	// direct: no packages to choose from, the caller buys one with Purchase(id).
	public void Setup(string source, bool direct)
	{
		this.source = source;
		ShowPackages(direct ? new List<PurchasePackage>() : StorePackages(), "Get more credits!");
	}

	public void Purchase(string id)
	{
		Text.text = "Contacting the store...";
		StatsManager.Instance.LogEvent("purchaseStart", new Dictionary<string, object> { { "package", id }, { "source", source } });
		// The paid flag decides the outcome. On failure only the text changes, and no credits or
		// points are granted.
		PlatformConstants.PurchaseManager.Purchase(id, paid =>
		{
			if (!paid)
			{
				Text.text = "The purchase was not completed. You have not been charged.";
				return;
			}
			// the credits, and a VIP point a dollar
			PurchasePackage package = PlatformConstants.PurchaseManager.Packages.Find(p => p.Id == id);
			Engine.User user = UserManager.Instance.User;
			user.Credits += package.Credits;
			// A $4.99 pack rounds to 5 VIP points. Math.Round rounds halves to even, so a $2.50
			// pack gives 2.
			user.UpdateResource(new Engine.Resource { Name = "VIPPoints", Count = Math.Round(package.Price) });
			UserManager.Instance.Save(true);
			Text.text = "Thank you! Your credits have been added.";
			if (OnPurchaseComplete != null)
				OnPurchaseComplete(this, EventArgs.Empty);
		});
	}

	protected void ShowPackages(List<PurchasePackage> packages, string text)
	{
		this.packages = packages;
		Text.text = text;
		tk2dUIItem[] buttons = { BuyButton0, BuyButton1, BuyButton2 };
		tk2dTextMesh[] texts = { BuyText0, BuyText1, BuyText2 };
		for (int i = 0; i < buttons.Length; i++)
		{
			bool shown = i < packages.Count;
			buttons[i].gameObject.SetActive(shown);
			texts[i].gameObject.SetActive(shown);
			if (shown)
				texts[i].text = Util.CreditFormat(packages[i].Credits) + " credits for $" + packages[i].Price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	// The store's own packs: those that belong to no sale.
	private static List<PurchasePackage> StorePackages()
	{
		List<PurchasePackage> store = new List<PurchasePackage>(PlatformConstants.PurchaseManager.Packages);
		if (PlatformConstants.Sales != null)
		{
			foreach (SaleConfig sale in PlatformConstants.Sales)
			{
				foreach (List<PurchasePackage> tier in sale.Packages)
					store.RemoveAll(tier.Contains);
			}
		}
		return store;
	}

	void Start()
	{
		// Each button reads the list that ShowPackages kept, by the same index it used to label
		// that button.
		BuyButton0.OnClick += () => Purchase(packages[0].Id);
		BuyButton1.OnClick += () => Purchase(packages[1].Id);
		BuyButton2.OnClick += () => Purchase(packages[2].Id);
		CloseButton.OnClick += () =>
		{
			Close();
			if (OnClose != null)
				OnClose(this, EventArgs.Empty);
		};
	}
}
