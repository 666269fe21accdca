using System;
using UnityEngine;

public class MapCard : DownloadableLobbyCard
{
	public tk2dTextMesh DescriptionText;
	public tk2dSprite HeaderSprite;
	public tk2dSprite Background;
	public GameObject ProgressiveBackground;
	public tk2dUIItem PlayButton;
	public string LoadType;
	public string MachineName;
	public bool IsProgressive;

	public event EventHandler<MachineClickedEvent> OnPlayClicked;

	void Awake()
	{
		PlayButton.OnClick += PlayClicked;
	}

	void Start()
	{
		// every card has a play button: name it after the machine so each can be told apart
		PlayButton.name = "Play" + MachineName;
	}

	void PlayClicked()
	{
		if (OnPlayClicked != null)
			OnPlayClicked(this, new MachineClickedEvent { MachineName = MachineName, LoadType = LoadType });
	}
}
