/*
 * Shows the player level-up reward popup. Init picks a reward kind from the level's DialogType and
 * turns NewMachine and Bet into Credits when their reward does not apply. It then sets the image,
 * the texts, an optional VIP points block and the button layout, and starts entrance tweens and a
 * sound. Start wires OK to the ad hook, OnComplete and Close, and the machine button to Close and
 * then OnGotoNewMachine.
 */
using UnityEngine;
using System;
using Assets.SlotMachineLogic;
using Holoville.HOTween;
using Engine;
using Engine.Config;
using System.Linq;
using Parse;

public class LevelUpDialog : DialogView 
{
    public tk2dSprite RewardImage;

    public tk2dTextMesh RewardText;

    public tk2dTextMesh LevelText;

    public tk2dUIItem OKButton;

    public tk2dUIItem GotoMachineButton;

    public event EventHandler OnComplete;

    public event EventHandler OnGotoMap;

    public event Action OnGotoNewMachine;
    
    /// <summary>
    /// Flourishes positioned above the level-up image.
    /// </summary>
    public tk2dSprite FlairTL, FlairTR, FlairBL, FlairBR;
    
    // Use this for initialization
    void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
        GotoMachineButton.OnClick += GotoMachineButton_OnClick;
    }

    void GotoMachineButton_OnClick()
    {
        // Closes before raising the event, so listeners act after the dialog is closed.
        Close();
        if (OnGotoNewMachine != null)
            OnGotoNewMachine();
    }

    void OKButton_OnClick()
    {
        // The ad hook fires before OnComplete listeners run and before the dialog closes.
        AdManager.Instance.TriggerAdHook("after_level_up");
        if(OnComplete != null)
            OnComplete(this, EventArgs.Empty);

        Close();
    }

    //VIP Popup
    public GameObject VIPInfo;
    public tk2dTextMesh VIPPointText;

     
    public void Init(Level newLevel, bool hasNewBet)
    {
        // Resets to the plain layout, with OK alone at its default x, so only a NewMachine level
        // with a bundle shows the second button.
        GotoMachineButton.gameObject.SetActive(false);
        var newPos = OKButton.transform.localPosition;
        newPos.x = -4.153309f;//default for 'OK' position
        OKButton.transform.localPosition = newPos;

        var dType = newLevel.DialogType;
        
        if (newLevel.DialogType == "NewMachine")
        {
            // The bundle list depends on the user's "Bundles" experiment. A NewMachine level with
            // no bundle at this level, or with one named "ComingSoon", is shown as a credit grant
            // instead.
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

        // A dType with no matching case leaves the image and reward text as they were.
        switch (dType)
        {
            case "Credits":
                RewardImage.SetSprite("coins_large");
                // "n0" gives a grouped whole number, such as 25,000 for 25000.
                RewardText.text = "You have received\r\n" + newLevel.CreditGrant.ToString("n0") + " Credits!";
                break;
            case "Bet":
                RewardImage.SetSprite("levelup_imageMaxbet");
                RewardText.text = "Your Maximum bet\r\namount has increased!";
                break;
            case "XP":
                RewardImage.SetSprite("levelup_imageDiamond");
                RewardText.text = "Your bets will now\r\nyield more diamonds!";
                break;
            case "DailyBonus":
                RewardImage.SetSprite("coins_large");
                RewardText.text = "Your Daily Bonus\r\nis now " + newLevel.DailyBonus + " Credits!";
                break;
            case "NewMachine":
                RewardImage.SetSprite("levelup_imageNewmachine");
                RewardText.text = "You have unlocked\r\na new slot machine!";

                var bundle = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles")).Find(b => b.Level == newLevel.LevelNum);

                // The machine button appears only when a bundle is found, and OK moves to x -81 to
                // sit beside it.
                if (bundle != null)
                {
                    GotoMachineButton.gameObject.SetActive(true);

                    newPos.x = -81;//place it inside new machine dialog
                    OKButton.transform.localPosition = newPos;
                }
                break;
        }

        RewardText.Commit();
        LevelText.text = "Level " + newLevel.LevelNum;
        LevelText.Commit();

        //VIPCode
        if (VIPInfo != null && VIPPointText != null)
        {
            // The VIP block shows only when both references are set and VIPPurchaseDialog allows
            // it. It is hidden again when the level has no VIP points entry.
            bool showVIPInfo = VIPPurchaseDialog.CanShow();
            VIPInfo.SetActive(showVIPInfo);

            if (showVIPInfo && GameConfig.Instance.VIPPoints != null)
            {
                var points = GameConfig.Instance.VIPPoints.FirstOrDefault(p => p.Level == newLevel.LevelNum);

                if (points != null)
                {
                    VIPPointText.text = string.Format("+{0}\nVIP", points.Points);
                }
                else
                {
                    VIPInfo.SetActive(false);
                }
            }
        }

        //Animation begins here...
        HOTween.From(FlairTL.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-91.54235f, 12.71515f, 7.016357f)).Delay(0.7f));
        // From tweens run from the given value back to the current one. Together with the call
        // above, each flair slides in from its listed position, the top pair after 0.7 s and the
        // bottom pair after 0.9 s.
        HOTween.From(FlairBL.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(-133.8969f, -21.07611f, 3.7f)).Delay(0.9f));

        HOTween.From(FlairTR.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(88.20316f, 12.71515f, 7.016357f)).Delay(0.7f));
        HOTween.From(FlairBR.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(136.4521f, -21.07611f, 3.7f)).Delay(0.9f));
                
        // The reward image grows from 0.3 scale with overshoot after 0.5 s, while the whole dialog
        // grows from 0.3 scale over 1 s starting at once.
        HOTween.From(RewardImage.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f)).Delay(0.5f).Ease(EaseType.EaseOutBack));
        HOTween.From(transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(0.3f, 0.3f, 0.3f)).Ease(EaseType.EaseOutBack));
                
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);
        }
}
