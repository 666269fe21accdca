/*
 * A purchase dialog for the VIP offer that lists daily bonuses by tier and can pop in with a scale
 * tween.
 */
using System.Globalization;
using Holoville.HOTween;
using UnityEngine;

public class VIPPurchaseDialog : PurchaseDialog
{
	public tk2dTextMesh TierText;

	public static bool CanShow()
	{
		return PlatformConstants.GetConfig<VIPConfig>() != null;
	}

	// showAllTiers: list every tier's daily bonus, else only the player's.
	public void Populate(int vipTier, VIPConfig config, bool showAllTiers)
	{
		Setup("vip", false);
		string text = "";
		for (int i = 0; i < config.Tiers.Count; i++)
		{
			// Bonuses are fractions: 0.25 shows "+25% daily bonus".
			if (showAllTiers || i == vipTier)
				text += "Tier " + i + (i == vipTier ? " (yours)" : "") + ": +" + (config.Tiers[i].DailyBonusPercent * 100).ToString("0", CultureInfo.InvariantCulture) + "% daily bonus\n";
		}
		// TrimEnd drops the last line's break.
		TierText.text = text.TrimEnd();
	}

	public void AnimateIn()
	{
		// Starting from zero scale, EaseOutBack overshoots full size slightly before settling.
		transform.localScale = Vector3.zero;
		HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(1, 1, 1)).Ease(EaseType.EaseOutBack));
	}
}
