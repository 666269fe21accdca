using UnityEngine;

// The lobby's VIP member card (shown only when VIP can be sold).
public class VIPLobbyView : MonoBehaviour
{
	public tk2dTextMesh TierText;

	public int LastVIPTier { get; set; }

	public void Initialize()
	{
		bool show = VIPPurchaseDialog.CanShow();
		gameObject.SetActive(show);
		if (show)
			UpdateVIPCard(LastVIPTier = VIPUserEx.CalculateVIPTier(UserManager.Instance.User));
	}

	// LastVIPTier is the tier the member card was last shown for (or the lobby opened with).
	public void ShowVIPMemberCard()
	{
		UpdateVIPCard(LastVIPTier = VIPUserEx.CalculateVIPTier(UserManager.Instance.User));
		((UILogic)FindObjectOfType(typeof(UILogic))).ShowVIPMemberDialog(false);
	}

	public void UpdateVIPCard(int tier)
	{
		TierText.text = "VIP Tier " + tier;
	}
}
