/*
 * Offers up to four bets for a machine's progressive jackpot. Init shows a button and label for
 * each usable marker and hides the rest. A click closes the dialog and passes that marker's bet to
 * the callback.
 */
using System;
using UnityEngine;

public class ProgressiveBetDialog : DialogView
{
	public tk2dTextMesh TitleText;
	public tk2dTextMesh MinBetText;
	public tk2dUIItem BetButton0;
	public tk2dUIItem BetButton1;
	public tk2dUIItem BetButton2;
	public tk2dUIItem BetButton3;
	public tk2dTextMesh BetText0;
	public tk2dTextMesh BetText1;
	public tk2dTextMesh BetText2;
	public tk2dTextMesh BetText3;

	private double[] markers;
	private Action<double> onBetSet;

	// markers: up to four bets to offer; a negative marker is no offer.
	public void Init(string machineName, double[] markers, double defaultMarker, Action<double> onBetSet)
	{
		this.markers = markers;
		this.onBetSet = onBetSet;
		TitleText.text = Engine.GameConfig.Instance.GetDisplayString(machineName) + " Progressive";
		MinBetText.text = "Bet " + Util.CreditFormat(defaultMarker) + " or more to win the jackpot";
		tk2dUIItem[] buttons = { BetButton0, BetButton1, BetButton2, BetButton3 };
		tk2dTextMesh[] texts = { BetText0, BetText1, BetText2, BetText3 };
		for (int i = 0; i < buttons.Length; i++)
		{
			// A slot shows only when the array reaches it and its marker is zero or more. For
			// example, markers {100, -1, 500} show buttons 0 and 2 and hide buttons 1 and 3.
			bool shown = i < markers.Length && markers[i] >= 0;
			buttons[i].gameObject.SetActive(shown);
			texts[i].gameObject.SetActive(shown);
			if (shown)
				texts[i].text = Util.CreditFormat(markers[i]);
		}
	}

	void Start()
	{
		BetButton0.OnClick += () => Choose(0);
		BetButton1.OnClick += () => Choose(1);
		BetButton2.OnClick += () => Choose(2);
		BetButton3.OnClick += () => Choose(3);
	}

	private void Choose(int i)
	{
		Close();
		// markers holds the same array that Init showed, so index i is the bet labelled on button
		// i.
		onBetSet(markers[i]);
	}
}
