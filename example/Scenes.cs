// What the Unity editor would hold: the scenes, the prefabs the game loads by name, and the inspector wiring.
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Each name here becomes an asset named name plus "Machine", so "Safari" gives
	/// "SafariMachine", built by Machine. The lobby card sprite list differs from this one: it has
	/// "ComingSoon" and no "HighRoller".
	/// </summary>
	static readonly string[] Machines = { "Mayan", "ChineseGarden", "Safari", "Viking", "HighRoller" };

	public static void Register()
	{
		Host.Scene("PreLobby", PreLobby);
		Host.Scene("PersistedElements", PersistedElements);
		// The loader scene needs no builder method; it holds only a LobbyLoaderLogic object
		// created inline.
		Host.Scene("LobbyLoader", () => Host.Create<LobbyLoaderLogic>("LobbyLoader"));
		Host.Scene("Lobby1", Lobby);
		Host.Scene("Slot", Slot);

		// One sprite collection object is passed to Host.Asset under two names, the path form and
		// the short form. Its sprite names are listed in card order.
		var cards = Host.Prefab<tk2dSpriteCollectionData>("LobbyCards");
		cards.SpriteNames.AddRange(new[] { "Mayan", "ChineseGarden", "Safari", "ComingSoon", "Viking" });
		Host.Asset("LobbyCards Data/LobbyCards", cards.gameObject);
		Host.Asset("LobbyCards", cards.gameObject);
		// Both lobby backgrounds come from Background, each a sprite with its own AudioSource.
		Host.Asset("Lobby1", Background("Lobby1", "lobby1_background"));
		Host.Asset("Lobby2", Background("Lobby2", "lobby2_background"));
		// The high-roller transition carries TransitionType "FlyUp" and the sprite
		// "highroller_transition" on the same object.
		var transition = Host.Prefab<CameraTransitionType>("HighRollerTransition", t => t.TransitionType = "FlyUp");
		transition.gameObject.AddComponent<tk2dSprite>().SetSprite("highroller_transition");
		Host.Asset("HighRollerTransition", transition.gameObject);
		foreach (string machine in Machines) Host.Asset(machine + "Machine", Machine(machine));

		// Dialog names each asset "Dialogs/" plus the given name; the type argument fixes the
		// DialogView component the prefab carries.
		Dialog<GenericDialog>("GenericDialog");
		Dialog<GenericTextDialog>("GenericTextDialog");
		Dialog<LevelUpDialog>("LevelUpDialog");
		Dialog<LevelUpV2Dialog>("LevelUpV2Dialog");
		Dialog<LevelUpSpinDialog>("LevelUpSpinDialog");
		Dialog<MachineLevelUpDialog>("MachineLevelUpDialog");
		Dialog<MenuDialog>("MenuDialog");
		Dialog<NetworkIssuesDialog>("NetworkIssuesDialog");
		Dialog<OutOfCreditsDialog>("OutOfCreditsDialog");
		Dialog<OutOfCreditsDialogV2>("OutOfCreditsDialogV2");
		Dialog<ProgressiveBetDialog>("ProgressiveBetDialog");
		// Here the asset name differs from the type: PurchaseDialog is reached as
		// "PurchaseDialogContainer".
		Dialog<PurchaseDialog>("PurchaseDialogContainer");
		Dialog<QuestCompleteDialog>("QuestCompleteDialog");
		Dialog<QuestDialog>("QuestDialog");
		// QuestDialog goes through Dialog twice, under "QuestDialog" and "QuestsDialog".
		Dialog<QuestDialog>("QuestsDialog");
		// The type is RedeemedCreditsDialog but the name is "RedeemCreditsDialog".
		Dialog<RedeemedCreditsDialog>("RedeemCreditsDialog");
		Dialog<SaleDialog>("SaleDialog");
		Dialog<TournamentIntroDialog>("TournamentIntroDialog");
		Dialog<WatchToEarnDialog>("WatchToEarnDialog");
	}

	static void Dialog<T>(string name) where T : DialogView
	{
		// The prefix matches DialogManager.CreateDialog, which loads "Dialogs/" plus the name
		// through Resources.Load and then asks for component T. A caller must therefore request
		// this same type for this name.
		Host.Asset("Dialogs/" + name, Host.Prefab<T>(name).gameObject);
	}

	/// <summary>
	/// A background is a sprite object with an AudioSource added, returned as its GameObject for
	/// Host.Asset.
	/// </summary>
	static GameObject Background(string name, string sprite)
	{
		var bg = Host.Prefab<tk2dSprite>(name);
		bg.SetSprite(sprite);
		bg.gameObject.AddComponent<AudioSource>();
		return bg.gameObject;
	}

	/// <summary>
	/// Builds one machine's GameLogic prefab, named name plus "Machine". It fills the screens in
	/// the setup delegate and hangs the feature transition dialogs under the background.
	/// </summary>
	static GameObject Machine(string name)
	{
		GameLogic logic = Host.Prefab<GameLogic>(name + "Machine", g =>
		{
			// The main and free spin slots get the same machine name and the same local offset of
			// -150 on x; only the free spin slot has AutoSpin set.
			g.MainSlot = Host.Create<SlotMachineView>("MainSlot", g.transform, v => { v.MachineName = name; v.transform.localPosition = new Vector3(-150, 0, 0); });
			g.FreeSpinSlot = Host.Create<SlotMachineView>("FreeSpinSlot", g.transform, v => { v.MachineName = name; v.AutoSpin = true; v.transform.localPosition = new Vector3(-150, 0, 0); });
			g.Bonus = Host.Create<PickRandomBonusView>("Bonus", g.transform);
			g.Progressive = Host.Create<PickRandomBonusView>("Progressive", g.transform);
			// Screens holds the main slot, free spin slot and bonus at indices 0 to 2 and the
			// progressive at index 4; index 3 is left null.
			g.Screens = new ScreenBehavior[] { g.MainSlot, g.FreeSpinSlot, g.Bonus, null, g.Progressive };
		}, "UI", "HelpDialog", "DoubleOrNothing", "DoubleOrNothingPrefab", "ReelPrefab");
		// The free spin slot starts inactive, so only the main slot shows at first.
		logic.FreeSpinSlot.gameObject.SetActive(false);
		// the features' transition dialogs, which the background shows
		foreach (TransitionDialog dialog in new TransitionDialog[] { Host.Prefab<TouchToBeginTransitionDialog>("TouchToBegin"), Host.Prefab<PickRewardTransitionDialog>("PickReward") })
		{
			// Passing false keeps each dialog's local position, rotation and scale when it is
			// reparented under the background.
			dialog.transform.SetParent(logic.Background.transform, false);
			// The dialogs start hidden; BGManager.ShowTransition activates the one it is given.
			dialog.gameObject.SetActive(false);
		}
		return logic.gameObject;
	}

	/// <summary>
	/// Shorthand for Host.Create with the parent's transform as parent.
	/// </summary>
	static T Child<T>(Component parent, string name) where T : Component
	{
		return Host.Create<T>(name, parent.transform);
	}

	/// <summary>
	/// Deactivates the GameObject of each component given, so any component of an object, such as
	/// its transform, stands for the whole object.
	/// </summary>
	static void Hide(params Component[] parts)
	{
		foreach (Component c in parts) c.gameObject.SetActive(false);
	}

	static void PreLobby()
	{
		// The camera and bar are created first so the delegate can hand them to PreLobbyLogic.
		Camera cam = Host.Create<Camera>("LoadCam");
		LoadingBar bar = Host.Create<LoadingBar>("ProgressBar");
		Host.Create<PreLobbyLogic>("PreLobby", null, p => { p.LoadCam = cam; p.ProgressBar = bar; });
	}

	// The UI lives under the persisted root; its slot HUD sits under its camera, which the lobby turns off.
	static void PersistedElements()
	{
		UILogic ui = Host.Create<UILogic>("UI", null, u =>
		{
			u.AchievementsDialog = Host.Prefab<AchievementDialog>("AchievementDialog");
			u.AchievementInfoDialog = Host.Prefab<AchievementInfoDialog>("AchievementInfoDialog");
		}, "ProgressiveBetDialog", "QuestDialog", "GenericTextDialog");
		// The loop moves children other than the camera, dialog layer, modal background and flip
		// camera under the camera.
		foreach (Transform part in ui.transform)
			if (part != ui.Camera.transform && part != ui.DialogLayer.transform && part != ui.ModalBG.transform && part != ui.FlipCamera.transform)
				part.SetParent(ui.Camera.transform, false);
		Child<tk2dTextMesh>(ui.FreeSpinSummaryDialog.transform, "SummaryText");
		ui.BetReminderAmount.transform.SetParent(ui.BetReminderDialog.transform, false);
		ui.SpinButtonArt.SetSprite("ui_button_no_chrome_green");
		// The three jackpot labels and both toasters go under ProgressiveUI, which is hidden
		// below, so showing or hiding ProgressiveUI carries them along.
		foreach (Component jackpot in new Component[] { ui.MiniJackpot, ui.MajorJackpot, ui.GrandJackpot, ui.GreenProgressiveToaster.transform, ui.RedProgressiveToaster.transform })
			jackpot.transform.SetParent(ui.ProgressiveUI.transform, false);
		// The achievement button and the fire, water and lightning texts are grouped under
		// AchievementUI.
		foreach (Component part in new Component[] { ui.AchievementButton, ui.FireText, ui.WaterText, ui.LightningText })
			part.transform.SetParent(ui.AchievementUI.transform, false);
		ui.RedProgressiveToasterBetText.transform.SetParent(ui.RedProgressiveToaster.transform, false);
		Child<tk2dTextMesh>(ui.GreenProgressiveToaster.transform, "Label").text = "Jackpot bet!";
		ui.TournamentWindow.PlaceText.transform.SetParent(ui.TournamentWindow.Window.transform, false);
		ui.AchievementsDialog.TrialPrefab.gameObject.AddComponent<tk2dTextMesh>();
		ui.AchievementsDialog.LockedText.transform.SetParent(ui.AchievementsDialog.LockedDialog.transform, false);
		Child<tk2dUIItem>(ui.AchievementUI.transform, "HelpTrigger");
		ui.BoardWinDisplay.gameObject.AddComponent<Renderer>();
		// Clicking the transition dialog object calls UITransitionConfirm.
		ui.TransitionDialog.AddComponent<tk2dUIItem>().OnClick += ui.UITransitionConfirm;
		// The modal prefab is a sprite under the camera, hidden below with the rest.
		ui.ModalPrefab = Child<tk2dSprite>(ui.Camera, "ModalPrefab").gameObject;
		// Both machine level parts go under their holder, which is hidden below.
		ui.MachineLevelPlayerXPUI.transform.SetParent(ui.MachineLevelUIHolder.transform, false);
		ui.MachineLevelUI.transform.SetParent(ui.MachineLevelUIHolder.transform, false);
		tk2dUIItem spin = Child<tk2dUIItem>(ui.Camera, "SpinButton");
		tk2dUIItem menu = Child<tk2dUIItem>(ui.Camera, "MenuButton");
		tk2dUIItem quests = Child<tk2dUIItem>(ui.Camera, "QuestsButton");
		// Unlike the other buttons, the spin button is wired on press and release rather than on
		// click.
		spin.OnDown += ui.UISpin_Down;
		spin.OnUp += ui.UISpin_Up;
		ui.BetAddButton.OnClick += ui.UIAddBet;
		ui.BetSubtractButton.OnClick += ui.UISubBet;
		menu.OnClick += ui.UIMenu;
		quests.OnClick += ui.UIQuests;
		// SlotUI lists the three buttons made here.
		ui.SlotUI = new[] { spin.gameObject, menu.gameObject, quests.gameObject };
		// Every entry is a component whose GameObject Hide turns off, so these all start hidden.
		Hide(ui.ModalBG.transform, ui.TransitionDialog.transform, ui.FreeSpinSummaryDialog.transform, ui.BigWin, ui.BetReminderDialog.transform,
			ui.HelpDialog, ui.RateAppFlow, ui.GreenProgressiveToaster.transform, ui.RedProgressiveToaster.transform, ui.FreeSpinButtonText, ui.AutoSpinTextObject.transform,
			ui.WatchToEarnButton, ui.ModalPrefab.transform, ui.MachineLevelUIHolder.transform, ui.ProgressiveUI.transform);

		var persisted = Host.Create<PersistedLogicManager>("Persisted", null, p => p.UI = ui);
		persisted.gameObject.AddComponent<PersistenceSceneLogic>();
		// The UI is reparented under the persisted root only after all its parts are arranged and
		// hidden.
		ui.transform.SetParent(persisted.transform, false);
	}

	static void Lobby()
	{
		// Created before the lobby so the lobby's delegate can assign it.
		LoadTarget target = Host.Create<LoadTarget>("LoadTarget");
		LobbyLogic lobby = Host.Create<LobbyLogic>("Lobby", null, l =>
		{
			l.LoadTarget = target;
			l.NextLobbyButton = LobbyButton("NextLobbyButton");
			l.LastLobbyButton = LobbyButton("LastLobbyButton");
		});
		// The collect, high-roller and mute buttons each get gray chrome art as a child.
		foreach (tk2dUIItem button in new[] { lobby.CollectButton, lobby.HighRollerButton, lobby.MuteButton })
			Child<tk2dSlicedSprite>(button, "Art").SetSprite("ui_button_chrome_gray");
		// The collect and watch buttons each get a Time text child.
		foreach (tk2dUIItem button in new[] { lobby.CollectButton, lobby.WatchButton })
			Child<tk2dTextMesh>(button, "Time");
		Child<tk2dTextMesh>(lobby.NextBonusInText.transform, "Label").text = "Next bonus in";
		Child<tk2dTextMesh>(lobby.CollectText.transform, "Label").text = "Collect";
		Child<tk2dTextMesh>(lobby.BonusText.transform, "Label").text = "Daily Bonus!";
		Child<tk2dSprite>(lobby.MapBG.transform, "Sky").SetSprite("map_sky");
		lobby.MapCardPrefab.Background.SetSprite("card_frame");
		lobby.MapCardPrefab.ProgressiveBackground.AddComponent<tk2dSprite>().SetSprite("card_progressive");
		// Both mute sprites sit under the mute button.
		lobby.MuteOnSprite.transform.SetParent(lobby.MuteButton.transform, false);
		lobby.MuteOffSprite.transform.SetParent(lobby.MuteButton.transform, false);
		lobby.SaleTimer.transform.SetParent(lobby.SaleButton.transform, false);
		lobby.CrossPromoSprite.gameObject.AddComponent<tk2dSprite>();
		// These lobby parts start hidden, as does the card prefab's download bar.
		Hide(lobby.CrossPromoSprite, lobby.WatchButton, lobby.ModalBG.transform, lobby.MFSDialog, lobby.GiftInbox, lobby.LoginDialog, lobby.ModNotif);
		Hide(lobby.MapCardPrefab.DownloadBar);
	}

	/// <summary>
	/// Makes a lobby navigation button prefab that carries a hidden progress bar, whose Bar child
	/// uses the progress bar sprite.
	/// </summary>
	static tk2dUIItem LobbyButton(string name)
	{
		var button = Host.Prefab<tk2dUIItem>(name);
		var bar = Child<tk2dUIProgressBar>(button, "ProgressBar");
		Child<tk2dSprite>(bar, "Bar").SetSprite("ui_progress_bar");
		Hide(bar);
		return button;
	}

	static void Slot()
	{
		// The slot scene holds only a SlotLoader, which is given the double or nothing and help
		// prefabs.
		Host.Create<SlotLoader>("SlotLoader", null, s =>
		{
			s.DoubleOrNothingPrefab = Host.Prefab<DoubleOrNothingView>("DoubleOrNothing");
			s.HelpPrefab = Host.Prefab<HelpDialog>("HelpDialog");
		});
	}
}
