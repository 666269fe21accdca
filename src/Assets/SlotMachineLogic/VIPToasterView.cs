using UnityEngine;

namespace Assets.SlotMachineLogic
{
	public class VIPToasterView : ToasterView
	{
		// Without a title it shows the player's VIP standing.
		public override void Show(ToasterConfig config)
		{
			Text.text = config.Title ?? "VIP Tier " + VIPUserEx.CalculateVIPTier(UserManager.Instance.User);
		}
	}
}
