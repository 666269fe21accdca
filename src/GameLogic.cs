/*
 * Runs one slot-machine scene: it sets up the screens, the HUD and the dialogs, takes player
 * input, and moves between the main, free-spin, bonus, progressive and double-or-nothing screens.
 * Start reads the LoadTarget and the user state to pick the default bet, the high-roller,
 * progressive or plain layout, and the help flow, then registers itself with GameStateMachine and
 * subscribes to UI events through TieIntoUI. Transition chooses a target screen and starts a flip,
 * flash or instant swap; it may first wait on a transition dialog whose approval runs
 * TransitionApproveAction. Bet changes pass through AdjustBet and the Bet setter, which also
 * refresh the Exp symbol value and the progressive UI. OnDestroy reverses the subscriptions, saves
 * the user and releases tweens and references.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Engine;
using Engine.GameBundles;
using Engine.Localization;
using Engine.Config;
using Holoville.HOTween;
using SylaLix;

/// <summary>
/// Most public fields are scene references that Start and the transition code read without null
/// checks, so MainSlot, Background, HelpDialog, DoubleOrNothingPrefab and the Screens array must be
/// set before the scene runs.
/// </summary>
public class GameLogic : MonoBehaviour {

    /// <summary>
    /// Screen GameObjects to display
    /// </summary>
    public ScreenBehavior[] Screens;

    /// <summary>
    /// MainSlot, FreeSpinSlot, Bonus and Progressive are also expected inside Screens, because
    /// CompleteTransition and SolidColorTransition hide screens by walking that array.
    /// </summary>
    public ScreenBehavior MainSlot;
    public ScreenBehavior FreeSpinSlot;
    public ScreenBehavior Bonus;
    public ScreenBehavior Progressive;
    public ScreenBehavior DoubleOrNothing;
    /// <summary>
    /// Instantiated once in Start; the copy replaces DoubleOrNothing and is written into
    /// Screens[3].
    /// </summary>
    public ScreenBehavior DoubleOrNothingPrefab;

    public GameObject ReelPrefab;
    /// <summary>
    /// Progress meter used in 'in-machine progression' and tournaments
    /// </summary>
    public InMachineProgressMeter ProgressMeter;
    /// <summary>
    /// Sound to play when entering the game scene
    /// </summary>
    public AudioClip EnterAudio;
    /// <summary>
    /// Reference to the background manager for this game
    /// </summary>
    public BGManager Background;
    public tk2dSpriteCollectionData ArtSet;
    /// <summary>
    /// Help dialog object
    /// </summary>
    public HelpDialog HelpDialog;
    /// <summary>
    /// UI management object
    /// </summary>
    public UILogic UI;

    /// <summary>
    /// Passed unchanged to UI.SetLargeNotifLocation near the end of Start.
    /// </summary>
    public float LargeNotifPosition;
    /// <summary>
    /// Stays 0 unless the machine is progressive. With 0, every non-negative bet counts as
    /// qualifying.
    /// </summary>
    public double MinQualifyingBet = 0;

    /// <summary>
    /// Flag for showing achievements after closing the help dialog.
    /// </summary>
    private bool helpReturnsToGame = true;

    /// <summary>
    /// Flag for delaying showing the progressive bet selector until after the help dialog.
    /// </summary>
    private bool showProgressiveDialogAfterHelp = false;

    /// <summary>
    /// Event used when TransitionComplete
    /// </summary>
    public event EventHandler TransitionComplete;
    /// <summary>
    /// Raised by SolidColorTransition at the fully covered midpoint, after the overlay reaches full
    /// opacity and before the screens are swapped.
    /// </summary>
    public event EventHandler TransitionMidway;

    /// <summary>
    /// User chooses to play a slot machine
    /// </summary>
    public event EventHandler<SlotSelectEventArgs> OnSlotSelected;
    public event EventHandler OnGotoLobby;
    public event EventHandler OnDirectSlotJump;
    public event Action OnDoubleOrNothing;

    /// <summary>
    /// Created only for high-roller loads when the UI supplies an achievements prefab. Otherwise
    /// both dialog properties stay null.
    /// </summary>
    public AchievementDialog AchievementDialog { get; set; }
    public AchievementInfoDialog AchievementInfoDialog { get; set; }

    /// <summary>
    /// True only when a ProgressMeter exists and some payout's RewardType contains "BonusFragment".
    /// ActivateUI and DeactivateUI use it to show or hide the meter.
    /// </summary>
    public bool InMachineProgressionEnabled { get; set; }

    /// <summary>
    /// Gates the menu and the bet buttons. Start sets it true and nothing in this class clears it.
    /// </summary>
    public bool SecondaryUIEnabled { get; set; }

    /// <summary>
    /// Is the UI currently active/responsive?
    /// </summary>
    private bool UIActive = false;
    /// <summary>
    /// Snapshot objects of the outgoing and incoming screens. StartFlipTransition creates them and
    /// EndFlipTransition animates and destroys them, so EndFlipTransition depends on
    /// StartFlipTransition having run first.
    /// </summary>
    private GameObject flipOrig, flipNext;
    /// <summary>
    /// Set by ShowTransitionDialog and invoked by UITransitionConfirm. It holds the deferred
    /// CompleteTransition call for the screen and transition type the dialog was shown for.
    /// </summary>
    private Action TransitionApproveAction;
    /// <summary>
    /// 1x1 texture of the transition color. OnGUI draws it over the whole screen only while it is
    /// non-null and FadeAlpha is above 0, so the starting alpha of 1 draws nothing until a
    /// transition creates the texture.
    /// </summary>
    private Texture2D Fade;
    private float FadeAlpha = 1f;
    /// <summary>
    /// Absolute Time.time before which UISpin ignores requests; LockSpinButton sets it.
    /// </summary>
    private float ValidSpinTime = 0f;
    /// <summary>
    /// spinDown and lastSpinClick let HoldSpin tell a held press from a released or repeated one.
    /// </summary>
    private float lastSpinClick = 0f;
    private bool spinDown = false;
    /// <summary>
    /// Makes Update push credits, win, bet and experience to the UI once, on the first frame.
    /// </summary>
    private bool initRequired = true;

    /// <summary>
    /// Is the player qualifying for the progressive with the current bet?
    /// </summary>
    public bool IsQualifyingBet {
        // Example: with MinQualifyingBet 500, a bet of 500 qualifies and a bet of 200 does not.
        get { return this.Bet >= MinQualifyingBet; }
    }

    /// <summary>
    /// Always recolors the progressive UI for the current bet; showToaster only controls whether
    /// the green or red toaster swaps as well. The bet buttons pass true only when a bet change
    /// crosses the threshold, for example 200 to 500 against a minimum of 500.
    /// </summary>
    public void ModifyProgressiveUI(bool showToaster) {
        if (this.IsQualifyingBet) {
            this.UI.SetProgressiveUIColored();

            if (showToaster) {
                this.UI.ShowGreenProgressiveToaster();
                this.UI.HideRedProgressiveToaster();
            }
        } else {
            this.UI.SetProgressiveUIRed();

            if (showToaster) {
                this.UI.HideGreenProgressiveToaster();
                this.UI.ShowRedProgressiveToaster(this.MinQualifyingBet);
            }
        }
    }

    /// <summary>
    /// Setup order matters: HelpDialog.BuildDialog reads CurrentSlotMachine, so Screens must
    /// already contain a SlotMachineView, and DoubleOrNothing must exist before the visibility
    /// calls below run.
    /// </summary>
    void Start() {
        StatsManager.Instance.QuickEvent("Machine_Started");
        this.UI = (UILogic)FindObjectOfType(typeof(UILogic));
        this.UI.HelpDialog = this.HelpDialog;
        this.HelpDialog.OnPlayClicked += this.UIHelpClosed;
        this.HelpDialog.BuildDialog(this.CurrentSlotMachine.Config, this.ArtSet);
        tk2dUIManager.Instance.UICamera = this.UI.Camera;
        this.UI.Camera.gameObject.SetActive(true);

        // Build dynamic screens
        DoubleOrNothing = Instantiate(DoubleOrNothingPrefab);
        // Requires Screens to have at least four slots. Index 3 is reserved for the runtime
        // double-or-nothing copy.
        Screens[3] = DoubleOrNothing;

        CurrentScreen = MainSlot;
        ToggleVisibility(MainSlot, true);
        ToggleVisibility(Bonus, false);
        ToggleVisibility(Progressive, false);
        ToggleVisibility(FreeSpinSlot, false);
        ToggleVisibility(DoubleOrNothing, false);

        // Expects a LoadTarget in the scene. Its MachineName, IsHighRoller and Rarity drive the
        // rest of the setup.
        LoadTarget loadTarget = (LoadTarget)FindObjectOfType(typeof(LoadTarget));
        PersistedLogicManager.Instance.SetMachineFilter(loadTarget.MachineName);

        // Machines that use the achievement UI still show the help on first play, but afterwards we know
        // we will see an achievement dialog, and the detail is in the information button.
        bool viewedProgressiveHelp = false;
        // Also serves as the "help already seen" check for the progressive path and for the help
        // display below.
        if (UserManager.Instance.User.HasViewedHelpForMachine(loadTarget.MachineName)) {
            viewedProgressiveHelp = true;
        }

        // HR logic now that it's done:
        if (loadTarget.IsHighRoller && this.UI.AchievementsDialog != null) {

            this.AchievementDialog = Instantiate(this.UI.AchievementsDialog);
            this.AchievementDialog.Build(UserManager.Instance.User, GameConfig.Instance);
            // Raises OnGotoLobby and reactivates the UI only when something is subscribed; with no
            // subscriber the click does nothing.
            this.AchievementDialog.LobbyButton.OnClick += () => {
                if (this.OnGotoLobby != null) {
                    this.UI.ActivateUI();
                    this.OnGotoLobby(this, EventArgs.Empty);
                }
            };
            // Clearing helpReturnsToGame makes UIHelpClosed reopen the achievement dialog instead
            // of returning to the game.
            this.AchievementDialog.RulesButton.OnClick += () => {
                this.helpReturnsToGame = false;
                this.HelpDialog.gameObject.SetActive(true);
                this.AchievementDialog.gameObject.SetActive(false);
            };
            this.AchievementDialog.PlayButton.OnClick += PlayButton_OnClick;
            this.AchievementDialog.OnInfoClick += AchievementInfo_OnClick;
            this.AchievementDialog.OnLockedClick += AchievementInfo_OnLockedClick;

            this.AchievementInfoDialog = Instantiate(this.UI.AchievementInfoDialog);
            this.AchievementInfoDialog.gameObject.SetActive(false);
        }

        var isProgressive = IsMachineProgressive(loadTarget.MachineName);
        this.UI.IsProgessiveEnabled = isProgressive;
        this.UI.ShowProgressiveUI();

        // SetBet's return value becomes the bet, so any clamping it does is what the UI shows.
        Bet = UserManager.Instance.SetBet(GetDefaultBet());

        if (isProgressive) {
            // Must run before the marker block below, which uses MinQualifyingBet as the default
            // marker and for the IsQualifyingBet test.
            MinQualifyingBet = GameConfig.Instance.GetProgressiveConfigForMachine(loadTarget.MachineName).MinBet;
        }

        this.UI.ProgressiveBetDialog = this.UI.DialogManager.CreateDialog<ProgressiveBetDialog>("ProgressiveBetDialog");

        if (loadTarget.IsHighRoller) {
            this.UI.ProgressiveBetDialog.gameObject.SetActive(false);
            this.UI.AchievementUI.gameObject.SetActive(true);
            this.UI.LevelUI.gameObject.SetActive(false);
            this.UI.MachineHUD.SetSprite("ui_highroller_reel_bg");
        } else if (isProgressive) {
            // Builds four bet markers around the qualifying minimum for the progressive bet
            // dialog.
            var markers = new double[] { };
            var defaultMarker = MinQualifyingBet;

            // Already qualifying: two steps and one step below the minimum, the current bet, and
            // one step above the user's stored bet, or -1 when no higher bet exists. Example: bets
            // 100/200/500/1000, minimum 500, bet 500 gives 100, 200, 500, 1000.
            if (IsQualifyingBet) {
                var marker2 = AdjustBet(1);
                var marker1 = AdjustBet(-1, defaultMarker);
                var marker0 = AdjustBet(-2, defaultMarker);

                markers = new double[]{
					marker0, marker1, Bet, marker2 > Bet ? marker2 : -1
				};
            } else {
                // Not qualifying: steps around the minimum, with the lowest marker capped at the
                // current bet. Example: bets 100/200/500/1000, minimum 500, bet 50 gives 50, 200,
                // 500, 1000.
                var marker2 = AdjustBet(1, defaultMarker);
                var marker1 = AdjustBet(-1, defaultMarker);
                var marker0 = AdjustBet(-2, defaultMarker);

                if (marker0 > Bet) {
                    marker0 = Bet;
                }

                markers = new double[]{
					marker0, marker1, defaultMarker, marker2
				};
            }

            // The dialog is briefly active so Init runs on an active object, then hidden until
            // DialogManager shows it.
            this.UI.ProgressiveBetDialog.gameObject.SetActive(true);
            this.UI.ProgressiveBetDialog.Init(loadTarget.MachineName, markers, defaultMarker, OnProgressiveBetSet);
            this.UI.ProgressiveBetDialog.gameObject.SetActive(false);

            // If help has not been viewed, UIHelpClosed queues the dialog later through
            // showProgressiveDialogAfterHelp, so help comes before the bet choice.
            if (!viewedProgressiveHelp) {
                this.UI.ProgressiveBetDialog.gameObject.SetActive(false);
                this.showProgressiveDialogAfterHelp = true;
            } else {
                this.UI.DialogManager.Queue(this.UI.ProgressiveBetDialog);
            }

            this.UI.AchievementUI.gameObject.SetActive(false);
            this.UI.LevelUI.gameObject.SetActive(true);
            this.UI.MachineHUD.SetSprite("ui_reel_bg");
        } else {
            this.UI.ProgressiveBetDialog.gameObject.SetActive(false);
            this.UI.AchievementUI.gameObject.SetActive(false);
            this.UI.LevelUI.gameObject.SetActive(true);
            this.UI.MachineHUD.SetSprite("ui_reel_bg");

            // Machine level UI is enabled only when the user's last bundle config is a full lobby.
            if (UserManager.Instance.User.LastBundleConfig.IsFullLobby()) {
                this.UI.EnableMachineLevelUI(loadTarget.Rarity);
            }
        }


        // Registers this instance with the global state machine and completes its pending
        // transition before UI adjustments are allowed.
        GameStateMachine.Instance.Game = this;
        GameStateMachine.Instance.CurrentState.TransitionComplete();
        this.UI.UIAdjustmentsAllowed = true;
        this.SecondaryUIEnabled = true;
        this.UI.Modal = ModalMode.Blocked;

        // A width/height ratio of 1.55 or less, such as 4:3 at about 1.33, is treated as a tablet
        // layout.
        this.AdjustForAspectRatio((float)Screen.width / (float)Screen.height <= 1.55f);

        TieIntoUI();

        StartCoroutine(AssetBundleManager.Instance.PreloadLoop(10f, 30f));

        // Help is shown on first play, and on every load of a progressive or high-roller machine.
        if (!viewedProgressiveHelp || isProgressive || loadTarget.IsHighRoller) {
            UI_OnDisplayingHelp();
        }

        this.UI.SetLargeNotifLocation(this.LargeNotifPosition);

        CheckIncentives();
        UserManager.Instance.CheckForCompletedAchievements();

        this.UI.ToggleDoubleOrNothing(false);
        this.UI.ToggleWatchToEarn(false);

        // We may load into a machine with an existing sale, hide hud button till machine wants to transition
        UI.SaleHUDButton.gameObject.SetActive(SaleManager.Instance.ActiveSale != null);
        StartCoroutine(SaleHUDButtonCheckCoroutine());

        // Only show bet up/down for unique bets
        List<Engine.Bet> bets = CurrentSlotMachine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum + 10);
        if (bets.Count == 1) {
            this.UI.BetAddButton.gameObject.SetActive(false);
            this.UI.BetSubtractButton.gameObject.SetActive(false);
        } else {
            this.UI.BetAddButton.gameObject.SetActive(true);
            this.UI.BetSubtractButton.gameObject.SetActive(true);
        }

        // Plays the entry sound on about half of the loads.
        if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f) {
            SlotsAudioManager.Instance.Play(EnterAudio);
        }

        if (ProgressMeter != null && ProgressMeter.gameObject != null) {
            InMachineProgressionEnabled = CurrentSlotMachine.Config.Payouts.Exists(p => p.RewardType.Contains("BonusFragment"));
            ProgressMeter.gameObject.SetActive(InMachineProgressionEnabled);
        } else {
            InMachineProgressionEnabled = false;
        }

        if (InMachineProgressionEnabled) {
            ProgressMeter.Initialize(loadTarget.MachineName);
        }
        // The window is activated before StartTournament runs, then its visibility is set from
        // CanShowTournamentUI.
        if (UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null) {
            UI.TournamentWindow.gameObject.SetActive(true);
            UI.TournamentWindow.StartTournament(loadTarget.MachineName);
            UI.TournamentWindow.gameObject.SetActive(CanShowTournamentUI(loadTarget.MachineName));

        }

        // Update's tournament check and UI_OnTournamentSettingsChanged both depend on this flag.
        this.UIActive = true;
        StatsManager.Instance.QuickEvent("Machine_StartComplete");
    }

    /// <summary>
    /// All three must hold: the user has not disabled tournaments, the machine has a tournament
    /// config, and the "Tournaments" experiment value is exactly 1.
    /// </summary>
    private bool CanShowTournamentUI(string machineName) {
        return !UserManager.Instance.User.TournamentsDisabled && GameConfig.Instance.HasTournamentConfigForMachine(machineName) && UserManager.Instance.GetExperiment("Tournaments") == 1;
    }

    private void AchievementInfo_OnClick(Engine.Config.Achievement achievement) {
        this.AchievementDialog.HideLockedDialog();
        this.ShowAchievementInfoDialog(achievement);
    }

    /// <summary>
    /// Hides the info dialog so the locked message is not shown on top of it.
    /// </summary>
    private void AchievementInfo_OnLockedClick() {
        this.AchievementInfoDialog.gameObject.SetActive(false);
        this.AchievementDialog.ShowLockedDialog("Complete the current open trials to unlock more and gain rewards!");
    }

    /// <summary>
    /// Closes every achievement overlay and hands input back to the game screen.
    /// </summary>
    private void PlayButton_OnClick() {
        this.AchievementDialog.HideLockedDialog();
        this.AchievementInfoDialog.gameObject.SetActive(false);
        this.AchievementDialog.gameObject.SetActive(false);
        this.CurrentScreen.gameObject.SetActive(true);
        this.ActivateUI();
        this.UI.Modal = ModalMode.Off;
    }

    /// <summary>
    /// Callback given to ProgressiveBetDialog.Init. It reactivates the game only when help was
    /// already viewed; otherwise UIHelpClosed does it after help is dismissed.
    /// </summary>
    public void OnProgressiveBetSet(double bet) {
        this.Bet = UserManager.Instance.SetBet(bet); // Update the UI
        this.ModifyProgressiveUI(true);
        if (UserManager.Instance.User.HasViewedHelpForMachine(this.CurrentSlotMachine.Config.Name)) {
            // Game is loaded and running, reactivate game UI input.
            this.MainSlot.gameObject.SetActive(true);
            this.ActivateUI();
            UI.Modal = ModalMode.Off;
        }
    }

    /// <summary>
    /// Does nothing when no info dialog was created, which is the case for loads that are not high
    /// roller.
    /// </summary>
    public void ShowAchievementInfoDialog(Engine.Config.Achievement achievement) {
        if (this.AchievementInfoDialog == null) {
            return;
        }

        this.AchievementInfoDialog.Build(achievement, UserManager.Instance.User);
        this.AchievementInfoDialog.gameObject.SetActive(true);
    }

    /// <summary>
    /// Adjusts the scale of the background to fit the current aspect ratio of the game screen.
    /// </summary>
    public void AdjustForAspectRatio(bool tablet) {
        this.UI.AdjustForAspectRatio(tablet);
    }

    /// <summary>
    /// Every subscription here is mirrored in UntieFromUI, which OnDestroy calls. A handler added
    /// here without its removal there stays attached to the UI and ad manager after this object is
    /// gone.
    /// </summary>
    void TieIntoUI() {
        this.UI.OnUIMenuClicked += UI_UIMenuClicked;
        this.UI.OnUIQuestsClicked += UI_OnUIQuestsClicked;
        this.UI.OnLevelUpDialogClosed += UI_OnLevelUpDialogClosed;

        this.UI.OnUISpin += UISpin;
        this.UI.OnUISpin_Down += UISpin_Down;
        this.UI.OnUISpin_Up += UISpin_Up;
        this.UI.OnUIAddBet += UIAddBet;
        this.UI.OnUISubBet += UISubBet;
        this.UI.OnUITransitionConfirm += UITransitionConfirm;
        this.UI.OnGotoLobby += UI_OnGotoLobby;
        this.UI.OnJumpToMachine += UI_OnJumpToMachine;
        this.UI.OnShakeScreen += UI_OnShakeScreen;
        this.UI.OnDisplayingHelp += UI_OnDisplayingHelp;
        this.UI.OnMusicPlayed += UI_OnMusicPlayed;
        this.UI.OnSoundSettingsChanged += UI_OnSoundSettingsChanged;
        this.UI.OnTournamentSettingsChanged += UI_OnTournamentSettingsChanged;
        this.UI.OnDoubleOrNothing += UI_OnDoubleOrNothing;

        if (this.UI.AchievementButton != null) {
            this.UI.AchievementButton.OnClick += OnShowAchievements;
        }

        this.EnableHelpTrigger(true);

        AdManager.Instance.OnCreditsRedeemed += Instance_OnCreditsRedeemed;
        AdManager.Instance.OnSaleClicked += Instance_OnSaleClicked;

        // Each slot-machine screen sends its doobers to the diamonds counter and builds its
        // effects once, at tie-in.
        foreach (ScreenBehavior screen in this.Screens) {
            if (screen is SlotMachineView) {
                var slot = screen as SlotMachineView;
                slot.DooberTarget = UI.LevelUI.Diamonds;
                slot.BuildEffects();
            }
        }

        UI.RateAppFlow.ShouldFireOnLobbyLoad = true;
    }

    /// <summary>
    /// Creates a purchase dialog, queues it, and starts the purchase for the clicked sale id right
    /// away.
    /// </summary>
    void Instance_OnSaleClicked(string id) {
        PurchaseDialog purchaseDialog = UI.DialogManager.CreateDialog<PurchaseDialog>("PurchaseDialogContainer");
        purchaseDialog.Setup("Sale", true);
        UI.DialogManager.Queue(purchaseDialog, true);
        purchaseDialog.Purchase(id);
    }

    void Instance_OnCreditsRedeemed(float obj) {
        UILogic ui = (UILogic)FindObjectOfType(typeof(UILogic));
        RedeemedCreditsDialog dialog = ui.DialogManager.CreateDialog<RedeemedCreditsDialog>("RedeemCreditsDialog");
        dialog.Init(obj);
        dialog.OnClose += ui.RedeemedCreditsDialog_OnClose;
        ui.DialogManager.Queue(dialog);
    }

    /// <summary>
    /// Adds or removes the click handler on the "HelpTrigger" child of the achievement UI. Returns
    /// silently when the UI, the child or its tk2dUIItem is missing.
    /// </summary>
    void EnableHelpTrigger(bool enabled) {
        if (this.UI.AchievementUI == null) {
            return;
        }

        var transform = this.UI.AchievementUI.transform.FindChild("HelpTrigger");
        if (transform == null) {
            return;
        }

        var item = transform.gameObject.GetComponent<tk2dUIItem>();
        if (item == null) {
            return;
        }

        if (enabled) {
            item.OnClick += UI_OnHelpTrigger;
        }
        else {
            item.OnClick -= UI_OnHelpTrigger;
        }
    }

    void UI_OnHelpTrigger() {
        this.HelpDialog.gameObject.SetActive(true);
        this.UI_OnDisplayingHelp();
    }

    /// <summary>
    /// Exact inverse of TieIntoUI.
    /// </summary>
    void UntieFromUI() {
        this.UI.OnUIMenuClicked -= UI_UIMenuClicked;
        this.UI.OnUIQuestsClicked -= UI_OnUIQuestsClicked;
        this.UI.OnLevelUpDialogClosed -= UI_OnLevelUpDialogClosed;

        this.UI.OnUISpin -= UISpin;
        this.UI.OnUISpin_Down -= UISpin_Down;
        this.UI.OnUISpin_Up -= UISpin_Up;
        this.UI.OnUIAddBet -= UIAddBet;
        this.UI.OnUISubBet -= UISubBet;
        this.UI.OnUITransitionConfirm -= UITransitionConfirm;
        this.UI.OnGotoLobby -= UI_OnGotoLobby;
        this.UI.OnJumpToMachine -= UI_OnJumpToMachine;
        this.UI.OnShakeScreen -= UI_OnShakeScreen;
        this.UI.OnDisplayingHelp -= UI_OnDisplayingHelp;
        this.UI.OnMusicPlayed -= UI_OnMusicPlayed;
        this.UI.OnSoundSettingsChanged -= UI_OnSoundSettingsChanged;
        this.UI.OnTournamentSettingsChanged -= UI_OnTournamentSettingsChanged;
        this.UI.OnDoubleOrNothing -= UI_OnDoubleOrNothing;

        if (this.UI.AchievementButton != null) {
            this.UI.AchievementButton.OnClick -= OnShowAchievements;
        }

        this.EnableHelpTrigger(false);

        AdManager.Instance.OnCreditsRedeemed -= Instance_OnCreditsRedeemed;
        AdManager.Instance.OnSaleClicked -= Instance_OnSaleClicked;
    }

    void UI_OnSoundSettingsChanged() {
        // The message is optional for the background; DontRequireReceiver keeps Unity from logging
        // an error when no component handles it.
        Background.SendMessage("UpdateSounds", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Acts only while the game UI is active. When the machine supports tournaments and the
    /// experiment is on, it also opens or closes the window to match the user's setting.
    /// </summary>
    void UI_OnTournamentSettingsChanged() {
        if (this.UIActive == true && UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null) {
            UI.TournamentWindow.gameObject.SetActive(CanShowTournamentUI(this.CurrentSlotMachine.Config.Name));
            if (GameConfig.Instance.HasTournamentConfigForMachine(this.CurrentSlotMachine.Config.Name) && UserManager.Instance.GetExperiment("Tournaments") == 1) {
                if (UserManager.Instance.User.TournamentsDisabled) {
                    UI.TournamentWindow.CloseWindow(true);
                } else {
                    UI.TournamentWindow.OpenWindow(true);
                }
            }
        }
    }

    /// <summary>
    /// The LoadTarget carries the machine name, load type and high-roller flag; Start reads a
    /// LoadTarget to set up the machine it loads.
    /// </summary>
    void UI_OnJumpToMachine(string machineName, string loadType, bool isHighRoller) {
        StatsManager.Instance.LogEvent("Machine_DirectJump", new Dictionary<string, object>() { { "MachineName", machineName } });

        LoadTarget loadTarget = new GameObject("LoadTarget").AddComponent<LoadTarget>();
        loadTarget.MachineName = machineName;
        loadTarget.LoadType = loadType;
        loadTarget.IsHighRoller = isHighRoller;

        if (this.OnDirectSlotJump != null) {
            this.OnDirectSlotJump(this, EventArgs.Empty);
        }

        // The UI camera is turned off before the scene reload.
        this.UI.Camera.gameObject.SetActive(false);
        Application.LoadLevel("Slot");
    }

    void UI_OnGotoLobby(object sender, EventArgs e) {
        if (this.OnGotoLobby != null) {
            this.OnGotoLobby(sender, e);
        }
    }

    /// <summary>
    /// Opening the menu first clears win animations and stops autospin, even when
    /// SecondaryUIEnabled keeps the menu closed.
    /// </summary>
    void UI_UIMenuClicked() {
        this.CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
        this.Autospinning = false;

        if (this.SecondaryUIEnabled) {
            this.UI.OpenMenu("slotmachine");
        }
    }

    void UI_OnUIQuestsClicked() {
        this.CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
        this.Autospinning = false;
    }

    void UI_OnLevelUpDialogClosed() {
        // Reset bet to unlocked value.
        this.Bet = this.Bet;
        this.CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
        AssetBundleManager.Instance.RefreshBundleConfig();
    }

    /// <summary>
    /// Either finishes the slot animation now or stops autospin and waits for
    /// UI.OnDialogBlockComplete before finishing it.
    /// </summary>
    public void WaitForBlockingDialog() {
        if (!this.UI.HasDialogBlock()) {
            this.CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
        }
        else
        {
            this.Autospinning = false;
            this.UI.OnDialogBlockComplete += UI_OnDialogBlockComplete;
        }
    }

    void UI_OnDialogBlockComplete()
    {
        // Unsubscribes first so that each wait completes the animation only once.
        this.UI.OnDialogBlockComplete -= UI_OnDialogBlockComplete;
        this.CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
    }

    /// <summary>
    /// Marks help as seen for this machine, which later affects OnProgressiveBetSet and the help
    /// check on the next load.
    /// </summary>
    public void UIHelpClosed() {
        StatsManager.Instance.QuickEvent("Machine_HelpClosed");
        this.HelpDialog.gameObject.SetActive(false);
        UserManager.Instance.User.SetViewedHelpForMachine(this.CurrentSlotMachine.Config.Name);

        // If the help button link is an achievement, go to achievements after closing help.
        if (this.helpReturnsToGame) {
            // The progressive bet dialog postponed in Start is queued here, once.
            if (showProgressiveDialogAfterHelp) {
                showProgressiveDialogAfterHelp = false;
                this.UI.DialogManager.Queue(this.UI.ProgressiveBetDialog);
            }

            // Game is loaded and running, reactivate game UI input.
            this.CurrentScreen.gameObject.SetActive(true);
            this.ActivateUI();
            UI.Modal = ModalMode.Off;
        } else {
            // Reached after the achievement dialog's rules button. The flag is reset so the next
            // help close returns to the game.
            this.AchievementDialog.gameObject.SetActive(true);
            this.helpReturnsToGame = true;
        }
    }

    /// <summary>
    /// Hides the slot screen and disables input while help is shown. The background stays visible.
    /// </summary>
    void UI_OnDisplayingHelp() {
        CurrentScreen.gameObject.SetActive(false);
        Background.gameObject.SetActive(true);
        this.DeactivateUI();
    }

    /// <summary>
    /// Rebuilds the dialog from the current user so it shows achievement progress made since Start.
    /// </summary>
    void OnShowAchievements() {
        this.CurrentScreen.GetComponent<SlotMachineView>().StopAnimations(false);
        this.CurrentScreen.gameObject.SetActive(false);
        this.Background.gameObject.SetActive(true);
        this.DeactivateUI();
        this.AchievementDialog.Build(UserManager.Instance.User, GameConfig.Instance);
        this.AchievementDialog.gameObject.SetActive(true);
    }

    /// <summary>
    /// Besides the UI, hides the progress meter and the tournament window. ActivateUI restores
    /// them.
    /// </summary>
    public void DeactivateUI() {
        this.UI.DeactivateUI();
        this.UIActive = false;

        if (InMachineProgressionEnabled) {
            ProgressMeter.gameObject.SetActive(false);
        }
        if (UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null) {
            UI.TournamentWindow.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// The tournament window comes back only when it is allowed and the tournament manager is
    /// ready; Update retries it every frame.
    /// </summary>
    public void ActivateUI() {
        this.UI.ActivateUI();
        if (InMachineProgressionEnabled) {
            ProgressMeter.gameObject.SetActive(true);
        }
        this.UIActive = true;
        if (UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null && CanShowTournamentUI(this.CurrentSlotMachine.Config.Name) && PersistedLogicManager.Instance.TournamentManger.Ready) {
            UI.TournamentWindow.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unity runs Awake before Start, so the config is loaded from the "Game" text resource before
    /// Start's GameConfig lookups.
    /// </summary>
    void Awake() {
        if (!GameConfig.Instance.Loaded) {
            TextAsset configBytes = Resources.Load("Game") as TextAsset;
            System.IO.Stream ms = new System.IO.MemoryStream(configBytes.bytes);
            GameConfig.Instance.LoadConfig(ms);
        }
    }

    /// <summary>
    /// Cleanup order: stop UI animations, save the user, drop subscriptions, restore the sleep
    /// setting, then kill tweens, destroy HOTween components, release the slot loader and clear
    /// references.
    /// </summary>
    void OnDestroy() {
        this.UI.CancelBigWin();
        this.UI.ClearLevelAnimation();
        UserManager.Instance.Save();
        this.UntieFromUI();
        // Undoes the NeverSleep setting the Autospinning setter applies during autospin.
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        SymbolViewPool.Instance.FlushAvailable();

        HOTween.Kill();
        HOTweenComponent[] components = (HOTweenComponent[])FindObjectsOfType(typeof(HOTweenComponent));
        foreach (HOTweenComponent hotcomp in components) {
            Destroy(hotcomp);
        }

        if (SlotLoader.LatestLoader != null) {
            SlotLoader.LatestLoader.Cleanup();
            SlotLoader.LatestLoader = null;
            SlotLoader.LatestMachine = null;
        }

        this.Screens = null;
        this.MainSlot = null;
        this.FreeSpinSlot = null;
        this.Bonus = null;
        this.Progressive = null;
        this.DoubleOrNothing = null;
        this.DoubleOrNothingPrefab = null;
        this.ReelPrefab = null;
        this.ProgressMeter = null;
        this.EnterAudio = null;
        this.Background = null;
        this.ArtSet = null;
        this.HelpDialog = null;
        this.UI = null;
        this.AchievementDialog = null;
        this.AchievementInfoDialog = null;
        this.CurrentScreen = null;
    }

    /// <summary>
    /// Detaches children one at a time, always taking index 0 because detaching shrinks childCount,
    /// and destroys them depth-first before destroying obj itself.
    /// </summary>
    void RecurseDestroy(Transform obj) {
        while (obj.childCount > 0) {
            Transform child = obj.GetChild(0);
            child.parent = null;
            this.RecurseDestroy(child);
        }

        Destroy(obj.gameObject);
    }

    /// <summary>
    /// Besides the one-time initial push, refreshes the progressive UI each frame and reactivates
    /// the tournament window once it becomes allowed and ready.
    /// </summary>
    void Update() {
        if (initRequired) {
            this.UI.UpdateCredits(UserManager.Instance.User.Credits, true);
            this.UI.UpdateWin(0, false, true);
            this.Bet = UserManager.Instance.User.BetAmount;
            this.UI.UpdateExp(UserManager.Instance.User.Exp, true);
            this.initRequired = false;
        }
        if (this.UI.IsProgessiveEnabled) this.UI.UpdateProgressiveUI(this.CurrentSlotMachine.Config.Name);

        // make sure tournament ui is up
        if (UI.TournamentWindow != null &&
            UI.TournamentWindow.gameObject != null &&
            this.CurrentSlotMachine != null &&
            this.CurrentSlotMachine.Config != null &&
            this.UIActive == true &&
            !UI.TournamentWindow.gameObject.activeSelf &&
            CanShowTournamentUI(this.CurrentSlotMachine.Config.Name) &&
            PersistedLogicManager.Instance.TournamentManger.Ready) {
            UI.TournamentWindow.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the reminder when the bet is not the highest one for the level and is under 5% of
    /// credits. Example: 10,000 credits with a 200 bet, below the threshold of 500, shows it.
    /// </summary>
    public void LoadingBetReminder() {
        var currentBets = CurrentSlotMachine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);
        if (Bet != currentBets[currentBets.Count - 1].BetAmount && Bet < UserManager.Instance.User.Credits * 0.05) {
            this.UI.ShowBetReminder();
        }
    }

    void OnGUI() {
        // The quad is drawn 5 pixels past every edge so the overlay covers the whole screen.
        if (Fade != null && FadeAlpha > 0f) {
            GUI.color = new Color(1f, 1f, 1f, FadeAlpha);
            GUI.DrawTexture(new Rect(-5, -5, (Screen.width + 10), (Screen.height + 10)), Fade);
        }
    }

    public void RaiseTransitionComplete() {
        if (this.CurrentScreen is SlotMachineView) {
            // Only slot-machine screens produce the "Playing N lines" notice.
            this.UI.UpdateNotif("Playing " + (this.CurrentScreen as SlotMachineView).Config.Paylines.Count + " lines - Good Luck!");
        }

        if (this.TransitionComplete != null) {
            this.TransitionComplete(this, EventArgs.Empty);
        }
    }

    public void RaiseTransitionMidway() {
        if (this.TransitionMidway != null) {
            this.TransitionMidway(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Snapshots the current screen, briefly shows the next screen to snapshot it, then hides both.
    /// The incoming snapshot starts edge-on at -90 degrees and half scale while the outgoing one
    /// shrinks to half scale over 0.5 s, then the transition dialog is shown.
    /// </summary>
    public IEnumerator StartFlipTransition(TransitionTarget target, ScreenBehavior nextScreen, TransitionType type, TransitionDialog dialog) {

        // Waits for the end of the frame before taking the snapshots.
        yield return new WaitForEndOfFrame();

        // Dragging is disabled on both screens during the flip. EndFlipTransition re-enables it on
        // the screen that ends up current.
        nextScreen.GetComponent<SlotMachineView>().DragModeEnabled = false;
        CurrentScreen.GetComponent<SlotMachineView>().DragModeEnabled = false;

        flipOrig = CurrentScreen.GetComponent<SlotMachineView>().TakeSnapshot(UI.FlipCamera);

        UI.FreeSpinSummaryDialog.SetActive(false);

        ToggleVisibility(nextScreen, true);
        ToggleVisibility(CurrentScreen, false);
        flipNext = nextScreen.GetComponent<SlotMachineView>().TakeSnapshot(UI.FlipCamera);
        ToggleVisibility(nextScreen, false);
        ToggleVisibility(CurrentScreen, false);

        flipNext.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
        flipNext.transform.localScale = new Vector3(0.5f, 0.5f, 1);

        flipOrig.SetActive(true);

        HOTween.To(flipOrig.transform, 0.5f, new TweenParms()
                    .Prop("localScale", new Vector3(0.5f, 0.5f, 1)).OnComplete(() => { ShowTransitionDialog(target, nextScreen, type, dialog); }));

        yield return null;
    }

    /// <summary>
    /// Rotates the old snapshot 90 degrees to edge-on, swaps it for the new snapshot, rotates that
    /// 90 degrees to face front, and scales it back to 1. The real screen then replaces the
    /// snapshot and becomes current. The steps total about 1.5 s plus the scale tween.
    /// </summary>
    public void EndFlipTransition(ScreenBehavior screen) {
        Sequence flipSeq = new Sequence();
        flipSeq.Append(HOTween.To(flipOrig.transform, 0.5f, new TweenParms()
                .Prop("rotation", Quaternion.Euler(new Vector3(0, 90, 0)), true)
                .Ease(EaseType.Linear)));
        flipSeq.AppendCallback(() => { Destroy(flipOrig); flipNext.SetActive(true); });
        flipSeq.Append(HOTween.To(flipNext.transform, 0.5f, new TweenParms()
                .Prop("rotation", Quaternion.Euler(new Vector3(0, 90, 0)), true)
                .Ease(EaseType.Linear)));
        flipSeq.AppendCallback(() => { this.UI.UpdateLargeNotif(null); });
        flipSeq.Append(HOTween.To(flipNext.transform, 0.5f, new TweenParms()
                .Prop("localScale", new Vector3(1, 1, 1))));
        flipSeq.AppendCallback(() => { Destroy(flipNext); ToggleVisibility(screen, true); CurrentScreen = screen; CurrentScreen.GetComponent<SlotMachineView>().DragModeEnabled = true; this.RaiseTransitionComplete(); });
        flipSeq.Play();
    }

    /// <summary>
    /// Find the ScreenBehavior that owns the specified state machine
    /// </summary>
    /// <param name="screenSM">Screen State Machine to find owner of </param>
    /// <returns>ScreenBehavior if found, null otherwise</returns>
    public ScreenBehavior LookupScreen(ScreenStateMachine screenSM) {
        foreach (ScreenBehavior screen in this.Screens) {
            if (screen.GetStateMachine() == screenSM) {
                return screen;
            }
        }
        return null;
    }

    /// <summary>
    /// Stops any camera tween, picks the target screen, and fires its entrance effect. Returning to
    /// MainSlot fires the exit effect of whichever feature screen is current. Double-or-nothing
    /// fires no effect.
    /// </summary>
    public void Transition(TransitionTarget target, TransitionType type, TransitionDialog dialog) {

        HOTween.Kill(UI.Camera.transform);

        ScreenBehavior screenSwitch;
        switch (target) {
            case TransitionTarget.Bonus:
                this.TriggerEffect(TriggerPoint.StartBonusEntrance);
                screenSwitch = Bonus;
                break;
            case TransitionTarget.Progressive:
                this.TriggerEffect(TriggerPoint.StartProgressiveEntrance);
                screenSwitch = Progressive;
                break;
            case TransitionTarget.FreeSpinSlot:
                this.TriggerEffect(TriggerPoint.StartFreeSpinEntrance);
                screenSwitch = FreeSpinSlot;
                break;
            case TransitionTarget.Double:
                screenSwitch = DoubleOrNothing;
                break;
            case TransitionTarget.MainSlot:
            default:
                if (CurrentScreen == FreeSpinSlot) {
                    this.TriggerEffect(TriggerPoint.StartFreeSpinExit);
                }
                else if (CurrentScreen == Bonus) {
                    this.TriggerEffect(TriggerPoint.StartBonusExit);
                }
                else if (CurrentScreen == Progressive) {
                    this.TriggerEffect(TriggerPoint.StartProgressiveExit);
                }

                screenSwitch = MainSlot;
                break;
        }

        // A flip takes snapshots first and shows the dialog later from its tween callback; every
        // other type goes to the dialog step directly.
        if (type == TransitionType.Flip) {
            StartCoroutine(StartFlipTransition(target, screenSwitch, type, dialog));
        }
        else {
            ShowTransitionDialog(target, screenSwitch, type, dialog);
        }
    }

    /// <summary>
    /// With no dialog the transition completes at once. A touch-to-begin dialog waits for the UI's
    /// confirm event, and a pick-reward dialog confirms itself through its OnComplete. Both defer
    /// the same CompleteTransition call.
    /// </summary>
    public void ShowTransitionDialog(TransitionTarget target, ScreenBehavior screen, TransitionType type, TransitionDialog dialog) {
        if (dialog != null) {
            if (dialog is TouchToBeginTransitionDialog) {
                switch (target) {
                    case TransitionTarget.Bonus:
                        Background.SendMessage("ShowBonusTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.Progressive:
                        Background.SendMessage("ShowProgressiveTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.FreeSpinSlot:
                        Background.SendMessage("ShowFreeSpinTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                }

                UI.Modal = ModalMode.Dialog;
                // Captures screen and type so UITransitionConfirm can complete the transition
                // later with no arguments.
                this.TransitionApproveAction = () => {
                    this.CompleteTransition(screen, type);
                }; // Bound from the UI, setting this up the inner argument for the action below

                UI.TransitionDialog.SetActive(true);
            }
            else if (dialog is PickRewardTransitionDialog) {
                switch (target) {
                    case TransitionTarget.Bonus:
                        Background.SendMessage("ShowBonusTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.Progressive:
                        Background.SendMessage("ShowProgressiveTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                    case TransitionTarget.FreeSpinSlot:
                        Background.SendMessage("ShowFreeSpinTransition", dialog, SendMessageOptions.DontRequireReceiver);
                        break;
                }

                UI.Modal = ModalMode.Dialog;
                this.TransitionApproveAction = () => {
                    this.CompleteTransition(screen, type);
                };
                // A handler is added each time this branch runs for the dialog instance.
                dialog.OnComplete += () => {
                    this.UITransitionConfirm();
                };
            }
        }
        else {
            this.CompleteTransition(screen, type);
        }
    }

    /// <summary>
    /// Timings for SolidColorTransition, given as fade-in, hold, fade-out and final wait in
    /// seconds: FlashWhite 0.1/1/3/0, FlashWhiteFast 0.1/0.1/0.1/2, FadeBlack 1/1/1/0. Any other
    /// type swaps screens instantly.
    /// </summary>
    public void CompleteTransition(ScreenBehavior screen, TransitionType type) {
        if (type == TransitionType.Flip) {
            this.EndFlipTransition(screen);
        }
        else if (type == TransitionType.FlashWhite) {
            // Stop the rolling to the last number and just show the total win.
            UI.UpdateLargeNotif(null);

            this.StartCoroutine(this.SolidColorTransition(screen, new Color(1, 1, 1, 1f), .1f, 1f, 3f, 0.0f));
        }
        else if (type == TransitionType.FlashWhiteFast) {
            // Stop the rolling to the last number and just show the total win.
            UI.UpdateLargeNotif(null);

            this.StartCoroutine(this.SolidColorTransition(screen, new Color(1, 1, 1, 1f), .1f, .1f, .1f, 2.0f));
        }
        else if (type == TransitionType.FadeBlack) {
            // Stop the rolling to the last number and just show the total win.
            UI.UpdateLargeNotif(null);

            this.StartCoroutine(this.SolidColorTransition(screen, new Color(0, 0, 0, 1f), 1f, 1f, 1f, 0.0f));
        }
        else {
            // Stop the rolling to the last number and just show the total win.
            UI.UpdateLargeNotif(null);

            // Hides every screen first so only the target stays visible; ToggleVisibility also
            // resets bonus views as they are hidden.
            for (int i = 0; i < Screens.Length; i++) {
                ToggleVisibility(Screens[i], false);
            }

            ToggleVisibility(screen, true);

            CurrentScreen = screen;
            UI.Camera.transform.position = Vector3.zero;
            this.RaiseTransitionComplete();
        }
    }

    /// <summary>
    /// Fades a solid-color overlay in, swaps screens while it is opaque, holds, fades out, waits,
    /// then reports completion. The hideUI parameter is not read.
    /// </summary>
    public IEnumerator SolidColorTransition(ScreenBehavior screen, Color color, float inTime, float waitTime, float outTime, float completionWaitTime, bool hideUI = false) {
        // Fade in
        this.FadeAlpha = 0;
        Fade = new Texture2D(1, 1);
        Fade.SetPixel(0, 0, color);
        Fade.Apply();

        while (FadeAlpha < 1) {
            // Alpha rises by deltaTime/inTime each step. With inTime 0.1, full opacity is reached
            // after about 0.1 s.
            FadeAlpha += Time.deltaTime / inTime;
            yield return new WaitForFixedUpdate();
        }

        FadeAlpha = 1;
        // Clears any background transition art and modal state at the fully covered midpoint.
        Background.SendMessage("HideTransition", SendMessageOptions.DontRequireReceiver);
        UI.Modal = ModalMode.Off;
        this.RaiseTransitionMidway();

        for (int i = 0; i < Screens.Length; i++) {
            ToggleVisibility(Screens[i], false);
        }

        ToggleVisibility(screen, true);
        CurrentScreen = screen;

        UI.Camera.transform.position = Vector3.zero;

        // Wait a little bit
        yield return new WaitForSeconds(waitTime);

        // Fade out
        while (FadeAlpha > 0) {
            FadeAlpha -= Time.deltaTime / outTime;
            yield return new WaitForFixedUpdate();
        }

        // Dropping the texture stops OnGUI from drawing the overlay.
        FadeAlpha = 0;
        Fade = null;

        yield return new WaitForSeconds(completionWaitTime);

        this.RaiseTransitionComplete();
    }

    /// <summary>
    /// Sets up a brief period when the spin button will be locked for.
    /// </summary>
    public void LockSpinButton(float delta) {
        // Example: at Time.time 10 with delta 0.5, spins are ignored until the time is past 10.5.
        this.ValidSpinTime = Time.time + delta;
    }

    /// <summary>
    /// Pressing spin always stops autospin and starts the hold timer.
    /// </summary>
    public void UISpin_Down() {
        this.spinDown = true;
        this.lastSpinClick = Time.time;
        StartCoroutine(this.HoldSpin());

        this.Autospinning = false;
    }

    /// <summary>
    /// On release, a normal tap spins. If the hold already started autospin, releasing does not add
    /// another spin. A tap during autospin stops it on press and spins once on release.
    /// </summary>
    public void UISpin_Up() {
        this.spinDown = false;

        if (!this.Autospinning) {
            this.UISpin();
        }
    }

    /// <summary>
    /// The 0.9 s check ignores an older coroutine after a release and re-press. Example: press at
    /// 0, release, press again at 0.5; the first coroutine fires at 1.0, sees only 0.5 s since the
    /// last press, and does nothing.
    /// </summary>
    public IEnumerator HoldSpin() {
        yield return new WaitForSeconds(1f);

        if (this.spinDown && (Time.time - this.lastSpinClick) >= 0.9) {
            this.Autospinning = true;
            this.UISpin();
        }

        yield return null;
    }

    public void UISpin() {
        // Strictly later than ValidSpinTime, so a spin exactly at the lock time is still ignored.
        if (this.ValidSpinTime < Time.time) {
            this.UI.ClearForSpin();

            if (this.CurrentScreen != null && this.CurrentScreen.GetComponent<SlotMachineView>() != null) {
                this.CurrentScreen.GetComponent<SlotMachineView>().Spin();
            }

            UI.HideGreenProgressiveToaster();
            UI.HideRedProgressiveToaster();
        }
    }

    /// <summary>
    /// Called by the UI confirm event and by pick-reward dialogs; expects ShowTransitionDialog to
    /// have set TransitionApproveAction.
    /// </summary>
    public void UITransitionConfirm() {
        this.Autospinning = false;
        this.UI.TransitionDialog.SetActive(false);
        this.TransitionApproveAction();
    }

    /// <summary>
    /// Finds the index of the highest bet not above current, moves it by direction, and clamps.
    /// Example: bets 100/200/500/1000 with current 300 give index 1, so +1 returns 500 and -1
    /// returns 100. A current of 0 or below falls back to the user's stored bet.
    /// </summary>
    public double AdjustBet(int direction, double current = 0) {
        if (current <= 0) {
            current = UserManager.Instance.User.BetAmount;

        }
        var betLevel = UserManager.Instance.User.Level.LevelNum;

        List<Bet> availableBets = CurrentSlotMachine.GetBetsForLevel(betLevel);

        int index = 0;
        for (int i = 0; i < availableBets.Count; i++) {
            // When current is below the lowest bet, index becomes -1. For bets 100/200 with
            // current 50, that is -1 before direction is added.
            if (availableBets[i].BetAmount > current) {
                index = i - 1;
                break;
            }
            else
                index = i;
        }

        index += direction;
        if (index < 0) {
            // With direction 0 and current below every bet, the start bet is the lowest when the
            // game defaults to min bet, the highest for players at level 1 or below, and the
            // lowest otherwise.
            if (direction == 0) {  // This means we are trying to find new default from the lowest available bet
                if (GameConfig.Instance.DefaultMinBet()) { // Machine is configured to min bet, meaning we need to start players at bet 0
                    index = 0;
                } else if (UserManager.Instance.User.Level.LevelNum <= 1) // New player means top it
                    index = availableBets.Count - 1;
                else
                    index = 0;
            }
            else {
                index = 0;
            }
        }
        else if (index >= availableBets.Count) {
            index = availableBets.Count - 1;
        }

        return availableBets[index].BetAmount;
    }

    /// <summary>
    /// Picks the bet closest to 4% of credits and ignores the current bet. Example: 10,000 credits
    /// give an ideal of 400; against 100/200/500/1000 the differences are 300, 200, 100 and 600, so
    /// 500 wins. A tie keeps the lower index, and the list must contain at least one bet.
    /// </summary>
    private double GetDefaultBet() {
        double currentBet = UserManager.Instance.User.BetAmount; // Check current bet
        double userCredits = UserManager.Instance.User.Credits; // How much money does the player have?
        double idealBet = (userCredits * 0.04);

        List<Bet> availableBets = CurrentSlotMachine.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);

        // Find ideal bet
        int index = 0;
        double diff = Math.Abs(idealBet - availableBets[0].BetAmount);
        for (int i = 0; i < availableBets.Count; i++) {
            double tempDiff = Math.Abs(idealBet - availableBets[i].BetAmount);
            if (tempDiff < diff) {
                index = i;
                diff = tempDiff;
            }
        }

        return availableBets[index].BetAmount;
    }

    /// <summary>
    /// Stops animations and autospin, steps the bet up one level, and shows a toaster only when the
    /// step crosses the qualifying threshold.
    /// </summary>
    public void UIAddBet() {
        if (this.UI.UIAdjustmentsAllowed) {
            this.CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
            this.Autospinning = false;
            if (this.SecondaryUIEnabled) {
                var oldQualifyingStatus = this.IsQualifyingBet;
                this.Bet = UserManager.Instance.SetBet(this.AdjustBet(1));
                this.ModifyProgressiveUI(oldQualifyingStatus != this.IsQualifyingBet);

                this.UI.ShowBetReminder();
            }
        }
    }
    /// <summary>
    /// Mirror of UIAddBet that steps one level down; it clamps at the lowest bet.
    /// </summary>
    public void UISubBet() {
        if (this.UI.UIAdjustmentsAllowed) {
            this.CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
            this.Autospinning = false;
            if (this.SecondaryUIEnabled) {
                var oldQualifyingStatus = this.IsQualifyingBet;
                this.Bet = UserManager.Instance.SetBet(this.AdjustBet(-1));
                this.ModifyProgressiveUI(oldQualifyingStatus != this.IsQualifyingBet);

                this.UI.ShowBetReminder();
            }
        }
    }

    /// <summary>
    /// Returns whether or not the active screen machine is progressive or not
    /// </summary>
    /// <returns>true if active machine is progressive</returns>
    public static bool IsMachineProgressive(string machineName) {
        // Requires both the "Progressive" experiment value of 1 and a progressive config for the
        // machine.
        return UserManager.Instance.GetExperiment("Progressive") == 1 && GameConfig.Instance.HasProgressiveConfigForMachine(machineName);
    }

    /// <summary>
    /// Exit to the lobby scene
    /// </summary>
    public void LoadLobby() {
        // Resets the modal state before the lobby loader scene loads.
        this.UI.Modal = ModalMode.Off;
        Application.LoadLevel("LobbyLoader");
    }

    /// <summary>
    /// Main slot machine being used as 'Play the full slot'. Will contain all results from features played
    /// </summary>
    public ScreenBehavior CurrentScreen { get; set; }

    /// <summary>
    /// StateMachine paired to the 'Play the full slot' MainSlot
    /// </summary>
    public ScreenStateMachine CurrentScreenStateMachine { get { return CurrentScreen.GetStateMachine(); } }

    /// <summary>
    /// SlotMachine being used with the active screen
    /// </summary>
    public Engine.SlotMachine CurrentSlotMachine {
        // Returns the machine of the first SlotMachineView in Screens order, which need not be
        // CurrentScreen. Returns null if there is none.
        get {
            foreach (ScreenBehavior s in Screens) {
                if (s is SlotMachineView) {
                    return (s as SlotMachineView).Machine;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Hides and shows some game UI elements.
    /// </summary>
    /// <param name="sb">ScreenBehavior object to activate or deactivate</param>
    /// <param name="value">Show (true) or hide (false)</param>
    public void ToggleVisibility(ScreenBehavior sb, bool value) {
        // A null screen is ignored, so unassigned feature screens can be toggled safely.
        if (sb == null) {
            return;
        }

        // A PickRandomBonusView resets when hidden and a DoubleOrNothingView when shown; in every
        // other case an IBonusView resets on either call.
        if (!value && sb is PickRandomBonusView) {
            ((PickRandomBonusView)sb).Reset();
        }
        else if (value && sb is DoubleOrNothingView) {
            ((DoubleOrNothingView)sb).Reset();
        }
        else if (sb is IBonusView) {
            ((IBonusView)sb).Reset();
        }

        sb.gameObject.SetActive(value);

        // Showing a screen tells the background its type through a message named by ScreenType.
        // Double-or-nothing uses the fixed name "DoubleOrNothing" instead.
        if (value) {
            if (sb is DoubleOrNothingView) {
                Background.SendMessage("DoubleOrNothing", SendMessageOptions.DontRequireReceiver);
            }
            else {
                Background.SendMessage(sb.ScreenType, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Get, set if the slot machine screen is currently auto spinning
    /// </summary>
    public bool Autospinning {
        // False when there is no current screen, when it has no SlotMachineView, or when its state
        // machine is not a SlotsStateMachine.
        get {
            if (CurrentScreen != null) {
                SlotMachineView view = CurrentScreen.GetComponent<SlotMachineView>();
                if (view != null) {
                    ScreenStateMachine ssm = view.GetStateMachine();
                    if (ssm is SlotsStateMachine) {
                        return ((SlotsStateMachine)ssm).Autospinning;
                    }
                }
            }

            return false;
        }
        set {
            // Auto-spin state machines skip the button art and sleep handling. Other machines
            // switch to the blue autospin art and keep the device awake while autospinning, then
            // restore the green art and start re-enabling sleep.
            if (!(this.CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() is AutoSpinSlotsStateMachine)) {
                if (value) {
                    this.UI.SetSpinButtonArt("ui_button_no_chrome_blue");
                    this.UI.AutoSpinTextObject.SetActive(true);
                    this.UI.SpinTextObject.SetActive(false);
                    this.UI.CancelReenableSleep();
                    Screen.sleepTimeout = SleepTimeout.NeverSleep;
                }
                else {
                    this.UI.SetSpinButtonArt("ui_button_no_chrome_green");
                    this.UI.SpinTextObject.SetActive(true);
                    this.UI.AutoSpinTextObject.SetActive(false);
                    this.UI.StartReenableSleep();
                }
            }

            (this.CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() as SlotsStateMachine).Autospinning = value;
        }
    }

    /// <summary>
    /// End the stats session when quitting or pausing
    /// </summary>
    void OnApplicationQuit() {
        StatsManager.Instance.SessionEnd();
    }

    /// <summary>
    /// Pausing ends the stats session; resuming starts a new one and collects incentives earned
    /// meanwhile.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            StatsManager.Instance.SessionEnd();
        }
        else {
            StatsManager.Instance.SessionStart();
            CheckIncentives();
        }
    }

    /// <summary>
    /// Send a message to the CurrentScreen of type SlotMachineView to show all available paylines
    /// </summary>
    public void ShowAllPaylines() {
        if (this.CurrentScreen is SlotMachineView) {
            (this.CurrentScreen as SlotMachineView).ShowAllPaylines();
        }
    }

    private double bet;
    /// <summary>
    /// Current amount of money bet on the active screen machine
    /// </summary>
    public double Bet {
        get {
            return this.bet;
        }
        set {
            this.bet = value;

            if (this.CurrentScreen is SlotMachineView) {
                // Only a payout whose symbol is named "Exp" affects the symbol value. Without one,
                // the pool value is left alone.
                var exp = (this.CurrentScreen as SlotMachineView).Config.Payouts.Find(p => p.Symbol.Name == "Exp");
                if (exp != null) {
                    SymbolViewPool.Instance.ChangeExpValue(exp.GetScaledPayout(value, UserManager.Instance.User).Count * UserManager.Instance.GetExpMultiplier());
                }
            }

            // Sets the UI from the backing field, after the Exp value has been refreshed.
            this.UI.Bet = bet;
        }
    }

    /// <summary>
    /// Percentage change to default spin speed taking experiments into account.
    /// </summary>
    public float SpinSpeedModifier {
        get {
            // Quick autospin gives a factor of 0.3 and needs all three: the experiment value 1, an
            // active autospin, and the user's setting.
            if (UserManager.Instance.GetExperiment("QuickAutospin") == 1 && this.Autospinning && UserManager.Instance.User.QuickAutoSpin) {
                return 0.3f;
            }

            return 1f;
        }
    }

    /// <summary>
    /// Request to display the free spin dialog.
    /// 
    /// This code attempts to account for lengths of sound files used in this dialog such that
    /// any background music is ducked for roughly the duration of the sound file played.
    /// </summary>
    /// <param name="amount"></param>
    public void DisplayFreeSpinDialog(double amount) {
        this.UI.DisplayFreeSpinDialog(amount);
        // The duck time is 5 seconds plus the value Play returns for the reward summary clip.
        this.DuckBGAudio(5f + SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardSummaryDialog") as AudioClip));
    }

    /// <summary>
    /// Duck the volume of the in game background music for a short amount of time.
    /// </summary>
    /// <param name="time">The number of seconds to duck the volume for.</param>
    public void DuckBGAudio(float time) {
        Background.SendMessage("DuckBGAudio", time, SendMessageOptions.DontRequireReceiver);
    }

    void UI_OnShakeScreen() {
        CurrentScreen.Shake();
    }

    void UI_OnMusicPlayed(float obj) {
        DuckBGAudio(obj);
    }

    /// <summary>
    /// checks to see if the player has any unexpired incentives, if they have at least one
    /// credit bonus the main UI is refreshed with an update to the amount of credits
    /// the user has.
    /// </summary>
    public void CheckIncentives() {
        // Stops looking at the first "Credits" resource. A credit reward refreshes the credits
        // display and logs an event. The user is saved in every case, even when there are no
        // rewards.
        var rewards = IncentiveManager.Instance.CollectRewards();
        bool creditBonus = false;

        foreach (Engine.Incentive incentive in rewards) {
            if (incentive.Reward != null && incentive.Reward.Count > 0) {
                foreach (Engine.Resource resource in incentive.Reward) {
                    if (resource.Name == "Credits") {
                        creditBonus = true;
                        break;
                    }
                }

                // no need to check the other rewards if we have already found the one
                // we are interested in
                if (creditBonus) {
                    break;
                }
            }
        }

        if (creditBonus) {
            this.UI.UpdateCredits(UserManager.Instance.User.Credits, false);
            StatsManager.Instance.QuickEvent("Incentives_ReceivedCredits");
        }

        UserManager.Instance.Save();
    }

    public bool TryRateAppFlow(double winMultiplier) {
        return this.UI.TryRateAppFlow(winMultiplier);
    }

    void UI_OnDoubleOrNothing() {
        if (this.OnDoubleOrNothing != null) {
            this.OnDoubleOrNothing();
        }
    }

    public void ToggleDoubleOrNothing(bool visible) {
        // An experiment value of 4 for "DON" always hides the button, whatever the caller asked.
        if (UserManager.Instance.GetExperiment("DON") == 4)
        {
            visible = false;
        }
        UI.ToggleDoubleOrNothing(visible);
    }

    public void ToggleWatchToEarn(bool visible) {
        // Ineligible players never see the button. An impression is logged only when it is shown.
        if (!AdManager.Instance.EligableForWatchToEarn()) {
            visible = false;
        }
        UI.ToggleWatchToEarn(visible);
        if (visible) {
            AdManager.Instance.LogEvent("watchToEarnButtonImpression", "megabet");
        }
    }

    public void ShowWatchToEarnDialog() {
        WatchToEarnDialog watchToEarnDialog = UI.DialogManager.CreateDialog<WatchToEarnDialog>("WatchToEarnDialog");
        watchToEarnDialog.Init("afterBonus");
        UI.DialogManager.Queue(watchToEarnDialog);
    }

    /// <summary>
    /// Checks once per second and only ever hides the button when no sale is active; it never shows
    /// it again. It runs until Unity stops this object's coroutines.
    /// </summary>
    IEnumerator SaleHUDButtonCheckCoroutine() {
        while (true) {
            if (SaleManager.Instance.ActiveSale == null) {
                UI.SaleHUDButton.gameObject.SetActive(false);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// "Front" is the position for normal play. UI for the machine will be displayed in it's corresponding slot on the screen, ex: "left" side
    /// "Center" centers the machine. UI for the machine will be hidden.
    /// </summary>
    public void ShiftSlotMachine(string position, bool animate = true) {
        // Moves both the main and the free-spin machine, so they stay in the same position. Either
        // one is skipped when it is unassigned.
        if (MainSlot != null) {
            MainSlot.GetComponent<SlotMachineView>().SetPosition(position, animate);
        }

        if (FreeSpinSlot != null) {
            FreeSpinSlot.GetComponent<SlotMachineView>().SetPosition(position, animate);
        }
    }

    /// <summary>
    /// The trigger point is passed as the message argument. Background receivers decide what effect
    /// it plays.
    /// </summary>
    public void TriggerEffect(TriggerPoint trigger) {
        Background.SendMessage("TriggerEffects", trigger, SendMessageOptions.DontRequireReceiver);
    }
}
