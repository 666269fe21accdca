/*
 * Second version of the level-up reward popup. Init resolves the reward kind as LevelUpDialog does
 * and fills one centred reward line. When VIP points apply it schedules a VIP toaster 1.4 s later;
 * otherwise it lowers the reward block. OK and the close button both run the ad hook, OnComplete
 * and an animated OnClose that cancels or dismisses the toaster, and the machine button closes at
 * once and raises OnGotoNewMachine.
 */
using UnityEngine;
using System;
using Assets.SlotMachineLogic;
using Holoville.HOTween;
using Engine;
using Engine.Config;
using System.Linq;
using Parse;

public class LevelUpV2Dialog : DialogView 
{
    public tk2dSprite LevelImage;

    public tk2dTextMesh LevelText;

    public tk2dUIItem OKButton;

    public tk2dUIItem GotoMachineButton;

    public tk2dUIItem CloseButton;

    public event EventHandler OnComplete;

    public event EventHandler OnGotoMap;

    public event Action OnGotoNewMachine;
    
    // Flourishes positioned above the level image
    public tk2dSprite FlairTL, FlairTR, FlairBL, FlairBR;

    public GameObject RewardObject;
    public tk2dSprite RewardImage;
    public tk2dTextMesh RewardTitle;
    public tk2dTextMesh RewardText;
    public tk2dTextMesh RewardTextMiddle;

    public GameObject VIPRewardObject;
    public tk2dTextMesh VIPRewardText;

    /// <summary>
    /// Set by the delayed tween's callback, so it stays null until 1.4 s after Init; OnClose
    /// dismisses it.
    /// </summary>
    Assets.SlotMachineLogic.ToasterConfig VIPToaster = null;
    /// <summary>
    /// Kept so that OnClose can stop the pending toaster before it appears.
    /// </summary>
    Holoville.HOTween.Tweener VIPToasterTween = null;

