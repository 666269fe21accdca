/*
 * Extends the purchase dialog with a sale's remaining time and shows the active sale's first tier
 * of packages under the sale source.
 */
using System;
using System.Collections.Generic;

public class SaleDialog : PurchaseDialog
{
	public tk2dTextMesh TimeText;

	// Offers the first tier of the running sale's packages.
	public void Initialize(EventHandler onPurchaseComplete)
	{
		source = "sale";
		OnPurchaseComplete += onPurchaseComplete;
		SaleConfig sale = SaleManager.Instance.ActiveSale;
		// With no active sale the list is empty, so no buy buttons show and the time text says the
		// sale has ended.
		ShowPackages(sale == null ? new List<PurchasePackage>() : sale.Packages[0], "Sale! More credits for your money!");
		TimeText.text = sale == null ? "The sale has ended." : "Ends in " + SaleManager.Instance.FormatRemainingTime(sale);
	}
}
