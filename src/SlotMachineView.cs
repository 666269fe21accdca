/*
 * Runs one slot machine screen. Awake picks the spin state machine (the auto-spin one when
 * AutoSpin is set) and makes it the screen's StateMachine. Spin passes taps to that state machine,
 * which calls back into ShowStops, ShowWin and RaiseClearAnimations as a spin plays. Each reel is
 * a text mesh child made on first use, listing the rows the machine gives for that reel's stop.
 * The machine is looked up by MachineName on first access and then cached.
 */
using System;
using Engine;
using Holoville.HOTween;
using UnityEngine;

// A slot machine screen: its reels show their visible symbols as text, top to bottom.
public class SlotMachineView : ScreenBehavior
{
	public string MachineName;
	public bool AutoSpin;
	public tk2dTextMesh LinesText;
	SlotMachine machine;
	SlotsStateMachine slots;
	tk2dTextMesh[] reels;
	Vector3 front;

	public SlotMachine Machine
	{
		get
		{
			if (machine == null)
				machine = GameConfig.Instance.GetMachine(MachineName);
			return machine;
		}
	}

	public SlotConfig Config
	{
		get { return Machine.Config; }
	}

	public GameObject DooberTarget { get; set; }
	public bool DragModeEnabled { get; set; }

	void Awake()
	{
		slots = AutoSpin ? new AutoSpinSlotsStateMachine(this) : new SlotsStateMachine(this);
		StateMachine = slots;
		// Taken before SetPosition can move the screen, so it stays the play position that every
		// non-Center SetPosition returns to.
		front = transform.localPosition;
	}

	void Start()
	{
		// A new int array is all zeros, so every reel first shows stop 0.
		ShowStops(new int[Config.Reels.Count]);
	}

	void OnDisable()
	{
		slots.Stop();
	}

	public void BuildEffects()
	{
		if (reels != null)
			return;
		reels = new tk2dTextMesh[Config.Reels.Count];
		for (int i = 0; i < reels.Length; i++)
		{
			GameObject reel = new GameObject("Reel" + (i + 1));
			reel.transform.parent = transform;
			reels[i] = reel.AddComponent<tk2dTextMesh>();
		}
	}

	public void ShowStops(int[] stops)
	{
		BuildEffects();
		// stops needs at least one entry per reel.
		for (int i = 0; i < reels.Length; i++)
			reels[i].text = string.Join(" / ", Array.ConvertAll(Machine.GetRows(i, stops[i]), s => s.Name));
	}

	public void ShowWin(double win)
	{
		LinesText.text = "Win " + Util.CreditFormat(win);
	}

	public void RaiseClearAnimations()
	{
		LinesText.text = string.Empty;
	}

	public void RaiseAnimationComplete()
	{
		slots.AnimationComplete();
	}

	public void StopAnimations(bool b)
	{
		HOTween.Kill(transform);
		RaiseClearAnimations();
	}

	// nothing renders here, so a snapshot is an empty stand-in object at the screen's place
	public GameObject TakeSnapshot(Camera camera)
	{
		GameObject snapshot = new GameObject(name + "Snapshot");
		snapshot.transform.position = transform.position;
		snapshot.SetActive(false);
		return snapshot;
	}

	public void Spin()
	{
		slots.Spin();
	}

	public void ShowAllPaylines()
	{
		LinesText.text = Config.Paylines.Count + " lines";
	}

	// "Center" centers the machine, any other position puts it back where it plays
	public void SetPosition(string position, bool animate)
	{
		Vector3 target = front;
		if (position == "Center")
			target.x = 0;
		if (animate)
			HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", target));
		else
			transform.localPosition = target;
	}
}
