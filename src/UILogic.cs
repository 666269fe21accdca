/*
 * Drives the slot machine's HUD and its dialogs. Button presses are relayed out as events, and
 * credit, win and bet displays are animated with HOTween through the Credits, Win and Bet setters.
 * Dialogs open through the DialogManager that Start creates, so dialog methods depend on Start
 * having run first. Completed quests wait in a queue and are shown one at a time, only while no
 * other dialog is current. The Modal property controls the shared modal background, and coroutines
 * time the bet reminder and when the screen may sleep again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using DeathmatchSlots;
using Assets.SlotMachineLogic;

/// <summary>
/// Start dereferences FlipCamera, BigWin, RateAppFlow, the three HUD buttons and the three jackpot
/// texts without null checks, so all of them must be assigned in the inspector.
/// </summary>
public class UILogic : MonoBehaviour {
	public event Action OnShakeScreen;				
	public event Action OnDisplayingHelp;			
	public event Action<float> OnMusicPlayed;		
	public event Action OnDoubleOrNothing;			// when doubleornothing button triggers
	/// <summary>
	/// Raised when a quest-complete close opens no further quest dialog, and when the rate-app flow
	/// closes while HasDialogBlock is false.
	/// </summary>
	public event Action OnDialogBlockComplete;	// when user finishes recent dialog, such as daily quest, or rateapp
	public event Action OnQuestCompleteDialogOpen;	// when the quest complete dialog is opening 
	/// <summary>
	/// Also raised with a null message after a quest reward, so handlers must accept null.
	/// </summary>
	public event Action<string> OnRewardRedeemed;	// when the user has redeemed a mod running the logic mod in the machine 
	public event Action OnUIMenuClicked;
	public event Action OnUIQuestsClicked;
	public event Action OnUISpin_Down;
	public event Action OnUISpin_Up;
	public event Action OnUISpin;
	public event Action OnUIAddBet;
	public event Action OnUISubBet;
	public event Action OnUITransitionConfirm;
	/// <summary>
	/// Raised by Escape in Update, the menu's map action, the level-up spin dialog's wheel button,
	/// and a level-up that finds no bundle for the new level.
	/// </summary>
	public event EventHandler OnGotoLobby;
	public event Action OnSoundSettingsChanged;
	public event Action OnTournamentSettingsChanged;
	public event Action OnLevelUpDialogClosed;
	/// <summary>
	/// Arguments are a machine name or id, a load type and a flag; the high-roller unlock passes
	/// "Local" and true, and a level-up passes the bundle's load type and false.
	/// </summary>
	public event Action<string, string, bool> OnJumpToMachine;


	public GameObject[] SlotUI;
	public GameObject ModalBG;
	public tk2dUIItem DoubleOrNothingButton;
	public tk2dUIItem WatchToEarnButton;
	public tk2dTextMesh CreditDisplay;
	public tk2dTextMesh BetDisplay;
	public tk2dTextMesh WinDisplay;
	public tk2dTextMesh NotifDisplay;
	public tk2dTextMesh LargeNotifDisplay;
	public tk2dTextMesh BoardWinDisplay;
	public tk2dFontData BigWinFont;
	public tk2dFontData NormalWinFont;
	public GameObject TransitionDialog;
	public GenericTextDialog GenericTextDialog;
	public GameObject FreeSpinSummaryDialog;
	public BigWin BigWin;
	public GameObject BetReminderDialog;
	public tk2dTextMesh BetReminderAmount;
	public HelpDialog HelpDialog;
	public RateAppFlow RateAppFlow;
	public QuestDialog QuestDialog;	
	public VIPMemberDialog VIPMemberDialogPrefab;
	public VIPPurchaseDialog VIPPurchaseDialogPrefab;
	public ProgressiveBetDialog ProgressiveBetDialog;
	public AchievementDialog AchievementsDialog;
	public AchievementInfoDialog AchievementInfoDialog;
	public tk2dSprite MachineHUD;
	public tk2dUIItem AchievementButton;
	public tk2dTextMesh FireText;
	public tk2dTextMesh WaterText;
	public tk2dTextMesh LightningText;
	public GameObject AchievementUI;
	public tk2dTextMesh MiniJackpot;
	public tk2dTextMesh MajorJackpot;
	public tk2dTextMesh GrandJackpot;
	public GameObject ProgressiveUI;
	public GameObject GreenProgressiveToaster;
	public GameObject RedProgressiveToaster;
	public tk2dTextMesh RedProgressiveToasterBetText;
	/// <summary>
	/// Gates ShowProgressiveUI and both jackpot tint methods; the misspelled name is the one other
	/// code must use.
	/// </summary>
	public bool IsProgessiveEnabled = false;
	/// <summary>
	/// These three colors are overwritten in Start with the jackpot texts' own colors, so
	/// SetProgressiveUIColored can restore them after SetProgressiveUIRed.
	/// </summary>
	public Color MiniJackpotColor;
	public Color MajorJackpotColor;
	public Color GrandJackpotColor;
	public TournamentWindow TournamentWindow;
	public GameObject MachineLevelUIHolder;
	public DooberEmitter MachineCreditEmitter;
	public FlyupText FlyupTextPrefab;
	public LevelUI LevelUI;
	public LevelUI MachineLevelPlayerXPUI;
	public MachineLevelUI MachineLevelUI;
	
	public DooberEmitter SpinDooberEmitter;
	public tk2dSlicedSprite SpinButtonArt;
	public tk2dTextMesh FreeSpinButtonText;
	public GameObject SpinTextObject;
	public GameObject AutoSpinTextObject;
	public tk2dUIItem SaleHUDButton;
	public tk2dUIItem BetAddButton;
	public tk2dUIItem BetSubtractButton;

	public Camera FlipCamera;
	public Camera Camera;
	public Shader FlashingShader;
	public Shader NormalShader;

	/// <summary>
	/// Set only by EnableMachineLevelUI and never cleared here; once true, UpdateExp writes to
	/// MachineLevelPlayerXPUI instead of LevelUI.
	/// </summary>
	private bool ShowMachineLevelUI;

	public ToasterView ToasterPrefab;
	public ToasterView SlicedToasterPrefab;
	public VIPToasterView VIPToasterPrefab;
	/// <summary>
	/// Stays null when ToasterPrefab is unassigned, and every Show*Toaster method then returns
	/// without queuing.
	/// </summary>
	public ToasterManager Toaster { get; private set; }

	/// <summary>
	/// Speed-based tween on the Credits property; UpdateCredits kills it before starting another,
	/// and ClearForSpin forces it to finish.
	/// </summary>
	private Tweener CreditTween;
	/// <summary>
	/// Short scale pulse on WinDisplay; it is replaced on every UpdateWin call that leaves a
	/// nonzero win.
	/// </summary>
	private Sequence WinTween;
	private Sequence BigWinTween;

	public DialogManager DialogManager;
	public GameObject DialogLayer;
	public GameObject ModalPrefab;
	
	private double credits;
	private double win;
	private ModalMode modal;

	/// <summary>
	/// First-in, first-out list of achievements still waiting for a completion dialog; it is
	/// public, so outside code can also see or change it.
	/// </summary>
	public List<Achievement> QuestCompletionDialogQueue;

	void Start() {
		FlipCamera.transparencySortMode = TransparencySortMode.Orthographic;
		FlipCamera.gameObject.SetActive(false);

		BigWin.OnShakeScreen += BigWinShake;
		BigWin.OnMusicPlayed += BigWin_OnMusicPlayed;

		RateAppFlow.OnClose += RateAppFlow_OnClose;
		RateAppFlow.OnCreditUpdate += RateAppFlow_OnCreditUpdate;

		QuestCompletionDialogQueue = new List<Achievement>();
		UserManager.Instance.QuestComplete += Instance_QuestComplete;

		DoubleOrNothingButton.OnClick += DoubleOrNothingButton_OnClick;
		SaleHUDButton.OnClick += SaleHUDButton_OnClick;
		WatchToEarnButton.OnClick += WatchToEarnButton_OnClick;
		
		// Blocked hides ModalBG just as Off does, but it stays a separate state that callers can
		// test.
		Modal = ModalMode.Blocked;

		if (ToasterPrefab != null) {
			Toaster = new ToasterManager(ToasterPrefab);
		}

		// Replaces any inspector value, so dialogs can only be opened after Start has run.
		DialogManager = new DialogManager(this);

		// Captures the inspector colors before any red tint is applied.
		MiniJackpotColor = MiniJackpot.color;
		MajorJackpotColor = MajorJackpot.color;
		GrandJackpotColor = GrandJackpot.color;
	}

	/// <summary>
	/// Rolls the credit meter up to the user's saved total and plays the roll-up clip alongside it.
	/// </summary>
	public void RedeemedCreditsDialog_OnClose() {
		UpdateCredits(UserManager.Instance.User.Credits);
		SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditsRollUp") as AudioClip, 1.0f, 0, -1.0f);
	}

	private void WatchToEarnButton_OnClick() {
		WatchToEarnDialog dialog = DialogManager.CreateDialog<WatchToEarnDialog>("WatchToEarnDialog");
		dialog.Init("megabet", true);

		DialogManager.Queue(dialog, false);
		ToggleWatchToEarn(false);
	}

	private void SaleHUDButton_OnClick() {
		if (SaleManager.Instance.ActiveSale != null) ShowSaleDialog();
	}

	private void DoubleOrNothingButton_OnClick() {
		if (OnDoubleOrNothing != null) OnDoubleOrNothing();
	}

	public void ToggleDoubleOrNothing(bool visible) {
		DoubleOrNothingButton.gameObject.SetActive(visible);
	}

	/// <summary>
	/// Hiding always applies. Showing applies only while a full-screen ad is ready; otherwise the
	/// button keeps its current state.
	/// </summary>
	public void ToggleWatchToEarn(bool visible) {
		if (!visible || AdManager.Instance.HasFullScreenAdReady) WatchToEarnButton.gameObject.SetActive(visible);
	}

	/// <summary>
	/// Brings both meters up to the user's totals after the quest reward has been granted
	/// elsewhere.
	/// </summary>
	private void QuestCompleteDialog_OnReward() {
		UpdateCredits(UserManager.Instance.User.Credits);
		UpdateExp(UserManager.Instance.User.Exp);

		if (OnRewardRedeemed != null) OnRewardRedeemed(null);
	}

	/// <summary>
	/// Tries to open the next queued quest first. If nothing opens, either because the queue is
	/// empty or because another dialog is still current, Modal is set to Off and the block is
	/// reported complete.
	/// </summary>
	private void QuestCompleteDialog_OnClose() {
		
		Debug.Log("Quest complete close");

		if (!PumpQuestCompletionDialogQueue())
		{
			Modal = ModalMode.Off;

			if (OnDialogBlockComplete != null)
			{
				OnDialogBlockComplete();
			}
		}
	}

	/// <summary>
	/// True while any quest is still queued or the DialogManager reports any current dialog; this
	/// is what RateAppFlow_OnClose checks before signalling.
	/// </summary>
	public bool HasDialogBlock()
	{
		if (QuestCompletionDialogQueue.Count > 0 ||
			DialogManager.GetCurrentDialogs().Count > 0)
			return true;
		
		return false;
	}

	/// <summary>
	/// An achievement already in the queue is not added twice. If another dialog is showing, the
	/// pump opens nothing and the entry waits for a later close to pump it.
	/// </summary>
	private void Instance_QuestComplete(Achievement obj)
	{
		Debug.Log("QUEsT COMPLETE");
		// add quest to show to queue
		if (!QuestCompletionDialogQueue.Contains(obj))
			QuestCompletionDialogQueue.Add(obj);

		PumpQuestCompletionDialogQueue();
	}

	/// <summary>
	/// Opens only the head of the queue, and only when no dialog is current, then returns true. For
	/// example, with queue [A, B] and no dialogs, A opens, the queue becomes [B] and the result is
	/// true; B waits until A's close handler pumps again.
	/// </summary>
	public bool PumpQuestCompletionDialogQueue()
	{
		if (DialogManager.GetCurrentDialogs().Count == 0 && QuestCompletionDialogQueue.Count > 0)
		{
			Debug.Log("Quest complete open");
			QuestCompleteDialog d = DialogManager.CreateDialog<QuestCompleteDialog>("QuestCompleteDialog");
			d.Init(QuestCompletionDialogQueue[0]);
			d.OnClose += QuestCompleteDialog_OnClose;
			d.OnReward += QuestCompleteDialog_OnReward;

			DialogManager.Queue(d, false);

			// Removed after Init has read index 0, so the dialog gets the head entry before the
			// list shifts.
			QuestCompletionDialogQueue.RemoveAt(0);
			
			if (OnQuestCompleteDialogOpen != null)
				OnQuestCompleteDialogOpen();

			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Does nothing if the holder is unassigned. MachineLevelUI itself is used without a check, so
	/// it must be assigned whenever the holder is.
	/// </summary>
	public void EnableMachineLevelUI(int rarity)
	{
		// if the holder is not set, return
		if (MachineLevelUIHolder == null) return;

		MachineLevelUI.Rarity = rarity;
		
		ShowMachineLevelUI = true;
		MachineLevelUIHolder.SetActive(true);
		LevelUI.gameObject.SetActive(false);
		
		// change the HUD sprite
		MachineHUD.SetSprite("ui_highroller_reel_bg");
	}

	public void AdjustForAspectRatio(bool tablet) {
	}

	/// <summary>
	/// Re-checking achievements can raise QuestComplete, which queues and may immediately open
	/// completion dialogs.
	/// </summary>
	private void QuestDialog_OnClose() {
		UserManager.Instance.CheckForCompletedAchievements();
	}

	private void Instance_OnRewardLink(string rewardID) {
		StartCoroutine(RedeemReward(rewardID));
	}

	/// <summary>
	/// Downloads REMOTE_GAME_BASE + "/Rewards/" + rewardID + ".bytes" and builds a UserMod from the
	/// bytes. The mod is then run against the current user. A network error or a failed execution
	/// ends the coroutine silently, with no credit update and no event.
	/// </summary>
	public IEnumerator RedeemReward(string rewardID) {
		WWW usermodwww = new WWW(PlatformConstants.REMOTE_GAME_BASE + "/Rewards/" + rewardID + ".bytes");
		yield return usermodwww;
		if (String.IsNullOrEmpty(usermodwww.error)) {
			Stream s = new MemoryStream(usermodwww.bytes);

			UserMod userMod = new UserMod(s);
			if (userMod.TryExecuteMod(UserManager.Instance.User)) {
				// Logged only after the mod has run successfully, with the mod's own version
				// attached.
				StatsManager.Instance.LogEvent("Reward_Executed", new Dictionary<string, object>{
					{"Version", userMod.Version}
				});
				
				UpdateCredits(UserManager.Instance.User.Credits);

				if (OnRewardRedeemed != null)
					OnRewardRedeemed(userMod.Message);
			}
		}
		yield return null;
	}

	private void RateAppFlow_OnCreditUpdate() {
		UpdateCredits(UserManager.Instance.User.Credits);
	}
	
	/// <summary>
	/// Escape only works while UIAdjustmentsAllowed is true, and the user is saved before the lobby
	/// event fires. Toaster.Update is called every frame, and the toaster queue advances only
	/// through it.
	/// </summary>
	void Update() {
		// allow users to escape out of the machines if on major windows use ESC key
		if (UIAdjustmentsAllowed && Input.GetKeyDown(KeyCode.Escape)) {
			UserManager.Instance.Save(true);

			if (OnGotoLobby != null) OnGotoLobby(this, EventArgs.Empty);
		}

		if (Toaster != null) Toaster.Update();		
	}
	
	/// <summary>
	/// Only the UserManager subscription is removed, because that singleton would otherwise keep
	/// calling Instance_QuestComplete on a destroyed component.
	/// </summary>
	void OnDestroy() {
		UserManager.Instance.QuestComplete -= Instance_QuestComplete;
	}

	private void BigWin_OnMusicPlayed(float delay) {
		if (OnMusicPlayed != null) OnMusicPlayed(delay);
	}
	
	public void BigWinShake() {
		if (OnShakeScreen != null) OnShakeScreen();
	}
	#region UI Actions
	/// <summary>
	/// Shows every SlotUI object, then shows the progressive UI only if IsProgessiveEnabled is
	/// true.
	/// </summary>
	public void ActivateUI() {		
		foreach(GameObject button in SlotUI) {
			button.SetActive(true);
		}	

		ShowProgressiveUI();
	}

	public void DeactivateUI() {
		foreach(GameObject button in SlotUI) {
			button.SetActive(false);
		}	
		HideProgressiveUI();
	}

	/// <summary>
	/// Uses the same UIAdjustmentsAllowed gate as Escape; UIQuests has no such gate.
	/// </summary>
	public void UIMenu() {
        if (UIAdjustmentsAllowed && OnUIMenuClicked != null) OnUIMenuClicked();
	}

	/// <summary>
	/// Raises the event before building the dialog. Closing the dialog re-checks achievements
	/// through QuestDialog_OnClose.
	/// </summary>
	public void UIQuests() {
		if (OnUIQuestsClicked != null) OnUIQuestsClicked();

		QuestDialog dialog = DialogManager.CreateDialog<QuestDialog>("QuestsDialog");
		dialog.Refresh();
		dialog.OpenInit();
		dialog.OnClose += QuestDialog_OnClose;

		DialogManager.Queue(dialog, false);
	}

	/// <summary>
	/// The spin, bet and transition relays below only forward button messages, and each does
	/// nothing when no one has subscribed.
	/// </summary>
	public void UISpin_Down() {
		if (OnUISpin_Down != null) OnUISpin_Down();
	}

	public void UISpin_Up() {
		if (OnUISpin_Up != null) OnUISpin_Up();
	}

	public void UISpin() {
		if (OnUISpin != null) OnUISpin();
	}

	public void UIAddBet() {
		if (OnUIAddBet != null) OnUIAddBet();
	}

	public void UISubBet() {
		if (OnUISubBet != null) OnUISubBet();
	}

	public void UITransitionConfirm() {
		if (OnUITransitionConfirm != null) OnUITransitionConfirm();
	}

    /// <summary>
    /// Returns the dialog so callers can attach their own handlers; source defaults to "lobby".
    /// </summary>
    public MenuDialog OpenMenu(string source = "lobby")
	{
		MenuDialog dialog = DialogManager.CreateDialog<MenuDialog>("MenuDialog");
		dialog.Init(source);

		DialogManager.Queue(dialog, false);
		dialog.OnClick += MenuDialog_OnClick;
		dialog.OnSoundSettingsChanged += NotifySoundSettingsChanged;
		dialog.OnTournamentSettingsChanged += NotifyTournamentSettings;

		return dialog;
	}

	/// <summary>
	/// Close clears the modal and Map leaves for the lobby. Help activates HelpDialog directly
	/// rather than queuing it. Support asks for confirmation, showing the user id, before the email
	/// is invoked. Any other action is ignored.
	/// </summary>
	private	void MenuDialog_OnClick (object sender, MenuEventArgs e)
	{
		switch (e.ClickAction) {
			case ClickAction.Close:
				Modal = ModalMode.Off;
				break;
			case ClickAction.Map:
				StatsManager.Instance.QuickEvent("UI_Menu_ReturnToMap");
				if (OnGotoLobby != null) OnGotoLobby(this, EventArgs.Empty);
				break;
			case ClickAction.Purchase:
				ShowPurchaseDialog("menu");
				break;
			case ClickAction.Help:
				StatsManager.Instance.QuickEvent("UI_Menu_Help");
				HelpDialog.gameObject.SetActive(true);
				if (OnDisplayingHelp != null) OnDisplayingHelp();
				break;
			case ClickAction.Support:
				GenericDialog dialog = DialogManager.CreateDialog<GenericDialog>("GenericDialog");
				dialog.Init("Press OK to send a support email.\nSupport id: " + UserManager.Instance.User.UserID, () => {
					StatsManager.Instance.QuickEvent("UI_Menu_Support", true);
					UserManager.Instance.InvokeSupportEmail("Menu", null);
				}, true);

				DialogManager.Queue(dialog, false);
				break;
		}
	}
	#endregion

	/// <summary>
	/// Checked in priority order: an active sale wins, then the VIP purchase dialog if CanShow
	/// allows it, then the standard purchase dialog. source never reaches the sale dialog.
	/// </summary>
	public void ShowPurchaseDialog(string source){
		if (SaleManager.Instance.ActiveSale != null) ShowSaleDialog();
		else if (VIPPurchaseDialog.CanShow()) ShowVIPPurchaseDialog(source);
		else {
			PurchaseDialog dialog = DialogManager.CreateDialog<PurchaseDialog>("PurchaseDialogContainer");
			dialog.Setup(source, false);
			dialog.OnPurchaseComplete += PurchaseDialog_OnPurchaseComplete;
			dialog.OnClose += PurchaseDialog_OnClose;
			DialogManager.Queue(dialog, false);
		}
	}
	
	public void NotifySoundSettingsChanged()
	{
		if (OnSoundSettingsChanged != null)
			OnSoundSettingsChanged();
	}

	private void NotifyTournamentSettings()
	{
		if (OnTournamentSettingsChanged != null)
			OnTournamentSettingsChanged();

	}
	#region UI Setters
	
	/// <summary>
	/// Rolls the meter at one bet per second, but never for longer than 10 seconds. For example,
	/// going from 1000 to 5000 credits with a bet of 100 gives time = 40, so the speed becomes 4000
	/// / 10 = 400 per second. With a bet of 1000, time = 4 and the speed stays at 1000 per second.
	/// </summary>
	public void UpdateCredits(double value,bool instant = false) {
		if (CreditTween != null) {
			CreditTween.Kill();
			CreditTween = null;
		}

		// find time
		double amount = UserManager.Instance.User.BetAmount;	
		
		double diff = (value - Credits);
		// With a zero bet, any gain makes time infinite, so the 10-second cap sets the speed.
		double time = diff / amount;
		
		if (time > 10) {
			amount = diff / 10f;
		}
		
		// Losses and instant updates jump straight to the value; only gains are animated.
		if (value < Credits || instant) {
			Credits = value;
		} else {
			// HOTween finds the property by the string "Credits" and SpeedBased reads the float as
			// units per second, so renaming the property silently breaks the roll.
			CreditTween = 
				HOTween.To(
					this, 
					(float)amount, 
					new TweenParms().Prop("Credits", 
					new PlugDouble(value)).SpeedBased()
				);
		}
	}

	/// <summary>
	/// When delta is true the value is added to the current win; otherwise it replaces it. The
	/// scale pulse (up to 1.2, then back to 1, 0.15 s each) only plays for a nonzero result.
	/// </summary>
	public void UpdateWin(double value, bool delta = false, bool instant = false) {
		if (WinTween != null) WinTween.Kill();
		
		if (!delta) Win = value;
		else Win += value;

		if (Win != 0d) {
			WinTween = new Sequence();
			WinTween.Append(HOTween.To(WinDisplay.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f)).Ease(EaseType.Linear)));
			WinTween.Append(HOTween.To(WinDisplay.transform, 0.15f, new TweenParms().Prop("localScale", new Vector3(1,1,1)).Ease(EaseType.Linear)));
			WinTween.Play();
		}
	}

	/// <summary>
	/// Flies a hidden clone of BoardWinDisplay into the win meter. pauseTime reserves time for the
	/// fixed steps. For example, time = 3 without scrolling gives 3 - (0.5 + 0.2 + 1) = 1.3 s. With
	/// scrolling the start delay is 0 and the fixed part is 1.2 s. A time below the fixed part
	/// makes pauseTime negative.
	/// </summary>
	public void ShowBoardWin(double value, float time, bool delta, bool scrolling, bool bigwinmode) {
		tk2dTextMesh boardWinInstance = GameObject.Instantiate(BoardWinDisplay);
		boardWinInstance.transform.position = BoardWinDisplay.transform.position;
		boardWinInstance.gameObject.SetActive(false);

		float scrollStartTime = 0.5f;
		if (scrolling) {
			scrollStartTime = 0f;
		}
		
		float pauseTime = time - (scrollStartTime + 0.2f + 1f);
		
		double displayValue = value;
		// The clone starts at 0 and counts up, using pauseTime as computed before bigwinmode adds
		// its extra 0.5 s hold.
		if (scrolling) {
			NumberTweenScript num = boardWinInstance.gameObject.AddComponent<NumberTweenScript>();
			num.Tween(0, value, pauseTime, null, scrollStartTime);
			displayValue = 0;
		}
		

		boardWinInstance.text = Util.CreditFormat(displayValue);
		
		// In big-win mode the clone grows from 0.5 to 1 in flashing white. Otherwise it shrinks
		// from 3 to 1 with an orange-to-yellow gradient.
		if (bigwinmode) {
			pauseTime += 0.5f;
			boardWinInstance.transform.position = BoardWinDisplay.transform.parent.position + new Vector3(15f, 160f, 0f);
			boardWinInstance.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			boardWinInstance.font = BigWinFont;
			boardWinInstance.useGradient = false;
			boardWinInstance.color = Color.white;
			boardWinInstance.GetComponent<Renderer>().material.shader = FlashingShader;
		}

		else {
			boardWinInstance.transform.position = BoardWinDisplay.transform.parent.position + new Vector3(0f, 280f, 0f);
			boardWinInstance.transform.localScale = new Vector3(3f, 3f, 3f);
			boardWinInstance.font = NormalWinFont;
			boardWinInstance.useGradient = true;
			boardWinInstance.color = new Color(254/255f, 163/255f, 27/255f);
			boardWinInstance.color2 = new Color(209/255f, 199/255f, 3/255f);
			boardWinInstance.GetComponent<Renderer>().material.shader = NormalShader;
		}
		
		Sequence sequence = new Sequence();
		
		sequence.AppendInterval(scrollStartTime);
		
		sequence.AppendCallback(delegate {
			boardWinInstance.gameObject.SetActive(true);	
		});
		
		sequence.Append(
			HOTween.To(
				boardWinInstance.transform,
				0.2f,
				new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))
			)
		);
		
		sequence.AppendInterval(pauseTime);
		
		sequence.Append(
			HOTween.To(
				boardWinInstance.transform,
				0.5f,
				new TweenParms()
				.Prop("position", WinDisplay.transform.position)
				.Prop("localScale", new Vector3(0.5f, 0.5f, 0.5f))
			)
		);
		
		// The win meter changes only when the flying number lands, and it uses the original value,
		// not the displayed 0.
		sequence.AppendCallback(delegate {
			Destroy(boardWinInstance.gameObject);
			UpdateWin(value, delta);
		});
		
		sequence.Play();

	}

	/// <summary>
	/// BigWin is activated before firing so that FireBigWin runs on an active object.
	/// </summary>
	public void ShowBoardBigWin(float time, BigWinType type, Action actionOnHit) {
		BigWin.gameObject.SetActive(true);
		BigWin.FireBigWin(time, type, actionOnHit);
	}

	public void CancelBigWin() {
		if(BigWin != null)
		{
			BigWin.CancelBigWin();
		}
	}

	public void ClearLevelAnimation()
	{
		LevelUI.ClearAnimations();
	}

	/// <summary>
	/// Also moves the template BoardWinDisplay itself to local (0, 280, 0), and the clone is placed
	/// there. The text shrinks from scale 3 to 1 in 0.2 s, holds for time, and is then destroyed.
	/// </summary>
	public void ShowBoardText(string text, float time) {
		tk2dTextMesh boardWinInstance = Instantiate(BoardWinDisplay);
		boardWinInstance.transform.position = BoardWinDisplay.transform.position;
		
		BoardWinDisplay.transform.localPosition = new Vector3(0f, 280f, 0f);

		boardWinInstance.text = text;	
		boardWinInstance.Commit();
		
		boardWinInstance.transform.position = BoardWinDisplay.transform.position;
		boardWinInstance.transform.localScale = new Vector3(3f, 3f, 3f);
		
		Sequence sequence = new Sequence();
		
		sequence.AppendCallback(delegate {
			boardWinInstance.gameObject.SetActive(true);	
		});
		
		sequence.Append(
			HOTween.To(
				boardWinInstance.transform,
				0.2f,
				new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f))
			)
		);
		
		sequence.AppendInterval(time);
		
		sequence.AppendCallback(delegate {
			Destroy(boardWinInstance.gameObject);
		});
		
		sequence.Play();
	}
	
	public void UpdateNotif(string text) {
		NotifDisplay.text = text;	
		NotifDisplay.Commit();
	}

	public void SetLargeNotifLocation(float y)
	{
		var pos = LargeNotifDisplay.transform.localPosition;
		pos.y = y;
		LargeNotifDisplay.transform.localPosition = pos;
	}

	/// <summary>
	/// A null or empty string hides the large notice instead of showing a blank one.
	/// </summary>
	public void UpdateLargeNotif(string text) {
		if(string.IsNullOrEmpty(text)) {
			LargeNotifDisplay.gameObject.SetActive(false);
		}

		else {
			LargeNotifDisplay.gameObject.SetActive(true);
			LargeNotifDisplay.text = text;	
			LargeNotifDisplay.Commit();
		}
	}

	/// <summary>
	/// Writes to the machine-level XP bar once EnableMachineLevelUI has run. Without instant, the
	/// change is animated through StartAnimation.
	/// </summary>
	public void UpdateExp(double value, bool instant = false) {
		LevelUI level = LevelUI;
		if(ShowMachineLevelUI) {
			level = MachineLevelPlayerXPUI;
		}
	
		if(instant) {
			level.Exp = value;
		}
		else {
			level.StartAnimation(value, 1f);
		}
	}

	/// <summary>
	/// Silently ignored when the machine level UI is missing or inactive in the hierarchy.
	/// </summary>
	public void UpdateMachineExp(double value, bool instant = false)
	{
		if(MachineLevelUI == null || !MachineLevelUI.gameObject.activeInHierarchy) {
			return;
		}

		if(instant) {
			MachineLevelUI.Exp = value;
		}
		else {
			MachineLevelUI.StartAnimation(value, 1f);
		}
	}
	
	/// <summary>
	/// Must stay public with this name because UpdateCredits tweens it by string. At 10,000,000 or
	/// more, the scale is capped at 5. Below that, it is raised to at least 6. For example,
	/// 9,999,999 shows at scale 6 or more and 10,000,000 at 5 or less.
	/// </summary>
	public double Credits {
		get {
			return credits;
		}
		
		set {
			credits = value;
			
			CreditDisplay.text = Util.CreditFormat(credits, false, false, Util.DecimalFormat.NoDecimals);

			if (credits >= 10000000) { // 10m and up...
				if (CreditDisplay.scale.x > 5f) {
					CreditDisplay.scale = new Vector3(5f, 5f, 5f);
				}
			} else if (credits < 10000000) {
				if (CreditDisplay.scale.x < 6f)
				{
					CreditDisplay.scale = new Vector3(6f, 6f, 6f);
				}
			}
			CreditDisplay.Commit();
		}
	}
	
	/// <summary>
	/// Uses the same 10,000,000 threshold and the same scale rule as Credits, but with
	/// CreditFormat's default formatting.
	/// </summary>
	public double Win {
		get {
			return win;
		}
		
		set {
			win = value;
			WinDisplay.text = Util.CreditFormat(win);

			if (win >= 10000000) { // 10m and up...
				if (WinDisplay.scale.x > 5f)
				{
					WinDisplay.scale = new Vector3(5f, 5f, 5f);
				}
			} else if (win < 10000000) {
				if (WinDisplay.scale.x < 6f)
				{
					WinDisplay.scale = new Vector3(6f, 6f, 6f);
				}
			}

			WinDisplay.Commit();
		}
	}

	/// <summary>
	/// Rewrites the text from the stored win without changing scale or starting a pulse.
	/// </summary>
	public void FinalizeWin()
	{
		WinDisplay.text = Util.CreditFormat(win);
		WinDisplay.Commit();
	}

	/// <summary>
	/// Write-only. The scale depends on the formatted string's length: more than five characters
	/// caps it at 5, and five or fewer raises it to at least 6.
	/// </summary>
	public double Bet {
		set {
			string betstring = Util.CreditFormat(value, true, true);
			
			if (betstring.Length > 5)
			{
				if (BetDisplay.scale.x > 5f)
				{
					BetDisplay.scale = new Vector3(5f, 5f, 5f);
				}
			}
			else if (betstring.Length <= 5)
			{
				if (BetDisplay.scale.x < 6f)
				{
					BetDisplay.scale = new Vector3(6f, 6f, 6f);
				}
			}

			BetDisplay.text = betstring;
			BetDisplay.Commit();
		}
	}

	public void ShowMachineLevelUpDialog(string machineName, int machineLevel, double grantedCredits, double dailyBonusAmount)
	{
		MachineLevelUpDialog dialog = DialogManager.CreateDialog<MachineLevelUpDialog>("MachineLevelUpDialog");
		dialog.Init(machineName, machineLevel, grantedCredits, dailyBonusAmount);

		DialogManager.Queue(dialog, false);
	}
	
	/// <summary>
	/// The dialog's main action asks to jump to the unlocked machine, using config.Id with "Local"
	/// and true.
	/// </summary>
	public GenericTextDialog ShowHighRollerUnlockDialog(HighRollerConfig config)
	{
		string text = "Congratulations, you've unlocked the High Roller Machine! You can access it from the lobby.";

		return ShowGenericTextDialog(text, delegate
		{
			if (OnJumpToMachine != null) OnJumpToMachine(config.Id, "Local", true);
		});
	}

	public GenericTextDialog ShowGenericTextDialog(string text, Action actionCallback, 
		Action action2Callback = null, bool showHeader = true, bool playSound = true, bool showXButton = false)
	{
		GenericTextDialog dialog = DialogManager.CreateDialog<GenericTextDialog>("GenericTextDialog");
		dialog.Init(text, actionCallback, action2Callback, showHeader, playSound, showXButton);

		DialogManager.Queue(dialog);

		return dialog;
	}

	public SaleDialog ShowSaleDialog() {
		SaleDialog dialog = DialogManager.CreateDialog<SaleDialog>("SaleDialog");
		dialog.Initialize(PurchaseDialog_OnPurchaseComplete);
		DialogManager.Queue(dialog);

		return dialog;
	}

	/// <summary>
	/// Instantiates the prefab directly instead of going through DialogManager, and returns null
	/// when the prefab is unassigned.
	/// </summary>
	public VIPMemberDialog ShowVIPMemberDialog(bool showIntro)
	{
		if(VIPMemberDialogPrefab == null) return null;

		VIPMemberDialog dialog = Instantiate(VIPMemberDialogPrefab);
		dialog.Populate(showIntro, UserManager.Instance.User);

		return dialog;
	}

	/// <summary>
	/// Returns null when the prefab is missing and throws when no VIPConfig exists. buyPageView is
	/// logged before the dialog appears.
	/// </summary>
	public VIPPurchaseDialog ShowVIPPurchaseDialog(string source)
	{
		if(VIPPurchaseDialogPrefab == null) return null;

		var config = PlatformConstants.GetConfig<VIPConfig>();
		if(config == null)
		{
			throw new InvalidOperationException("Unable to show VIP Purchase dialog as no VIPConfig exists in PlatformConstants");
		}

		StatsManager.Instance.LogEvent("buyPageView", new Dictionary<string, object>
		                              {
			{"source", source},
			{"playerLevel", UserManager.Instance.User.Level.LevelNum.ToString()}
		});

		VIPPurchaseDialog dialog = Instantiate(VIPPurchaseDialogPrefab);
		var vipLevel = VIPUserEx.CalculateVIPTier(UserManager.Instance.User, config.Tiers);
		dialog.Populate(vipLevel, config, false);
		dialog.AnimateIn();

		// The handler is held in a variable so the close button can unsubscribe exactly this
		// delegate before destroying the dialog and clearing Modal.
		EventHandler purchaseCompleteCallback = (s, e) =>
		{
			UpdateCredits(UserManager.Instance.User.Credits);
		};
		dialog.OnPurchaseComplete += purchaseCompleteCallback;

		dialog.CloseButton.OnClick += () =>
		{
			dialog.OnPurchaseComplete -= purchaseCompleteCallback;
			Destroy(dialog.gameObject);
			Modal = ModalMode.Off;
		};

		return dialog;
	}
	
	/// <summary>
	/// An experiment value of exactly 1 selects the V2 dialog, which also receives newBet; any
	/// other value selects the original. Both versions share the same completion and new-machine
	/// handlers.
	/// </summary>
	public DialogView ShowLevelUpDialog(Level newLevel, bool hasNewBet, double newBet)
	{
		if (UserManager.Instance.GetExperiment("LevelUpDialogv2") == 1)
		{
			LevelUpV2Dialog dialog = DialogManager.CreateDialog<LevelUpV2Dialog>("LevelUpV2Dialog");
			dialog.Init(newLevel, hasNewBet, newBet);
			
			dialog.OnComplete += LevelUpDialog_OnComplete;
			dialog.OnGotoNewMachine += LevelUpDialog_OnGotoNewMachine;

			DialogManager.Queue(dialog, false);
			
			return dialog;
		}
		else // assume v1
		{
			LevelUpDialog dialog = DialogManager.CreateDialog<LevelUpDialog>("LevelUpDialog");
			dialog.Init(newLevel, hasNewBet);
			
			dialog.OnComplete += LevelUpDialog_OnComplete;
			dialog.OnGotoNewMachine += LevelUpDialog_OnGotoNewMachine;

			DialogManager.Queue(dialog, false);
			
			return dialog;
		}
	}

	public void ShowLevelUpSpinDialog(int level, int spinsGranted)
	{
		LevelUpSpinDialog dialog = DialogManager.CreateDialog<LevelUpSpinDialog>("LevelUpSpinDialog");
		dialog.Init(level, spinsGranted);
		dialog.OnGotoWheel += OnLevelUpSpinDialogLobby;
		DialogManager.Queue(dialog);
	}

	private void OnLevelUpSpinDialogLobby()
	{
		if (OnGotoLobby != null) OnGotoLobby(this, EventArgs.Empty);
	}

	/// <summary>
	/// The bet reminder appears only when the new level's DialogType is "Bet"; the closed event is
	/// raised either way.
	/// </summary>
	private void LevelUpDialog_OnComplete (object sender, EventArgs e)
	{
		if (UserManager.Instance.User.Level.DialogType == "Bet")
			ShowBetReminder();
		
		if (OnLevelUpDialogClosed != null)
			OnLevelUpDialogClosed();
	}

	/// <summary>
	/// Searches the bundle list for the user's "Bundles" experiment and takes the first bundle
	/// whose Level equals the new level number. If none matches, the user goes to the lobby
	/// instead.
	/// </summary>
	private void LevelUpDialog_OnGotoNewMachine()
	{
		BundleDescription desc = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))
			.Find(b => b.Level == UserManager.Instance.User.Level.LevelNum);

		if (desc != null)
		{
			string machineName = desc.Name;
			string loadType = desc.LoadType;
			bool reqLatest = false;
			
			// Change to new machine
			if (OnJumpToMachine != null) OnJumpToMachine(machineName, loadType, reqLatest);
		}
		else
		{
			if (OnGotoLobby != null) OnGotoLobby(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Writes into the first tk2dTextMesh child. The dialog drops from y = 400 to 0 over 0.5 s with
	/// an overshoot ease, holds for 1.75 s, and then hides.
	/// </summary>
	public void DisplayFreeSpinDialog(double amount) {
		FreeSpinSummaryDialog.SetActive(true);
		FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh>().text = "You won " + Util.CreditFormat(amount)  + " credits!";
		FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh>().Commit();

		FreeSpinSummaryDialog.transform.localPosition = new Vector3(FreeSpinSummaryDialog.transform.localPosition.x, 400, FreeSpinSummaryDialog.transform.localPosition.z);
		Sequence sequence = new Sequence();
		sequence.Append(
			HOTween.To(
				FreeSpinSummaryDialog.transform,
				0.5f,
				new TweenParms().Prop("localPosition", new Vector3(FreeSpinSummaryDialog.transform.localPosition.x, 0, FreeSpinSummaryDialog.transform.localPosition.z)).Ease(EaseType.EaseOutBack)
			)
		);

		sequence.AppendInterval(1.75f);

		sequence.AppendCallback(delegate {
			FreeSpinSummaryDialog.SetActive(false);	
		});

		sequence.Play();
	}

	/// <summary>
	/// Switches the spin button to its yellow free-spin look showing the count. It cancels any
	/// pending sleep restore and sets sleepTimeout to -1, which keeps the screen awake.
	/// </summary>
	public void ShowFreeSpinCount(int count) {
		
		SetSpinButtonArt("ui_button_no_chrome_yellow");
		FreeSpinButtonText.gameObject.SetActive(true);
		AutoSpinTextObject.SetActive(false);
		SpinTextObject.SetActive(false);
		FreeSpinButtonText.text = count.ToString();
		FreeSpinButtonText.Commit();
		
		CancelReenableSleep();
		Screen.sleepTimeout = -1;
	}

	/// <summary>
	/// While autospinning, the button turns blue and the screen stays awake. Otherwise it turns
	/// green and the system sleep setting is restored after 60 s.
	/// </summary>
	public void HideFreeSpinCount(bool autospinning = false) {
		if (autospinning)
		{
			SetSpinButtonArt("ui_button_no_chrome_blue");
			AutoSpinTextObject.SetActive(true);
			SpinTextObject.SetActive(false);
			CancelReenableSleep();
		} else {
			SetSpinButtonArt("ui_button_no_chrome_green");
			SpinTextObject.SetActive(true);
			AutoSpinTextObject.SetActive(false);
			StartReenableSleep();
		}

		FreeSpinButtonText.gameObject.SetActive(false);
	}

	public void SpinExp(int count) {
		StartCoroutine(DelayedDooberSpray (count));
	}
	
	/// <summary>
	/// Waits two end-of-frame points before emitting count doobers from the spin emitter.
	/// </summary>
	IEnumerator DelayedDooberSpray(int count)
	{
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		SpinDooberEmitter.Emit(count, 0.2f, Rect.MinMaxRect(-50, 100, 50, 40));
		yield return null;
	}

	#region Switching Modes

	/// <summary>
	/// Gates Escape and the menu button. It is never set in this class, so it stays false until a
	/// caller sets it.
	/// </summary>
	public bool UIAdjustmentsAllowed { get; set; }
	
	public void SetSpinButtonArt(string name)
	{
		SpinButtonArt.SetSprite(name);
	}

	/// <summary>
	/// Off and Blocked hide ModalBG. Dialog, UI and Machine show it at three different z depths,
	/// keeping the x and y it already had.
	/// </summary>
	public ModalMode Modal
	{
		get { return modal; }
		set {
			modal = value;

			if (modal == ModalMode.Off || modal == ModalMode.Blocked)
			{
				ModalBG.SetActive(false);
			} else {
				ModalBG.SetActive(true);
				Vector3 pos = ModalBG.transform.localPosition;
				switch (modal)
				{
					case ModalMode.Dialog:
						pos.z = -18.38f;
						break;

					case ModalMode.UI:
						pos.z = 237.137f;
						break;

					case ModalMode.Machine:
						pos.z = 998.077f;
						break;
				}

				ModalBG.transform.localPosition = pos;
			}
		}
	}
	#endregion

	#region Misc

	/// <summary>
	/// The V2 dialog is used when its config exists, and purchases there refresh credits. The older
	/// dialog sends its buy button to ShowPurchaseDialog. The voice line and ad hook fire in both
	/// cases.
	/// </summary>
	public void DisplayOutOfCreditsDialog() {
		if (Util.HasOOCv2Config()){
			OutOfCreditsDialogV2 dialog = DialogManager.CreateDialog<OutOfCreditsDialogV2>("OutOfCreditsDialogV2");
			dialog.Init(PurchaseDialog_OnPurchaseComplete);
			DialogManager.Queue(dialog, false);
		} else {
			OutOfCreditsDialog dialog = DialogManager.CreateDialog<OutOfCreditsDialog>("OutOfCreditsDialog");
			dialog.OnBuy += OutOfCreditsDialog_OnBuy;
			DialogManager.Queue(dialog, false);
		}

		SlotsAudioManager.Instance.PlaySound("VO_BuyCredits", string.Empty);
		AdManager.Instance.TriggerAdHook("sale_out_of_credits");
	}


	private void OutOfCreditsDialog_OnBuy()
	{
		ShowPurchaseDialog("ooCreditsDialog");
	}

	/// <summary>
	/// Shared by the standard, sale and V2 out-of-credits dialogs, so all of them refresh the meter
	/// the same way.
	/// </summary>
	private void PurchaseDialog_OnPurchaseComplete(object sender, EventArgs e) {
		UpdateCredits(UserManager.Instance.User.Credits);
	}

	private void PurchaseDialog_OnClose(object sender, EventArgs e) {
		Modal = ModalMode.Off;
	}
	#endregion

	private void RateAppFlow_OnClose()
	{
		if (!HasDialogBlock() && OnDialogBlockComplete != null)
		{
			OnDialogBlockComplete();
		}
	}

	/// <summary>
	/// Stopping by name and then restarting makes repeated calls reset the three-second display
	/// instead of stacking copies. The name-based stop only works because the start is also by
	/// name.
	/// </summary>
	public void ShowBetReminder()
	{
		StopCoroutine("TriggerBetReminder");
		StartCoroutine("TriggerBetReminder");
	}

	public void HideBetReminder()
	{
		StopCoroutine("TriggerBetReminder");
		if (BetReminderDialog != null)
		{
			BetReminderDialog.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the expected value from SymbolViewPool for three seconds, then hides the reminder.
	/// </summary>
	public IEnumerator TriggerBetReminder()
	{
		BetReminderAmount.text = Util.CreditFormat(SymbolViewPool.Instance.ExpValue);
		BetReminderAmount.Commit();
		BetReminderDialog.SetActive(true);
		yield return new WaitForSeconds(3.0f);
		BetReminderDialog.SetActive(false);
	}

	/// <summary>
	/// Jumps any running credit or win tween to its end, so the meters show final values before the
	/// next spin.
	/// </summary>
	public void ClearForSpin()
	{
		if (CreditTween != null && !CreditTween.isComplete) CreditTween.Complete();
		if (WinTween != null && !WinTween.isComplete) WinTween.Complete();
		
		HideBetReminder();
	}

	public void CancelReenableSleep()
	{
		StopCoroutine("ReenableSleep");
	}
	
	public void StartReenableSleep()
	{
		StopCoroutine("ReenableSleep");
		StartCoroutine("ReenableSleep");
	}
	
	/// <summary>
	/// Started and stopped by name, so renaming it breaks StartReenableSleep and
	/// CancelReenableSleep.
	/// </summary>
	private IEnumerator ReenableSleep()
	{
		yield return new WaitForSeconds(60f);
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		yield return null;
	}

	public bool TryRateAppFlow(double winMultiplier)
	{
		if (RateAppFlow.TryFire(winMultiplier))
		{
			return true;
		}

		return false;
	}

	
	public void ShowProgressiveUI() {
		if (IsProgessiveEnabled) {
			ProgressiveUI.SetActive(true);
		}
		else {
			ProgressiveUI.SetActive(false);
		}
	}

	public void HideProgressiveUI() {
		ProgressiveUI.SetActive(false);
	}

	/// <summary>
	/// Each jackpot defaults to 0 and is formatted with group separators for the current culture.
	/// </summary>
	public void UpdateProgressiveUI(string machineName) {
		User user = UserManager.Instance.User;
		MiniJackpot.text = string.Format("{0:n0}", user.GetJackpot(machineName, "MiniJackpot", 0));
		MajorJackpot.text = string.Format("{0:n0}", user.GetJackpot(machineName, "MajorJackpot", 0));
		GrandJackpot.text = string.Format("{0:n0}", user.GetJackpot(machineName, "GrandJackpot", 0));
	}

	/// <summary>
	/// Both tint methods do nothing when progressive play is disabled.
	/// </summary>
	public void SetProgressiveUIRed() {
		if (IsProgessiveEnabled) {
			MiniJackpot.color = Color.red;
			MajorJackpot.color = Color.red;
			GrandJackpot.color = Color.red;
		}
	}

	public void SetProgressiveUIColored() {
		if (IsProgessiveEnabled) {
			MiniJackpot.color = MiniJackpotColor;
			MajorJackpot.color = MajorJackpotColor;
			GrandJackpot.color = GrandJackpotColor;
		}
	}

	/// <summary>
	/// Pops the toaster from scale 0.1 to 1 in 0.25 s. The bet text is only touched when the
	/// toaster exists, but then it must be assigned.
	/// </summary>
	public void ShowRedProgressiveToaster(double minBet) {
		if (RedProgressiveToaster != null) {
			RedProgressiveToaster.SetActive(true);
			RedProgressiveToasterBetText.text = "Min Bet: " + string.Format("{0:n0}", minBet);

			RedProgressiveToaster.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

			HOTween.To(RedProgressiveToaster.transform,
				0.25f,
				new TweenParms()
					.Prop("localScale", new Vector3(1f,1f,1f))
					.Ease(EaseType.EaseOutQuad));
		}
	}

	/// <summary>
	/// Shrinks the toaster back to 0.1 first and deactivates it only from the tween's completion
	/// callback.
	/// </summary>
	public void HideRedProgressiveToaster() {
		if (RedProgressiveToaster != null) {
			HOTween.To(RedProgressiveToaster.transform,
				0.25f,
				new TweenParms()
					.Prop("localScale", new Vector3(0.1f,0.1f,0.1f))
					.Ease(EaseType.EaseInQuad)
					.OnComplete(HideRedProgressiveToasterComplete));
		}
	}

	private void HideRedProgressiveToasterComplete() {
		if (RedProgressiveToaster != null) {
			RedProgressiveToaster.SetActive(false);
		}
	}

	public void ShowGreenProgressiveToaster() {
		if (GreenProgressiveToaster != null) {
			GreenProgressiveToaster.SetActive(true);

			GreenProgressiveToaster.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

			HOTween.To(GreenProgressiveToaster.transform,
			           0.25f,
			           new TweenParms()
			           	.Prop("localScale", new Vector3(1f,1f,1f))
			           	.Ease(EaseType.EaseOutQuad));
		}
	}

	public void HideGreenProgressiveToaster() {
		if (GreenProgressiveToaster != null) {
			HOTween.To(GreenProgressiveToaster.transform,
			           0.25f,
			           new TweenParms()
			           	.Prop("localScale", new Vector3(0.1f,0.1f,0.1f))
			           	.Ease(EaseType.EaseInQuad)
			           	.OnComplete(HideGreenProgressiveToasterComplete));
		}
	}

	private void HideGreenProgressiveToasterComplete() {
		if (GreenProgressiveToaster != null) {
			GreenProgressiveToaster.SetActive(false);
		}
	}

	/// <summary>
	/// Modifies the caller's config, placing the start 170 units above the end so the toaster
	/// slides down into place.
	/// </summary>
	public void ShowTopToaster(ToasterConfig config)
	{
		if (Toaster == null || config == null) 
			return;

		config.EndPosition = new Vector3(0f, 151.1f, 297.2f);
		config.StartPosition = config.EndPosition + new Vector3(0f, 170f, 0f);
		
		Toaster.Queue(config);
	}
	
	/// <summary>
	/// Fixes the duration at 3 s, the sliced prefab, and a slide of 170 units down.
	/// </summary>
	public void ShowProgressiveToaster(ToasterConfig config) {
		if (Toaster == null || config == null) 
			return;

		config.Duration = System.TimeSpan.FromSeconds(3.0);

		config.EndPosition = new Vector3(0f, 159.1f, 297.2f);
		config.StartPosition = new Vector3(0f, 329.1f, 297.2f);
		
		config.ToasterPrefabOverride = SlicedToasterPrefab;
		
		Toaster.Queue(config);
	}
	
	/// <summary>
	/// Like the progressive toaster, but lasting 6 s with the VIP prefab. It returns the same
	/// config, or null when nothing was queued.
	/// </summary>
	public ToasterConfig ShowVIPToaster(ToasterConfig config)
	{
		if (Toaster == null || config == null) 
			return null;

		config.Duration = System.TimeSpan.FromSeconds(6.0);
		
		config.EndPosition = new Vector3(0f, 157f, 297.2f);
		config.StartPosition = new Vector3(0f, 329.1f, 297.2f);
		
		config.ToasterPrefabOverride = VIPToasterPrefab;
		
		Toaster.Queue(config);

		return config;
	}

	/// <summary>
	/// Toggles ModalPrefab, which is separate from the ModalBG object that the Modal property
	/// controls.
	/// </summary>
	public void ShowModalBG() {
		ModalPrefab.SetActive(true);
	}

	public void HideModalBG() {
		if (ModalPrefab != null)
			ModalPrefab.SetActive(false);
	}
	
	#endregion
}
