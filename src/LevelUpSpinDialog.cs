/*
 * Shows a level-up popup with a spin count. Init grows it from zero scale and fills the texts. OK
 * and the spin button both close it and run OnClose once, and the spin button then also runs
 * OnGotoWheel.
 */
using UnityEngine;
using System;
using Assets.SlotMachineLogic;
using Holoville.HOTween;

public class LevelUpSpinDialog : DialogView 
{
    public tk2dTextMesh LevelText;

    public tk2dTextMesh SpinText;

    public tk2dUIItem OkButton;

    public tk2dUIItem SpinButton;

    public System.Action OnClose { get; set; }

    public System.Action OnGotoWheel { get; set; }

    public void Init(int level, int spins)
    {
        gameObject.transform.localScale = Vector3.zero;

        HOTween.To(gameObject.transform, 0.5f,
            new TweenParms().Prop("localScale", new Vector3(1, 1, 1)));
        
        LevelText.text = level.ToString();
        SpinText.text = spins.ToString();

        SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);
    }

    private void Start()
    {
        if (OkButton != null)
        {
            OkButton.OnClick += CloseDialog;
        }

        if (SpinButton != null)
        {
            SpinButton.OnClick += OnSpinClick;
        }
    }

    private void OnSpinClick()
    {
        CloseDialog();
        if (OnGotoWheel != null)
            OnGotoWheel();
    }

    private void CloseDialog()
    {
        Close();

        if (OnClose != null)
        {
            OnClose();
        }

        // Cleared after the call so that a later close does not run the callback again.
        OnClose = null;
    }
}
