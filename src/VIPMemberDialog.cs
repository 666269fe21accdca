/*
 * The VIP member dialog: the intro line shows only when asked, the tier shown is the user's
 * current one, and the close button destroys the dialog.
 */
using Engine;
using UnityEngine;

public class VIPMemberDialog : MonoBehaviour
{
	public tk2dTextMesh IntroText;
	public tk2dTextMesh TierText;
	public tk2dUIItem CloseButton;

	// VIP content is for players who have reached a VIP tier.
	public static bool CanShowVIPContent()
	{
		// Tier 0 counts as not reached.
		return VIPPurchaseDialog.CanShow() && VIPUserEx.CalculateVIPTier(UserManager.Instance.User) > 0;
	}

	public void Populate(bool showIntro, User user)
	{
		IntroText.gameObject.SetActive(showIntro);
		IntroText.text = "Welcome to the VIP Club! Every purchase brings you closer to the next tier.";
		TierText.text = "VIP Tier " + VIPUserEx.CalculateVIPTier(user);
	}

	void Start()
	{
		CloseButton.OnClick += () => Destroy(gameObject);
	}
}
