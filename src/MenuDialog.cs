/*
 * A menu dialog whose action buttons close it first and then raise OnClick with a ClickAction, so
 * listeners run after it has closed. The sound and tournament buttons instead flip a user setting,
 * save it through UserManager, refresh the labels and raise their own change events, and the
 * dialog stays open. Init picks the visible buttons and fills the labels.
 */
using System;
using UnityEngine;

public enum ClickAction
{
	Close,
	Map,
	Purchase,
	Help,
	Support
}

public class MenuEventArgs : EventArgs
{
	public ClickAction ClickAction { get; set; }
}

public class MenuDialog : DialogView
{
	public tk2dUIItem CloseButton;
	public tk2dUIItem MapButton;
	public tk2dUIItem PurchaseButton;
	public tk2dUIItem HelpButton;
	public tk2dUIItem SupportButton;
	public tk2dUIItem SoundButton;
	public tk2dTextMesh SoundText;
	public tk2dUIItem TournamentButton;
	public tk2dTextMesh TournamentText;

	public event EventHandler<MenuEventArgs> OnClick;
	public event Action OnSoundSettingsChanged;
	public event Action OnTournamentSettingsChanged;

	// source: "lobby" or "slotmachine"; the way back to the map and the machine's help only make sense inside a machine.
	public void Init(string source)
	{
		MapButton.gameObject.SetActive(source != "lobby");
		HelpButton.gameObject.SetActive(source != "lobby");
		Refresh();
	}

	void Start()
	{
		// Close is reported like the other actions, so listeners also hear when the menu is
		// dismissed.
		CloseButton.OnClick += () => Click(ClickAction.Close);
		MapButton.OnClick += () => Click(ClickAction.Map);
		PurchaseButton.OnClick += () => Click(ClickAction.Purchase);
		HelpButton.OnClick += () => Click(ClickAction.Help);
		SupportButton.OnClick += () => Click(ClickAction.Support);
		SoundButton.OnClick += ToggleSound;
		TournamentButton.OnClick += ToggleTournaments;
	}

	private void Click(ClickAction action)
	{
		Close();
		if (OnClick != null)
			OnClick(this, new MenuEventArgs { ClickAction = action });
	}

	private void ToggleSound()
	{
		Engine.User user = UserManager.Instance.User;
		user.MuteMusic = !user.MuteMusic;
		// One button controls both settings: sound copies the music setting, so the two stay equal
		// after every toggle, even if they differed before.
		user.MuteSound = user.MuteMusic;
		UserManager.Instance.Save();
		Refresh();
		if (OnSoundSettingsChanged != null)
			OnSoundSettingsChanged();
	}

	private void ToggleTournaments()
	{
		Engine.User user = UserManager.Instance.User;
		user.TournamentsDisabled = !user.TournamentsDisabled;
		UserManager.Instance.Save();
		Refresh();
		if (OnTournamentSettingsChanged != null)
			OnTournamentSettingsChanged();
	}

	/// <summary>
	/// The labels are read back from the user, so they show the saved state after each toggle.
	/// </summary>
	private void Refresh()
	{
		Engine.User user = UserManager.Instance.User;
		SoundText.text = user.MuteMusic ? "Sound: Off" : "Sound: On";
		TournamentText.text = user.TournamentsDisabled ? "Tournaments: Off" : "Tournaments: On";
	}
}
