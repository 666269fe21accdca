/*
 * Asks for an app rating at most once per user. TryFire shows the prompt only when it is armed,
 * the win multiplier reaches MinWinMultiplier and the RateAppShown flag is unset; it then disarms
 * and sets the flag. Rating grants RewardCredits and saves. Both buttons hide the prompt and raise
 * OnClose.
 */
using System;
using UnityEngine;

public class RateAppFlow : MonoBehaviour
{
	public tk2dTextMesh Text;
	public tk2dUIItem RateButton;
	public tk2dUIItem LaterButton;
	public double MinWinMultiplier = 20;
	public double RewardCredits = 2500;

	public event Action OnClose;
	public event Action OnCreditUpdate;

	// Set when a machine starts: only a win in a machine played this session asks for a rating.
	public bool ShouldFireOnLobbyLoad { get; set; }

	public bool TryFire(double winMultiplier)
	{
		Engine.User user = UserManager.Instance.User;
		// With MinWinMultiplier at 20, a 19x win returns false, while a 20x win can fire.
		if (!ShouldFireOnLobbyLoad || winMultiplier < MinWinMultiplier || user.HasFlag("RateAppShown"))
			return false;
		ShouldFireOnLobbyLoad = false;
		user.SetFlag("RateAppShown");
		Text.text = "Enjoying the game? Rate us and get " + Util.CreditFormat(RewardCredits) + " free credits!";
		gameObject.SetActive(true);
		return true;
	}

	void Start()
	{
		RateButton.OnClick += Rate;
		LaterButton.OnClick += Hide;
	}

	private void Rate()
	{
		UserManager.Instance.User.Credits += RewardCredits;
		UserManager.Instance.Save();
		if (OnCreditUpdate != null)
			OnCreditUpdate();
		Hide();
	}

	private void Hide()
	{
		gameObject.SetActive(false);
		if (OnClose != null)
			OnClose();
	}
}