    // Use this for initialization
    void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
        GotoMachineButton.OnClick += GotoMachineButton_OnClick;
        CloseButton.OnClick += OKButton_OnClick;
    }

    void GotoMachineButton_OnClick()
    {
        // Closes without the shrink tween, then raises the event.
        OnClose(false);
        if (OnGotoNewMachine != null)
            OnGotoNewMachine();
    }

    void OKButton_OnClick()
    {
        AdManager.Instance.TriggerAdHook("after_level_up");

        if(OnComplete != null)
            OnComplete(this, EventArgs.Empty);
        
        OnClose();
    }

    /// <summary>
    /// Kills the pending toaster tween first, so a dialog closed within 1.4 s never shows the
    /// toaster, then dismisses a toaster that is already showing. With animate true the dialog
    /// shrinks to zero over 0.25 s and calls Close when done; otherwise it closes at once.
    /// </summary>
    public void OnClose(bool animate = true)
    {
        UILogic ui = (UILogic)FindObjectOfType(typeof(UILogic));

        if (VIPToasterTween != null)
        {
            VIPToasterTween.Kill();
        }

        if (VIPToaster != null)
        {
            ui.Toaster.DismissToaster(VIPToaster);
        }

        if (animate)
        {
            HOTween.To(transform, 0.25f, new TweenParms().Prop("localScale", new Vector3(0.0f, 0.0f, 0.0f)).OnComplete( () => { Close(); }) );
        }
        else
        {
            Close();
        }
    }

    public void Init(Level newLevel, bool hasNewBet, double newBet)
    {
        // CloseButton appears only together with the machine button in the NewMachine layout.
        GotoMachineButton.gameObject.SetActive(false);        
        CloseButton.gameObject.SetActive(false);
        
        var dType = newLevel.DialogType;

        if (newLevel.DialogType == "NewMachine")
        {
            var bundle = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles")).Find(m => m.Level == newLevel.LevelNum);
            if (bundle == null || bundle.Name == "ComingSoon")
            {
                dType = "Credits";
            }
        }
        else if (newLevel.DialogType == "Bet")
        {
            if(!hasNewBet)
                dType = "Credits";
        }

        // The previous level is used only for the XP percentage.
        var prevLevel = GameConfig.Instance.Levels.Find(l => l.LevelNum == newLevel.LevelNum - 1);

        switch (dType)
        {
            case "Credits":
                RewardImage.SetSprite("Icon-Credits");
                RewardTextMiddle.text = "+" + newLevel.CreditGrant.ToString("n0") + " Credits";
                RewardTitle.text = string.Empty;
                RewardText.text = string.Empty;
                break;
            case "Bet":
                RewardImage.SetSprite("Icon-More-Credits");
                RewardTextMiddle.text = "Max Bet increased to " + newBet.ToString("n0") + "!";
                RewardTitle.text = string.Empty;
                RewardText.text = string.Empty;
                break;
            case "XP":

                var expMult = prevLevel.ExpSpinMultiplier;
                var currentExpMult = newLevel.ExpSpinMultiplier;

                // Rounds down the relative rise in the multiplier. For example, 1.2 before and 1.5
                // now give floor((1.25 - 1) * 100) = 25.
                var dif = System.Math.Floor(((currentExpMult / expMult) - 1) * 100);

                RewardImage.SetSprite("Icon-More-Gems");
                RewardTextMiddle.text = "Bets yield " + dif + "% more Diamonds!";
                RewardTitle.text = string.Empty;
                RewardText.text = string.Empty;

                break;
            case "DailyBonus":
                RewardImage.SetSprite("Icon-Bigger-Bonus");
                RewardTextMiddle.text = "Daily Bonus increased to " + newLevel.DailyBonus.ToString("n0") + " Credits";
                RewardTitle.text = string.Empty;
                RewardText.text = string.Empty;
                break;
            case "NewMachine":
                var bundle = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles")).Find(b => b.Level == newLevel.LevelNum);

                RewardImage.SetSprite("Icon-New-Machine");
                RewardTextMiddle.text = "New machine unlocked!";
                RewardTitle.text = string.Empty;
                RewardText.text = string.Empty;

                // When a bundle is found, the machine and close buttons replace OK.
                if (bundle != null)
                {
                    GotoMachineButton.gameObject.SetActive(true);
                    CloseButton.gameObject.SetActive(true);
                    OKButton.gameObject.SetActive(false);
                }
                break;
        }

        RewardText.Commit();
        LevelText.text = newLevel.LevelNum.ToString();
        LevelText.Commit();

        //VIPCode
        bool VIPToasterExists = false;

        if (VIPRewardObject != null && VIPRewardText != null)
        {
            bool showVIPInfo = VIPPurchaseDialog.CanShow();
            VIPRewardObject.SetActive(showVIPInfo);

            if (showVIPInfo)
            {
                var points = GameConfig.Instance.VIPPoints.FirstOrDefault(p => p.Level == newLevel.LevelNum);

                if (points != null)
                {
                    VIPRewardText.text = string.Format("+{0} VIP Points", points.Points);

                    // The tween moves the OK button by a negligible offset, so in practice it runs
                    // its OnComplete after 1.4 s. That callback shows the VIP toaster and stores
                    // it for OnClose.
                    VIPToasterTween = HOTween.From(OKButton.transform, 1.4f, new TweenParms()
                       .Prop("localPosition", OKButton.transform.localPosition + new Vector3(0.000001f, 0, 0)).OnComplete(() =>
                       {
                           UILogic ui = (UILogic)FindObjectOfType(typeof(UILogic));
                           VIPToaster = ui.ShowVIPToaster(new Assets.SlotMachineLogic.ToasterConfig()
                           { IgnoreDuration = true });
                       })
    );

                    VIPToasterExists = true;

                }
                else
                {
                    VIPRewardObject.SetActive(false);
                }
            }
        }

        // Without VIP points the reward block moves down 25 units.
        if (!VIPToasterExists)
        {
            RewardObject.transform.localPosition = new Vector3(RewardObject.transform.localPosition.x, RewardObject.transform.localPosition.y - 25, RewardObject.transform.localPosition.z);
        }
        //VIP Code END

        //Animation begins here...
        HOTween.From(FlairTL.transform, 0.35f, new TweenParms().Prop("localPosition", new Vector3(-70f, 75f, 0)).Delay(0.5f));
        // Together with the line above, the flairs slide in from these positions over 0.35 s after
        // a 0.5 s delay.
        HOTween.From(FlairTR.transform, 0.35f, new TweenParms().Prop("localPosition", new Vector3(70f, 75f, 0)).Delay(0.5f));

        HOTween.From(FlairBL.transform, 0.35f, new TweenParms().Prop("localPosition", new Vector3(-112f, 75f, -1)).Delay(0.5f));
        HOTween.From(FlairBR.transform, 0.35f, new TweenParms().Prop("localPosition", new Vector3(112f, 75f, -1)).Delay(0.5f));

        // The level image grows from zero after 0.5 s and the dialog grows from 0.3 scale at once,
        // both with overshoot.
        HOTween.From(LevelImage.transform, 0.75f, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Delay(0.5f).Ease(EaseType.EaseOutBack));
        HOTween.From(transform, 0.75f, new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f)).Ease(EaseType.EaseOutBack));

        SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);
    }
}
