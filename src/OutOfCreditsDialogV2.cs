/*
 * A sale dialog with out-of-credits wording, which reports purchases under the ooCreditsDialog
 * source.
 */
using System;

public class OutOfCreditsDialogV2 : SaleDialog
{
	public void Init(EventHandler onPurchaseComplete)
	{
		Initialize(onPurchaseComplete);
		source = "ooCreditsDialog";
		Text.text = "You're out of credits! Grab a sale pack to keep spinning.";
	}
}
