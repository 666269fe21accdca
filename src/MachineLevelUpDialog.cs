/*
 * Shows a machine level-up popup. Init sets the sprite named after the machine, the level and two
 * bonus amounts. Open grows the popup from zero scale over 0.5 s, and OK closes it and runs
 * OnClose once.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class MachineLevelUpDialog : DialogView 
{
    public tk2dSprite MachineImage;

    public tk2dUIItem OkButton;

    public tk2dTextMesh MachineLevelText;

    public tk2dTextMesh LevelUpBonusText;

    public tk2dTextMesh DailyBonusText;

    public System.Action OnClose { get; set; }

    public void Init(string machineName, int machineLevel, double levelUpBonus, double dailyBonus)
    {
        MachineImage.SetSprite(machineName);

        MachineLevelText.text = machineLevel.ToString();
        // "{0:n0}" groups whole numbers, for example 12500 as 12,500.
        LevelUpBonusText.text = string.Format("{0:n0}", levelUpBonus);
        DailyBonusText.text = string.Format("{0:n0}", dailyBonus);

        SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);
    }

    public override void Open()
    {
        gameObject.transform.localScale = Vector3.zero;
        HOTween.To(gameObject.transform, 0.5f,
            new TweenParms().Prop("localScale", new Vector3(1, 1, 1)));

        base.Open();
    }

    private void Start()
    {
        OkButton.OnClick += OnOkClick;
    }

    private void OnOkClick()
    {
        Close();

        if (OnClose != null)
        {
            OnClose();
        }

        // Cleared so that each assigned callback runs only once.
        OnClose = null;
    }
}
