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
			UpdateVIPCard(VIPUserEx.CalculateVIPTier(UserManager.Instance.User));
	}

	public void ShowVIPMemberCard()
	{
		UpdateVIPCard(VIPUserEx.CalculateVIPTier(UserManager.Instance.User));
		((UILogic)FindObjectOfType(typeof(UILogic))).ShowVIPMemberDialog(false);
	}

	public void UpdateVIPCard(int tier)
	{
		LastVIPTier = tier;
		TierText.text = "VIP Tier " + tier;
	}
}
