using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.MultiPromo;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

public class LobbyLogic : MonoBehaviour
{
	protected GameObject LobbyBGInstance;
	public static GameObject LobbyBG = null;
	public event EventHandler<SlotSelectEventArgs> OnSlotSelected;
	public event EventHandler TransitionComplete;
	public event Action ReloadLobby;
	
	public LobbyLevelUI LevelUI;

	public List<MapCard> Cards;
	public MapCard MapCardPrefab;
	public MapDot MapDotPrefab;

	public GameObject MapContent;
	public GameObject MapBG;
	public tk2dUIScrollableArea MapScroll;
	public tk2dUIItem ScrollLeftButton;
	public tk2dUIItem ScrollRightButton;
	public tk2dUIItem CrossPromoSprite;
	public tk2dUIItem PurchaseButton;
	public tk2dUIItem CollectButton;
	public tk2dUIItem MenuButton;
	public GameObject NextBonusInText;
	public GameObject CollectText;
	public GameObject BonusText;
	public tk2dUIItem HighRollerButton;
	public tk2dUIItem WatchButton;
	public tk2dUIItem SaleButton;
	public tk2dTextMesh SaleTimer;

	public tk2dUIItem FacebookButton;
	public tk2dUIItem GiftButton;
	public tk2dUIItem MuteButton;
	public tk2dSprite MuteOnSprite;
	public tk2dSprite MuteOffSprite;
	public UIBadge GiftBadge;
	public MFSDialog MFSDialog;
	public FBGiftInbox GiftInbox;
	public FBLoginPrompt LoginDialog;

	public tk2dTextMesh CreditsText;

	public GameObject ModalBG;
	public DooberEmitter LobbyCoinEmitter;
	public DooberEmitter CoinEmitter;
	public FlyupText FlyupTextPrefab;
	public tk2dSpriteCollectionData LobbySpriteData;
	public static tk2dSpriteCollectionData LobbyCardData;

	public VIPLobbyView VIPCardView;
	public tk2dUIItem VIPLoungeButton;

	public MultiPromoDialog MultiPromoDialogPrefab;

	public float ScrollButtonInterval = 0.1f;

	public tk2dUIItem NextLobbyButton;
	public tk2dUIItem LastLobbyButton;

	public AudioSource Music;
	public AudioClip WelcomeAudio;
	public AudioClip BonusReadyAudio;
	public tk2dSpriteCollectionData BGData;

	public UserModNotif ModNotif;

	private UILogic UI;

	public LoadTarget LoadTarget;

	private LobbyLoader Loader;
	private bool LoadingLobby;

	private tk2dUIItem NextButtonInstance;
	private tk2dUIItem LastButtonInstance;

	private bool transitioningToHighRoller;

	private CrossPromoConfig crossPromoConfig = new CrossPromoConfig();

	private GameObject VIPCardInstance;

	private Tweener scrollTween;

	void Start()
	{
		Debug.Log("Lobby Loaded");
		
		StatsManager.Instance.QuickEvent("Lobby_Started");
		
		UI = (UILogic)FindObjectOfType(typeof(UILogic));
		UI.Camera.gameObject.SetActive(false);
		
		Application.targetFrameRate = 60;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		GameStateMachine.Instance.Lobby = this;
		
		if (GameStateMachine.Instance.CurrentState is InitLoadingGameState || GameStateMachine.Instance.CurrentState is LobbyGameState)
		{
			GameStateMachine.Instance.TransitionTo(new LobbyGameState());
		}
		
		try
		{
			SetupUI();
			UserManager.Instance.ResetBonuses();
			UserManager.Instance.Save(true);

		}
		catch (Exception e)
		{
			Debug.LogError(e.Message);
		}
		
		//Remove Loadtarget objects
		UnityEngine.Object[] objs = FindObjectsOfType(typeof(LoadTarget));
		foreach (var o in objs)
		{
			if (o != LoadTarget)
				Destroy(((LoadTarget)o).gameObject);
		}

		if (!AdManager.Instance.LoadedLobbyOnce && UserManager.Instance.User.Exp > 0)
		{
			if (DateTime.Now - UserManager.Instance.User.LastCollection < TimeSpan.FromMinutes(UserManager.Instance.User.DailyBonusMinuteDuration))
			{
				SlotsAudioManager.Instance.Play(WelcomeAudio, 1f);
			}
			else
			{
				SlotsAudioManager.Instance.Play(BonusReadyAudio, 1f);
			}
		}

		CheckIncentives();
		IncentiveManager.Instance.FlushAndCreateNoonIncentive();

		StartCoroutine(this.SaleCheckCoroutine());
		StartCoroutine(this.DoNetworkUpdates());
		StatsManager.Instance.ForceUpload();
		
		StatsManager.Instance.QuickEvent("Lobby_StartCompleted");

		UserManager.Instance.CheckForCompletedAchievements();

		if (Music != null)
		{
			if(UserManager.Instance.User.MuteMusic)
				Music.volume = 0f;
			else
				Music.volume = 1f;
		}

		SaleButton.gameObject.SetActive(false);
		SaleDialog s;
		if(SaleManager.Instance.ActiveSale!=null)
		{
			s = UI.ShowSaleDialog();
			s.Initialize(PurchaseDialog_OnPurchaseComplete);

		}

		UserManager.Instance.User.OnCreditsChanged += HandleOnCreditsChanged;


		bool showVIPView = VIPPurchaseDialog.CanShow();
		VIPCardView.Initialize();
		if (VIPLoungeButton != null)
		{
			bool showVIPButton = VIPMemberDialog.CanShowVIPContent() && showVIPView;
			VIPLoungeButton.gameObject.SetActive(showVIPButton);

			if (showVIPButton)
			{
				VIPLoungeButton.OnClick += delegate
				{
					StatsManager.Instance.LogEvent("vipLobbyEnterClick", new Dictionary<string, object>());
					Application.LoadLevel("VIPLounge");
				};
			}
		}

		if (UserManager.Instance.User.IsFBUser && !TriedFBSync)
		{
			TriedFBSync = true;
			if (FB.IsInitialized)
			{
				StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
			}
			else
			{
				UserManager.Instance.OnFBInitialized += () =>
				{
					try
					{
						StartCoroutine(UserManager.Instance.TryFacebookPersistenceSync());
					}
					catch
					{
						Debug.Log("FB didnt initialize while user was in the lobby");
					}
				};
			}
		}

		PersistedLogicManager.Instance.SetMachineFilter(string.Empty);

		if (GameConfig.Instance.ProgressiveJackpotConfigs != null && GameConfig.Instance.ProgressiveJackpotConfigs.Count > 0)
		{
			PersistedLogicManager.Instance.StartJackpotResetLogic();
		}
		else
		{
			PersistedLogicManager.Instance.SuspendJackpotResetLogic();
		}

		if (!PersistedLogicManager.Instance.TournamentManger.Ready && !PersistedLogicManager.Instance.TournamentManger.InializingUser)
		{
			PersistedLogicManager.Instance.TournamentManger.GetPlayer();
		}

		GiftBadge.Hide();
		if (FB.IsLoggedIn)
		{
			FacebookManager.Instance.GetRequests(requests =>
				{
					if(requests!=null)
					{
						GiftBadge.Show(requests.Count);
					}
				}, false);
		}
		else
		{
			TryShowFBLogin();
		}


		AdManager.Instance.PreloadAds();

		//Destroy any previous slot that is probbably still in memory.
		if (!string.IsNullOrEmpty(SlotLoader.LatestMachine))
		{
			System.GC.Collect();
			Resources.UnloadUnusedAssets();
		}
	}
	
	private IEnumerator LoadCrossPromoConfig()
	{
		yield return StartCoroutine(crossPromoConfig.LoadFromWeb());
		
		if(crossPromoConfig.Loaded) OnCrossPromoConfigLoaded();
	}
	
	private void OnCrossPromoConfigLoaded()
	{
		UserManager.Instance.CrossPromosLoaded = true;
		UserManager.Instance.CrossPromos = crossPromoConfig.CrossPromotions;
	}

	void UpdateLobbyMusicVolume()
	{
		var audio = LobbyBGInstance == null ? null : LobbyBGInstance.GetComponent<AudioSource>();

		if (UserManager.Instance.User.MuteMusic)
		{
			if (audio != null)
				audio.volume = 0f;
			if (Music != null)
				Music.volume = 0f;
		}
		else
		{
			if (audio != null)
				audio.volume = 1f;
			if (Music != null)
				Music.volume = 1f;
		}
	}

	void UpdateTournamentSettings()
	{
		UserManager.Instance.User.MuteSound = !UserManager.Instance.User.MuteSound;
	}

	void OnDestroy()
	{
		UserManager.Instance.User.OnCreditsChanged -= HandleOnCreditsChanged;
		MultiPromoConfig.Instance.OnPreloadComplete -= multiPromoConfig_OnPreloadComplete;
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}

		if (Loader != null && Loader.Request!=null)
		{
			tk2dUIProgressBar progressBar = null;
			if (NextButtonInstance != null)
			{
				progressBar = (tk2dUIProgressBar)NextButtonInstance.GetComponentInChildren(typeof(tk2dUIProgressBar));
				if (progressBar != null)
				{
					progressBar.Value = Loader.Request.progress;
				}
			}

			if (LastButtonInstance != null)
			{
				progressBar = (tk2dUIProgressBar)LastButtonInstance.GetComponentInChildren(typeof(tk2dUIProgressBar));
				if (progressBar != null)
				{
					progressBar.Value = Loader.Request.progress;
				}
			}
		}

		UserManager.Instance.CheckAndRunDelayedActions();
	}

	IEnumerator SaleCheckCoroutine()
	{
		while (true)
		{
			if(SaleManager.Instance.ActiveSale != null)
			{
				if(!SaleButton.gameObject.activeSelf)
					SaleButton.gameObject.SetActive(true);

				var s = SaleManager.Instance.FormatRemainingTime(SaleManager.Instance.ActiveSale);
				if(s != SaleTimer.text)
				{
					SaleTimer.text = s;
					SaleTimer.Commit();
				}
			}
			else if(SaleButton.gameObject.activeSelf)
			{
				SaleButton.gameObject.SetActive(false);
			}

			yield return new WaitForSeconds(1f);
		}
	}


	public void CheckIncentives()
	{
		List<Incentive> rewards = IncentiveManager.Instance.CollectRewards();
		IncentiveManager.Instance.RefreshIncentives();

		bool getCreditsDoobers = false;

		foreach (Incentive r in rewards)
		{
			if (r.Reward != null && r.Reward.Count > 0)
			{
				foreach (var res in r.Reward)
				{
					if (res.Name == "Credits")
					{
						getCreditsDoobers = true;
						break;
					}
				}

				if (getCreditsDoobers)
					break;
			}
		}

		if (getCreditsDoobers)
		{
			UpdateCredits(UserManager.Instance.User.Credits);
			SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/CreditsRollUp"), 1f);
			SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/PayoutSound"), 1f);

			StatsManager.Instance.QuickEvent("Incentives_ReceivedCredits");
		}

		UserManager.Instance.Save();
	}

	IEnumerator DoNetworkUpdates()
	{
		//try to lazy update bundles.bytes and lobby info.
		using (WWW bundlewww = new WWW(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/Bundles.bytes"))
		{
			yield return bundlewww;

			if (string.IsNullOrEmpty(bundlewww.error))
			{
				try
				{
					System.IO.Stream data = new System.IO.MemoryStream(bundlewww.bytes);
					var bundle = new Engine.BundleConfig(data);
					UserManager.Instance.User.LastBundleConfig = bundle;

					Debug.Log("Bundle file loaded from Net");

					System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + PreLobbyLogic.DISK_BUNDLE_BYTES_NAME, bundlewww.bytes);
				}
				catch (Exception e)
				{
					Debug.LogError("Exception while retrieving bundle file from net:\n" + e.ToString());
				}
			}
		}

		using (WWW usermodwww = new WWW(PlatformConstants.REMOTE_GAME_BASE + "/Users/" + UserManager.Instance.User.UserID + "/UserMod.bytes"))
		{
			yield return usermodwww;
			if (string.IsNullOrEmpty(usermodwww.error))
			{
				try
				{
					StatsManager.Instance.QuickEvent("UserMod_Found", true);
					System.IO.Stream data = new System.IO.MemoryStream(usermodwww.bytes);
					Engine.UserMod userMod = new Engine.UserMod(data);
					if (userMod.TryExecuteMod(UserManager.Instance.User))
					{
						StatsManager.Instance.LogEvent("UserMod_Executed", new Dictionary<string, object>{{"Version", userMod.Version}}, false, 0, true);

						if (!string.IsNullOrEmpty(userMod.Message))
						{
							ModNotif.Text.text = userMod.Message;
							ModNotif.Text.Commit();
							ModNotif.gameObject.SetActive(true);
							ModalBG.SetActive(true);

							if (ReloadLobby != null)
							{
								ReloadLobby();
							}
						}
					}

					if (userMod.Experiments != null)
					{
						foreach (var exp in userMod.Experiments)
						{
							UserManager.Instance.SetExperimentOverride(exp.Name, exp.Value);
						}
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Exception while retrieving usermod file from net:\n" + e.ToString());
				}
			}
			else
			{
				Debug.Log("No UserMod found!");
			}
		}

		StatsManager.Instance.SendExperimentStats();

		// kick off preloading process. Don't yield on it because it won't finish for a very long while.
		StartCoroutine(AssetBundleManager.Instance.PreloadLoop(0f, 5f));

		if(!UserManager.Instance.CrossPromosLoaded)
			yield return StartCoroutine("LoadCrossPromoConfig");

		StartCoroutine(AdRedeemScan());

		CrossPromotion promo;
		if (TryGetCrossPromo(out promo))
		{
			StartCoroutine(SetupPromoImage(promo, promo.ImageURL));
			CrossPromoSprite.OnClick += () =>
			{
				UserManager.Instance.RegisterCrossPromoClick(promo);
				string outlink = Util.SetAdjustParams(promo.LinkURL, promo.ID, "Game", PlatformConstants.LINK_SCHEME);
				Application.OpenURL(outlink);

				StatsManager.Instance.LogEvent("CrossPromoClick", new Dictionary<string, object>{
						{"promoID", promo.ID}, 
						{"source", promo.Placement},
						{"version", "V_1.0"},
					});
			};
		}

		if (AdManager.Instance.LoadedLobbyOnce)
		{
			AdManager.Instance.TriggerAdHook("return_to_lobby");
		}
		else
		{
			AdManager.Instance.TriggerAdHook("session_start");
			AdManager.Instance.LoadedLobbyOnce = true;
		}

		//Load Multi-promo
		if (UserManager.Instance.GetExperiment("MultiPromoDisabled") == 0)
		{
			yield return StartCoroutine(MultiPromoConfig.Instance.LoadFromWeb());

			//Preload up to first 8 for displaying while waiting
			if (MultiPromoConfig.Instance.Loaded && UserManager.Instance.User.Level.LevelNum > 5 && !MultiPromoConfig.Instance.Preloaded)
			{
				int max = Mathf.Min(8, MultiPromoConfig.Instance.ValidMultiPromo.Entries.Count);
				for(int i = 0; i < max; i++)
				{
					StartCoroutine(MultiPromoConfig.Instance.PreloadEntryImage(MultiPromoConfig.Instance.ValidMultiPromo.Entries[i].ImageURL));
				}
			}
		}

		AssetBundleManager.Instance.DownloadNewData();

    }
	#region Cross Promo
	private bool TryGetCrossPromo(out CrossPromotion promo)
	{
		promo = null;

		// no lobby configured to allow them
		if (CrossPromoSprite==null)
		{
#if UNITY_EDITOR
			Debug.Log("Skipping Cross promo load as no promo sprite was found in this lobby");
#endif
			return false;
		}

		// lvl restrict
		if (UserManager.Instance.User.Level.LevelNum <= 5)
		{
#if UNITY_EDITOR
			Debug.Log("Skipping Cross promo load as user did not meet level restriction");
#endif
			return false;
		}

		// kill switch experiment
		if (UserManager.Instance.GetExperiment("CrossPromoDisabled") != 0)
		{
#if UNITY_EDITOR
			Debug.Log("Skipping Cross promo load as corss promos were disabled with an experiment");
#endif
			return false;
		}

		// only lobby 1 for now
		if (UserManager.Instance.User.CurrentLobby != 1)
		{
#if UNITY_EDITOR
			Debug.Log("Skipping Cross promo load as user wasn't in the 1st lobby");
#endif
			return false;
		}

		// Exclude depositors experiment
		if(UserManager.Instance.User.Stats.PayerStatus && 
			UserManager.Instance.GetExperiment("CrossPromoExcludePayers") != 0)
		{
#if UNITY_EDITOR
			Debug.Log("Skipping Cross promo load as user had deposited and Cross promos were not availabe for that audience");
#endif
			return false;
		}

		promo = UserManager.Instance.GetCrossPromotion("Lobby");
		if (promo == null)
		{
#if UNITY_EDITOR
			Debug.Log("Skipping Cross promo load as did not find any qualifying promo for the lobby");
#endif
			return false;
		}

		return true;
	}

	public IEnumerator SetupPromoImage(CrossPromotion promo, string image)
	{
		Debug.Log("Attempting load of: " + image);
		using (WWW imageDownload = new WWW(image))
		{
			yield return imageDownload;

			if (String.IsNullOrEmpty(imageDownload.error))
			{
				Debug.Log("Image loaded");
				tk2dSpriteCollectionData promoSpriteData =
					tk2dSpriteCollectionData.CreateFromTexture(imageDownload.texture,
						tk2dSpriteCollectionSize.Default(),
						new string[] {"Image"},
						new Rect[]
						{
							new Rect(0f,
								0f,
								imageDownload.texture.width,
								imageDownload.texture.height)
						},
						new Vector2[]
						{
							new Vector2(
								imageDownload.texture.width/2f,
								imageDownload.texture.height/2f)
						});

				CrossPromoSprite.GetComponent<tk2dSprite>().SetSprite(promoSpriteData, "Image");

				CrossPromoSprite.gameObject.SetActive(true);

				UserManager.Instance.RegisterCrossPromoFirstView(promo);
				StatsManager.Instance.LogEvent("CrossPromoView", new Dictionary<string, object>{
					{"promoID", promo.ID}, 
					{"source", promo.Placement},
					{"version", "V_1.0"},
				});
			}
			else
			{
				Debug.Log("Error loading profile image: " + image);
			}
		}
	}
	#endregion

	void SetupUI()
	{
		int lobbyLevel = UserManager.Instance.User.CurrentLobby;
		Debug.Log("LOBBY LEVEL: " + lobbyLevel);
		
		BundleDescription[] descs = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"))
			.FindAll(b => LobbyCardData.GetSpriteIdByName(b.Name, -1) != -1 && b.Lobby > 0)
			.OrderBy(b => b.Level).ToArray();
		
		LobbyConfig lobbyConfig = UserManager.Instance.User.LastBundleConfig.GetLobbyConfig(lobbyLevel);
		
		int firstLevelIndex = Radical.FindIndex(descs, b => b.Lobby == lobbyLevel);
		int lastLevelIndex = Radical.FindIndex(descs, b => b.Lobby == (lobbyLevel + 1));
		
		if (firstLevelIndex < 0)
			firstLevelIndex = 0;
		if (lastLevelIndex < 0)
			lastLevelIndex = descs.Length - 1;

		int firstCard = descs[firstLevelIndex].Level;
		if (firstCard < 1)
			firstCard = 1;
		
		int lastCardIndex = Math.Min(descs[lastLevelIndex].Level, GameConfig.Instance.Levels[GameConfig.Instance.Levels.Count - 1].LevelNum);
		
		bool showNextLobbyButton = descs[lastLevelIndex].Lobby != lobbyLevel && descs[lastLevelIndex].Lobby != 0;
		bool showLastLobbyButton = firstLevelIndex > 0;
		
		if (showNextLobbyButton)
			--lastCardIndex;

		
		List<LobbyCardColor> lobbyCardColors = UserManager.Instance.User.LastBundleConfig.LobbyCardColors;

		float position = 330;

		for (int i = firstCard; i <= lastCardIndex; ++i)
		{
			var desc = descs.FirstOrDefault(b => b.Level == i);
			if (desc == null)
			{
				var mapDot = (MapDot)Instantiate(MapDotPrefab, Vector3.zero, Quaternion.identity);
				mapDot.Level = i;

				mapDot.transform.parent = MapContent.transform;
				mapDot.transform.localPosition = new Vector3(position, 100 * Mathf.Sin((Mathf.PI * i / 10) - Mathf.PI / 2), 0);

				if (i % 10 == 8 || i % 10 == 1)
					position += 20;
				else
					position += 15;
			}
			else
			{

				if (desc.Name == "ComingSoon")
				{
					position += 125;
					GameObject backCard = new GameObject();
					backCard.name = desc.Name;
					backCard.transform.parent = MapContent.transform;
					backCard.transform.localPosition = new Vector3(position, 0, 0);

					var sprite = backCard.AddComponent<tk2dSprite>();
					if (LobbyCardData.GetSpriteIdByName(desc.Name, -1) != -1)
					{
						sprite.SetSprite(LobbyCardData, desc.Name);
					}

					sprite.scale = new Vector3(10, 10, 10); //Render quad not big enough?
					position += 125;

				}
				else
				{
					position += 125;
					var card = (MapCard)Instantiate(MapCardPrefab, Vector3.zero, Quaternion.identity);
					card.transform.parent = MapContent.transform;
					card.transform.localPosition = new Vector3(position, 0, 0);
					
					card.DescriptionText.text = desc.Description;
					card.DescriptionText.Commit();
					card.LoadType = desc.LoadType;
					card.MachineName = desc.Name;
					
					Cards.Add(card);
					
					string machineName = desc.Name;
					bool isProgressive = GameLogic.IsMachineProgressive(desc.Name);
					if (isProgressive)
					{
						card.IsProgressive = true;
						card.DescriptionText.gameObject.SetActive(false);
					}

					if(isProgressive && LobbyCardData.GetSpriteIdByName(machineName, -1) != -1)
					{
						card.HeaderSprite.SetSprite(LobbyCardData, machineName);
					}
					else if(LobbyCardData.GetSpriteIdByName(machineName, -1) != -1)
					{
						card.HeaderSprite.SetSprite(LobbyCardData, machineName);
					}

					if (card.ProgressiveBackground != null)
					{
						card.ProgressiveBackground.SetActive(isProgressive);
					}
					

					if (lobbyCardColors != null)
					{
						var cardColor = lobbyCardColors.FirstOrDefault(c => c.MachineName == desc.Name);
						if (cardColor != null)
						{
							if (card.Background != null)
							{
								card.Background.color = new Color(
									cardColor.RedPercent,
									cardColor.GreenPercent,
									cardColor.BluePercent,
									cardColor.AlphaPercent
								);
							}
						}
					}
					position += 125;
				}
			}
		}

		if (NextLobbyButton != null && showNextLobbyButton)
		{
			position += 100;
			tk2dUIItem btn = NextButtonInstance = (tk2dUIItem)Instantiate(NextLobbyButton, Vector3.zero, Quaternion.identity);
			btn.transform.parent = MapContent.transform;
			btn.transform.localPosition = new Vector3(position - 25, 0, 0);
			btn.OnClick += NextLobbyButton_OnClick;

			position += 100;
		}


		if (LastLobbyButton != null && showLastLobbyButton)
		{
			tk2dUIItem btn = LastButtonInstance = (tk2dUIItem)Instantiate(LastLobbyButton, Vector3.zero, Quaternion.identity);
			btn.transform.parent = MapContent.transform;
			btn.transform.localPosition = new Vector3(175, 0, 0);
			btn.OnClick += LastLobbyButton_OnClick;
		}

		MapScroll.ContentLength = position - 330;
		MapScroll.Absolutes.y = position - 330;

		// Dynamic map BG Setup.
		float bgposition = (position - 318f) / 2f;
		if (lobbyConfig == null || lobbyConfig.ScaleBackground)
		{
			for (int i = 0; i < MapBG.transform.GetChildCount(); ++i)
			{
				var child = MapBG.transform.GetChild(i);
				float bgdepth = child.position.z;
				//We need to linearly increase depth positon as we move, but because want it to be orthographic, we need to also scale things up accordingly, otherwise they won't fill the viewport.
				bgdepth *= position / 2500;
				child.position = new Vector3(bgposition, 0, bgdepth);

				float scale = 0.009765625f * (position + 2 * Mathf.Tan(60f / 2f * Mathf.Deg2Rad) * bgdepth);
				child.GetComponent<tk2dSprite>().scale = new Vector3(scale, scale, scale);
			}
		}


		if (lobbyConfig != null && !string.IsNullOrEmpty(lobbyConfig.Filename))
		{
			MapBG.SetActive(false);

			if (LobbyBG != null)
			{
				LobbyBGInstance = (GameObject)Instantiate(LobbyBG, Vector3.zero, Quaternion.identity);
				LobbyBGInstance.transform.parent = MapBG.transform.parent;

				UpdateLobbyMusicVolume();
			}
		}

		if (UserManager.Instance.GetExperiment("HighRoller") > 0)
		{
			Engine.HighRollerConfig hrConfig = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();
			bool activeHighRoller = hrConfig != null;
			HighRollerButton.gameObject.SetActive(activeHighRoller);

			if(hrConfig != null)
			{
				if (UserManager.Instance.User.Resources.ContainsKey(hrConfig.GetUnlockKey()))
				{
					HighRollerButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_blue");
				}
			}
		}
		else
		{
			HighRollerButton.gameObject.SetActive(false);
		}

		foreach (MapCard card in Cards)
		{
			card.OnPlayClicked += CardPlayClicked;
		}


		PurchaseButton.OnClick += PurchaseButton_OnClick;
		MenuButton.OnClick += MenuButton_OnClick;
		CollectButton.OnClick += CollectButton_OnClick;
		WatchButton.OnClick += WatchButton_OnClick;
		HighRollerButton.OnClick += HighRollerButton_OnClick;

		FacebookButton.OnClick += FacebookButton_OnClick;
		GiftButton.OnClick += GiftButton_OnClick;
		MuteButton.OnClick += MuteButton_OnClick;

		ScrollLeftButton.OnClick += ScrollLeftButton_OnClick;
		ScrollRightButton.OnClick += ScrollRightButton_OnClick;

		if (FB.IsInitialized &&
			!UserManager.Instance.User.Resources.ContainsKey("FBLoginBonus") && UserManager.Instance.GetExperiment("FacebookLogin")>0)
		{
			FacebookButton.gameObject.SetActive(true);
		}
		else
		{
			FacebookButton.gameObject.SetActive(false);
		}

		MuteButton.gameObject.SetActive(false);

		UpdateScrollButtonVisibility();

		var bundles = UserManager.Instance.User.LastBundleConfig.GetBundles(UserManager.Instance.GetExperiment("Bundles"));
		int cardCount = bundles.FindAll(b=>b.Lobby == UserManager.Instance.User.CurrentLobby).Count - 1;
		ScrollButtonInterval = 1f / Math.Max(1, cardCount);

		if (UserManager.Instance.GetExperiment("FacebookLogin") == 0)
		{
			GiftButton.gameObject.SetActive(false);
		}

		Credits = UserManager.Instance.User.Credits;
		LevelUI.Exp = UserManager.Instance.User.Exp;


		//Overlays
		StartCoroutine(this.BuildCollectionTimer());
		UI.OnRewardRedeemed += UI_OnRewardRedeemed;
		UI.OnDialogBlockComplete += UI_OnDialogBlockComplete;

		AdManager.Instance.OnCreditsRedeemed += Ads_OnCreditsRedeemed;
		AdManager.Instance.OnSaleClicked += Ads_OnSaleClicked;

		SaleButton.OnClick += SaleButton_OnClick;

		AssetBundleManager.Instance.OnLoadError += Instance_OnLoadError;

		UserManager.Instance.CheckForCompleteQuests();
	}

	private void GiftButton_OnClick()
	{
		if (FB.IsLoggedIn)
		{
			if(MFSDialog == null)
				return;
			if(GiftInbox == null)
				return;

			FacebookManager.Instance.GetRequests(requests =>
				{
					if(requests == null || requests.Count == 0)
					{
						ShowSendGifts();
					}
					else
					{
						ShowGiftInbox(requests);
					}
				}, true);
		}
		else
		{
			var d = UI.DialogManager.CreateDialog<GenericDialog>("GenericDialog");
			d.Init("You need to be logged into Facebook to send and receive gifts.", ShowFacebookLoginDialog);
			UI.DialogManager.Queue(d);
		}
	}

	private void RefreshMuteButton()
	{
		MuteButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite(UserManager.Instance.User.MuteMusic ? "ui_button_chrome_gray" : "ui_button_chrome_blue");
		MuteOnSprite.gameObject.SetActive(!UserManager.Instance.User.MuteMusic);
		MuteOffSprite.gameObject.SetActive(UserManager.Instance.User.MuteMusic);
	}

	private void MuteButton_OnClick()
	{
		UserManager.Instance.User.MuteMusic = !UserManager.Instance.User.MuteMusic;
		UserManager.Instance.User.MuteSound = UserManager.Instance.User.MuteMusic;

		RefreshMuteButton();

		//Do the audio change in  the UI
		UI.NotifySoundSettingsChanged();

		UpdateLobbyMusicVolume();
	}

	private void ShowGiftInbox(List<FBRequest> requests)
	{
		if(GiftInbox == null)
			return;

		FacebookManager.Instance.GetFriends(friends =>
			{				
				GiftInbox.gameObject.SetActive(true);
				GiftInbox.Populate(requests, friends, ShowSendGifts, OnGiftOpened);
			});
	}

	private void OnGiftOpened(FBRequest request, int remaining)
	{
		UpdateCredits(UserManager.Instance.User.Credits);
		if(GiftBadge!=null)
		{
			GiftBadge.Show(remaining);
		}
	}

	private void ShowSendGifts()
	{
		FacebookManager.Instance.GetFriends(friends =>
			{
				MFSDialog.gameObject.SetActive(true);
				MFSDialog.Populate(friends);
			});
	}

	private void FacebookButton_OnClick()
	{
		StatsManager.Instance.LogEvent("FacebookAttemptAuth", new Dictionary<string, object>());
		ShowFacebookLoginDialog();
	}

	private void UpdateScrollButtonVisibility()
	{
		ScrollLeftButton.gameObject.SetActive(false);
		ScrollRightButton.gameObject.SetActive(false);
	}

	private void ScrollLeftButton_OnClick()
	{
		Sequence s = new Sequence();
		s.Append(HOTween.To(MapScroll, 0.5f, new TweenParms().Prop("Value", MapScroll.Value - ScrollButtonInterval)));
		s.AppendCallback(delegate()
			{
				UpdateScrollButtonVisibility();
			});
		s.Play();
	}

	private void ScrollRightButton_OnClick()
	{
		Sequence s = new Sequence();
		s.Append(HOTween.To(MapScroll, 0.5f, new TweenParms().Prop("Value", MapScroll.Value + ScrollButtonInterval)));
		s.AppendCallback(delegate()
			{
			    UpdateScrollButtonVisibility();
			});
		s.Play();
	}

	private void ShowFacebookLoginDialog()
	{
		LoginDialog.OnLoginFacebook += () =>
		{
			if(FB.IsLoggedIn)
			{
				StatsManager.Instance.LogEvent("FacebookAuthSuccess", new Dictionary<string, object>());
				FacebookButton.gameObject.SetActive(false);
				StartCoroutine(TryGrantFacebookBonus());
			}
			else
			{
				FB.LogInWithReadPermissions("user_friends", (FBResult r) => 
				{
					if(FB.IsLoggedIn)
					{
						StatsManager.Instance.LogEvent("FacebookAuthSuccess", new Dictionary<string, object>());
						FacebookButton.gameObject.SetActive(false);
						StartCoroutine(TryGrantFacebookBonus());
					}
					else
					{
						StatsManager.Instance.LogEvent("FacebookAuthFailed", new Dictionary<string, object>());
					}
				});
			}
		};

		LoginDialog.Show();
	}

	static bool TriedFBSync = false;
	private IEnumerator TryGrantFacebookBonus()
	{
		bool waiting = true;
		bool waitForSave = false;
		User facebookUser = null;
		User localUser = UserManager.Instance.User;

		UILogic UI = (UILogic)FindObjectOfType(typeof(UILogic));

		ParsePersistence parse = new ParsePersistence();
		{
			parse.LoadUser((user) =>
				{
					facebookUser = user;
					waiting = false;
				});
		}

		int tries = 0;
		while (waiting && tries < 20)
		{
			yield return new WaitForSeconds(0.5f);
			++tries;
		}

		if (tries >= 20)
		{
			StatsManager.Instance.LogEvent("ParseLoadUserTimeout", new Dictionary<string, object>());

			var dialog = UI.DialogManager.CreateDialog<GenericDialog>("GenericDialog");
			dialog.Init("There was an error synchronizing your progress. Please check your connection or try again later.", null);
			UI.DialogManager.Queue(dialog);

			yield break;
		}

		bool forceSave = false;
		if (facebookUser == null)
		{
			StatsManager.Instance.LogEvent("ParseNewUser", new Dictionary<string, object>());
			facebookUser = new User();
			facebookUser.Credits = 25000;
			facebookUser.EnsureSetup();
			facebookUser.SetupNewUser();
			forceSave = true;
		}
		else
		{
			StatsManager.Instance.LogEvent("ParseExistingUser", new Dictionary<string, object>());
		}


		//Attempt to sync experience
		if (facebookUser.Exp < localUser.Exp || forceSave)
		{
			facebookUser.Exp = localUser.Exp;
			facebookUser.CheckLevelUp(true);

			waitForSave = true;

			StatsManager.Instance.LogEvent("FBSyncTryUpdateFBExp", new Dictionary<string, object>());
			parse.SaveUser(facebookUser, () =>
				{
					StatsManager.Instance.LogEvent("FBSyncSavedFBExp", new Dictionary<string, object>());
					waitForSave = false;
				});

		}
		else if (localUser.Exp < facebookUser.Exp)
		{
			localUser.Exp = facebookUser.Exp;
			localUser.CheckLevelUp(true);
			UpdateExp(localUser.Exp);

			StatsManager.Instance.LogEvent("FBSyncSavedMobileExp", new Dictionary<string, object>());


		}
		else
		{
			waitForSave = false;
			StatsManager.Instance.LogEvent("FBSyncNotNeeded", new Dictionary<string, object>());
		}

		localUser.Resources.Add("FBLoginBonus", new Resource { Name = "FBLoginBonus", Count = 1 });
		localUser.Credits += 2500;

		localUser.IsFBUser = true;

		UserManager.Instance.Save(true);

		if (localUser.TournamentCollection.UserPlayer == null || string.IsNullOrEmpty(localUser.TournamentCollection.UserPlayer.FacebookId))
		{
			PersistedLogicManager.Instance.TournamentManger.UpdatePlayer();
		}
		
		StatsManager.Instance.LogEvent("FBSyncCreditsGranted", new Dictionary<string, object>());

		SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/CreditsRollUp"), 1f);

		StartCoroutine(DelayedCreditUpdate(localUser.Credits));
		CoinEmitter.Emit(60, 3, Rect.MinMaxRect(-150, 100, -50, 40));

		FlyupText flyup = (FlyupText)Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity);
		if (flyup != null)
		{
			flyup.Fire("+" + 2500 + " Credits", new Vector3(240, -164.8704f, 412));
		}
	
		yield return new WaitForSeconds(3.0f);

		while (waitForSave)
		{
			yield return null;
		}

		var successDialog = UI.DialogManager.CreateDialog<GenericDialog>("GenericDialog");
		successDialog.Init("You've successfully connected! Enjoy your free credits! You can now exchange gifts and play on anything!", null);
		UI.DialogManager.Queue(successDialog);

		UserManager.Instance.AddPersistence(FBParseSyncPersistence.FromParsePersistence(parse, facebookUser));

		TriedFBSync = true;
	}

	private void HighRollerButton_OnClick()
	{
		var hrConfig = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();
		if(hrConfig == null)
		{
			Debug.LogError("Missing High Roller config in Bundles.bytes in HighRoller Tab");
			return;
		}

		if (UserManager.Instance.User.Resources.ContainsKey(hrConfig.GetUnlockKey()))
		{
			BeginHighRollerTransition();
		}
		else
		{
			var message = string.Format(GameStrings.HighRollerRequirementText, Util.CreditFormat(hrConfig.CreditAmount));
			var unlockHigh = UI.DialogManager.CreateDialog<GenericDialog>("GenericDialog");
			unlockHigh.Init(message, null);
			UI.DialogManager.Queue(unlockHigh);
		}
	}

	private void BeginHighRollerTransition()
	{
		if(transitioningToHighRoller)
		{
		    return;
		}
		transitioningToHighRoller = true;
		
		StatsManager.Instance.LogEvent("HighRollerEnterClick", new Dictionary<string, object>{{"whichLobby", UserManager.Instance.User.CurrentLobby}});
		
		//Transitin!
		var prefab = Resources.Load("HighRollerTransition") as GameObject;
		var hrTransition = Instantiate(prefab);
		hrTransition.transform.parent = MapBG.transform.parent;
		
		//Alter by prefab config.
		var hrtransType = hrTransition.GetComponent<CameraTransitionType>();
		if(hrtransType!=null && hrtransType.TransitionType == "FlyUp")
		{
			var endPos = MapContent.transform.localPosition;
			endPos.y -= 1500f;
			HOTween.To(MapContent.transform, 4.0f, new TweenParms().Prop("localPosition", endPos));
		}
		
		Invoke("EndHighRollerTransition", 3.0f);
		
		
	}
	
	void EndHighRollerTransition()
	{
		transitioningToHighRoller = false;
		
		var hrConfig = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs.FirstOrDefault();
		TransitionToSlot(hrConfig.Id, "Local", true);
	}

	void HandleOnCreditsChanged(double oldValue, double newValue)
	{
		Debug.Log("Credits changed from " + oldValue + " to " + newValue);
		var user = UserManager.Instance.User;

		foreach (var hrConfig in user.LastBundleConfig.HighRollerConfigs)
		{
			string unlockKey = hrConfig.GetUnlockKey();
			if (!user.Resources.ContainsKey(unlockKey) && user.Credits >= hrConfig.CreditAmount)
			{
				user.Resources.Add(unlockKey, new Resource { Name = unlockKey, Count = 1 });
				HighRollerButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_blue");
			}
		}
	}
	
	
	private void Ads_OnSaleClicked(string id)
	{
	}

	void RedeemedCreditsDialog_OnClose()
	{
		ModalBG.SetActive(false);
		UpdateCredits(UserManager.Instance.User.Credits);

		SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/CreditsRollUp"), 1f);

	}

	private void WatchButton_OnClick()
	{
		var dialog = UI.DialogManager.CreateDialog<WatchToEarnDialog>("WatchToEarnDialog");
		dialog.Init("lobby", true);

		UI.DialogManager.Queue(dialog);
	}


	private void SaleButton_OnClick()
	{
		var dialog = UI.ShowSaleDialog();
		dialog.Initialize(PurchaseDialog_OnPurchaseComplete);
	}

	void Ads_OnCreditsRedeemed(float obj)
	{
		UILogic UI = (UILogic)FindObjectOfType(typeof(UILogic));
		
		RedeemedCreditsDialog cred = UI.DialogManager.CreateDialog<RedeemedCreditsDialog>("RedeemCreditsDialog");
		cred.Init(obj);
		cred.OnClose += RedeemedCreditsDialog_OnClose;
		UI.DialogManager.Queue(cred);
	}

	void UI_OnDialogBlockComplete()
	{
		ModalBG.SetActive(false);
	}

	void FBViralDialog_OnCreditGrant()
	{
		UpdateCredits(UserManager.Instance.User.Credits);
	}

	private void QuestDialog_OnClose()
	{
		UserManager.Instance.CheckForCompletedAchievements();
	}

	private void QuestButton_OnClick()
	{
		ModalBG.SetActive(true);
		
		QuestDialog dialog = UI.DialogManager.CreateDialog<QuestDialog>("QuestDialog");
		dialog.OpenInit();
		dialog.OnClose += QuestDialog_OnClose;
		UI.DialogManager.Queue(dialog);
	}

	private void EarnButton_OnClick()
	{
	}

	private void UI_OnRewardRedeemed(string msg)
	{
		UpdateCredits(UserManager.Instance.User.Credits);
		UpdateExp(UserManager.Instance.User.Exp);
	}

	private void LastLobbyButton_OnClick()
	{
		if (UserManager.Instance.User.CurrentLobby <= 1)
		{
			return;
		}

		if (Loader != null)
			return;

		StartCoroutine(LoadLobby(UserManager.Instance.User.CurrentLobby - 1));
	}

	private void NextLobbyButton_OnClick()
	{
		if (Loader != null || LoadingLobby)
			return;

		StartCoroutine(LoadLobby(UserManager.Instance.User.CurrentLobby + 1));


	}

	IEnumerator LoadLobby(int lobbyIndex)
	{
		LobbyConfig lobbyConfig = UserManager.Instance.User.LastBundleConfig.GetLobbyConfig(lobbyIndex);
		bool isLoadingNextLobby = lobbyIndex > UserManager.Instance.User.CurrentLobby;

		LobbyBG = null;

		if (lobbyConfig != null)
		{
			if (lobbyConfig.IsRemote)
			{
				Loader = new LobbyLoader(lobbyConfig);

				Debug.Log("Attempting to load remote lobby from: " + Loader.GetAssetUrl());
				if (!Loader.IsCached())
				{
					ShowLoadingBar(isLoadingNextLobby);
				}

				yield return StartCoroutine(Loader.Load());

				LobbyBG = Loader.LobbyBG;

				Loader = null;
				HideLoadingBar();
			}
			else
			{
				string lobbyBgPath = lobbyConfig.Filename;
				if (lobbyBgPath.EndsWith(".unity3d"))
				{
					lobbyBgPath = lobbyBgPath.Substring(0, lobbyBgPath.Length - 8);
				}

				Debug.Log("Attempting to load local lobby from: " + lobbyBgPath);
				GameObject backgroundPrefab = (GameObject)Resources.Load(lobbyBgPath);
				if (backgroundPrefab != null)
				{
					LobbyBG = backgroundPrefab;
				}
			}
		}

		LoadingLobby = true;

		UserManager.Instance.User.CurrentLobby = lobbyIndex;
		Application.LoadLevelAsync("Lobby1");
	}

	private void ShowLoadingBar(bool isLoadingNextLobby)
	{
		tk2dUIItem btn = LastButtonInstance;
		if (isLoadingNextLobby)
		{
			btn = NextButtonInstance;
		}

		if (btn == null)
			return;

		var progressBar = Radical.FindChildIncludingDeactivated(btn.transform, "ProgressBar");
		if (progressBar == null)
		{
			Debug.Log("Couldnt find \"ProgressBar\" child in the next or last buttons");
			return;
		}

		progressBar.gameObject.SetActive(true);
	}

	private void HideLoadingBar()
	{
		var btnList = new List<tk2dUIItem>();
		if (NextButtonInstance != null)
			btnList.Add(NextButtonInstance);
		if (LastButtonInstance != null)
			btnList.Add(LastButtonInstance);

		foreach (var btn in btnList)
		{
			Transform progressBar = btn.transform.FindChild("ProgressBar");
			if (progressBar != null)
			{
				progressBar.gameObject.SetActive(false);
			}
		}
	}

	IEnumerator BuildCollectionTimer()
	{
		CollectButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_gray");
		NextBonusInText.SetActive(true);
		CollectText.SetActive(false);
		BonusText.SetActive(false);

		if (CollectionButtonLoop != null)
		{
			CollectionButtonLoop.Kill();
			CollectionButtonLoop = null;

			CollectButton.transform.localScale = Vector3.one;
			CollectButton.transform.localPosition = new Vector3(5.443512f, -6.63501f, 0f);
		}

		TimeSpan remaining = new TimeSpan();

		{
			var user = UserManager.Instance.User;
			while (DateTime.Now - user.LastCollection < TimeSpan.FromMinutes(user.DailyBonusMinuteDuration))
			{
				remaining = TimeSpan.FromMinutes(user.DailyBonusMinuteDuration) - (DateTime.Now - user.LastCollection);
				
				bool ShowWatchButton = AdManager.Instance.EligableForWatchToEarn() && AdManager.Instance.HasFullScreenAdReady;
				if (ShowWatchButton)
				{
					WatchButton.gameObject.SetActive(true);
					CollectButton.gameObject.SetActive(false);
					WatchButton.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
					WatchButton.GetComponentInChildren<tk2dTextMesh>().Commit();
				}
				else
				{
					WatchButton.gameObject.SetActive(false);
					CollectButton.gameObject.SetActive(true);
					CollectButton.GetComponentInChildren<tk2dTextMesh>().text = string.Format("{0}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
					CollectButton.GetComponentInChildren<tk2dTextMesh>().Commit();
				}

				yield return new WaitForSeconds(1);
			}
		}

		WatchButton.gameObject.SetActive(false);
		CollectButton.gameObject.SetActive(true);

		CollectionButtonLoop = new Sequence(new SequenceParms().Loops(-1));
		CollectionButtonLoop.Append(HOTween.To(CollectButton.transform, 0.3f, new TweenParms().Prop("localPosition", new Vector3(0, 15, 0), true).Ease(EaseType.EaseOutQuad)));
		CollectionButtonLoop.Append(HOTween.To(CollectButton.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0, -15, 0), true).Ease(EaseType.EaseOutBounce)));
		CollectionButtonLoop.AppendInterval(1f);
		CollectionButtonLoop.Play();

		CollectButton.GetComponentInChildren<tk2dTextMesh>().text = string.Empty;
		CollectButton.GetComponentInChildren<tk2dTextMesh>().Commit();
		CollectButton.GetComponentInChildren<tk2dSlicedSprite>().SetSprite("ui_button_chrome_green");
		NextBonusInText.SetActive(false);
		CollectText.SetActive(true);
		BonusText.SetActive(true);
		
		yield return null;
	}

	void OnDisable()
	{
		UI.OnDialogBlockComplete -= UI_OnDialogBlockComplete;
		UI.OnRewardRedeemed -= UI_OnRewardRedeemed;
		AdManager.Instance.OnCreditsRedeemed -= Ads_OnCreditsRedeemed;
		AdManager.Instance.OnSaleClicked -= Ads_OnSaleClicked;
		AssetBundleManager.Instance.OnLoadError -= Instance_OnLoadError;
	}



	private void PurchaseDialog_OnClose(object sender, EventArgs e)
	{
		ModalBG.SetActive(false);

		if (VIPPurchaseDialog.CanShow())
		{
			int vipTier = VIPUserEx.CalculateVIPTier(UserManager.Instance.User);
			if (vipTier != VIPCardView.LastVIPTier)
			{
				StatsManager.Instance.LogEvent("vipLevelUp", new Dictionary<string, object> { { "vipTier", vipTier } });

				VIPCardView.ShowVIPMemberCard();
			}
		}
	}

	private void PurchaseDialog_OnPurchaseComplete(object sender, EventArgs e)
	{
		UpdateCredits(UserManager.Instance.User.Credits);

		if (VIPPurchaseDialog.CanShow())
		{
			VIPCardView.UpdateVIPCard(VIPUserEx.CalculateVIPTier(UserManager.Instance.User));
		}
	}

	private void CollectButton_OnClick()
	{
		User user = UserManager.Instance.User;
		if (DateTime.Now - user.LastCollection <= TimeSpan.FromMinutes(user.DailyBonusMinuteDuration))
			return;

		Resource bonus = user.CollectBonus();
		UserManager.Instance.Save(true);

		StartCoroutine(DelayedCreditUpdate(user.Credits));
		StartCoroutine(BuildCollectionTimer());
		if (bonus == null)
		{
			return;
		}

		SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/CreditsRollUp"), 1f);

		user.Stats.TrackInflow("dailyBonus", bonus.Count);

		StatsManager.Instance.LogEvent("collectDailyBonus", new Dictionary<string, object> { { "playerLevel", user.Level.LevelNum.ToString() }, { "credits", bonus.Count.ToString() } }, false, 0, true);
		CoinEmitter.Emit(60, 3, Rect.MinMaxRect(-50, 100, 50, 40));

		double extraBuffCredits = user.DailyBonusCreditBuff;
		double scaledCredits = bonus.Count - extraBuffCredits;
		FlyupText flyup = (FlyupText)Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity);
		if (flyup != null)
		{
			flyup.Fire("+" + scaledCredits + " Credits", new Vector3(240.0954f, -164.8704f, 412));
		}

		if (VIPPurchaseDialog.CanShow())
		{
			VIPConfig config = PlatformConstants.GetConfig<VIPConfig>();
			VIPTier tier = config.Tiers[VIPUserEx.CalculateVIPTier(user, config.Tiers)];
			double vipCredits = Math.Round(scaledCredits * tier.DailyBonusPercent);
			user.Credits += vipCredits;
			UserManager.Instance.Save(true);
			
			extraBuffCredits += vipCredits;
		}

		if (extraBuffCredits > 0)
		{
			var extraBuffFlyup = (FlyupText)Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity);
			if (extraBuffFlyup != null)
			{
				extraBuffFlyup.Fire("+" + extraBuffCredits + " Bonus", new Vector3(240.0954f, -140f, 412));
			}
		}

		if (user.Credits - bonus.Count < user.Level.LowBalanceThreshold0)
		{
			user.GrantWinPoints(user.Level.WinPointsOnCollect);
		}

		IncentiveManager.Instance.FlushAndCreateDailyBonusIncentive();
		UserManager.Instance.SetQuestResource("Daily_Bonus_Collected", 1, true);

		Invoke("PostCollectionVideo", 3.0f);

		if (MultiPromoConfig.Instance.Loaded)
			AttemptMultiPromo();


	}

	void AttemptMultiPromo()
	{
		if (!MultiPromoConfig.Instance.Preloaded)
		{
			MultiPromoConfig.Instance.OnPreloadComplete += multiPromoConfig_OnPreloadComplete;
			return;
		}
		DisplayMultiPromoDialog();
	}

	void multiPromoConfig_OnPreloadComplete()
	{
		DisplayMultiPromoDialog();
	}

	void DisplayMultiPromoDialog()
	{
		if(MultiPromoDialogPrefab != null)
		{
			Instantiate(MultiPromoDialogPrefab);
		}
	}

	public void TryShowFBLogin()
	{
		User user = UserManager.Instance.User;
		if(user.IsFBUser || FB.IsLoggedIn)
			 return;

		if (UserManager.Instance.GetExperiment("FacebookLogin") == 0)
		{
			return;
		}

		if(SaleManager.Instance.ActiveSale != null)
		{
			return;
		}
		
		//already shown this 2X so no more prompts.
		int promptCount = (int)user.GetResource("FBLoginPrompt").Count;
		if(promptCount >= 2)
		{
			return;
		}

		if(promptCount == 1)
		{
			//Collecting second time, prompt.
			ShowFacebookLoginDialog();
		}

		//Collected once or twice.
		user.UpdateResource(new Resource { Name = "FBLoginPrompt", Count = 1});
	}

	public void PostCollectionVideo()
	{
		if (AdManager.Instance.EligableForWatchToEarn() && AdManager.Instance.HasFullScreenAdReady)
		{
			var dialog = UI.DialogManager.CreateDialog<WatchToEarnDialog>("WatchToEarnDialog");

			dialog.Init("afterCollect", false);

			UI.DialogManager.Queue(dialog);
		}
	}

	private IEnumerator DelayedCreditUpdate(double Credits)
	{
		yield return new WaitForSeconds(1f);

		UpdateCredits(UserManager.Instance.User.Credits);
	}

	private void PurchaseButton_OnClick()
	{
		if (VIPPurchaseDialog.CanShow())
		{
			VIPPurchaseDialog dialog = UI.ShowVIPPurchaseDialog("lobby");
			if (dialog != null)
			{
				dialog.OnPurchaseComplete += PurchaseDialog_OnPurchaseComplete;
				dialog.CloseButton.OnClick += () => {
					dialog.OnPurchaseComplete -= PurchaseDialog_OnPurchaseComplete;
					PurchaseDialog_OnClose(null, EventArgs.Empty);
				};
			}

			ModalBG.SetActive(true);
		}
		else
		{
			PurchaseDialog dialog = UI.DialogManager.CreateDialog<PurchaseDialog>("PurchaseDialogContainer");
			dialog.Setup("lobby", false);
			dialog.OnPurchaseComplete += PurchaseDialog_OnPurchaseComplete;
			dialog.OnClose += PurchaseDialog_OnClose;

			UI.DialogManager.Queue(dialog);
		}
	}

	private void MenuButton_OnClick()
	{
		MenuDialog dialog = UI.OpenMenu("lobby");
		dialog.OnSoundSettingsChanged += UpdateLobbyMusicVolume;
		dialog.OnTournamentSettingsChanged += UpdateTournamentSettings;
	}

	private void CardPlayClicked(object sender, MachineClickedEvent e)
	{
		Debug.Log(e.MachineName + " " + e.LoadType);
		if (e.LoadType == "Remote")
		{
			StartCoroutine(LoadSlotAsync(e.MachineName, sender as MapCard));
		}
		else
		{
			TransitionToSlot(e.MachineName, e.LoadType);

		}
	}

	IEnumerator LoadSlotAsync(string machineName, DownloadableLobbyCard card)
	{
		if (card.IsRemoteDownloading())
		{
			Debug.Log("Lobby already downloading");
			yield break;
		}

		// Find this bundle's description.
		var desc = UserManager.Instance.User.LastBundleConfig.GetBundle(machineName, UserManager.Instance.GetExperiment("Bundles"));
		if (desc == null)
		{
			Debug.Log("Couldnt find bundle description for slot " + machineName);
			yield break;
		}

		// Configure the DC UI to show for this download
		AssetBundleLoader loader = new AssetBundleLoader();
		loader.warmCache = true;
		card.ShowDownloadProgress(loader);

		// and get the actual download URL for this version/environment
		string url = AssetBundleManager.GetBundleUrl(desc);
		yield return StartCoroutine(loader.LoadBundle(url, desc.Version, machineName + "Machine"));

		card.EndDownloadProgress();
		TransitionToSlot(machineName, desc.LoadType);
	}

	void Instance_OnLoadError()
	{
		UILogic UI = (UILogic)FindObjectOfType(typeof(UILogic));

		NetworkIssuesDialog dialog = UI.DialogManager.CreateDialog<NetworkIssuesDialog>("NetworkIssuesDialog");
		UI.DialogManager.Queue(dialog);

		AssetBundleManager.Instance.PromotedDownloadFailure = false;
	}

	public void TransitionToSlot(string name, string type, bool isHighRoller = false)
	{
		StatsManager.Instance.LogEvent("selectMachine", new Dictionary<string, object>{{"machine", name}});

		Debug.Log("TRANSITIONING TO " + name);

		this.LoadTarget.MachineName = name;
		this.LoadTarget.LoadType = type;
		this.LoadTarget.IsHighRoller = isHighRoller;

		Application.LoadLevel("Slot");
	}

	public void UpdateExp(double value, bool instant = false)
	{
		this.LevelUI.Exp = value;
	}

	private Tweener CreditTween;
	private double credits;
	public double Credits
	{
		get
		{
			return credits;
		}
		set
		{
			credits = value;
			CreditsText.text = Util.CreditFormat(credits);
			CreditsText.Commit();
		}
	}

	public void UpdateCredits(double value, bool instant = false)
	{
		if (value < Credits || instant)
			Credits = value;
		else
		{
			CreditTween = HOTween.To(this, 5.0f, new TweenParms().Prop("Credits", new PlugDouble(value)));
		}
	}

	private Sequence CollectionButtonLoop;

	private void OnApplicationQuit()
	{
		Debug.Log("Lobby Session End Quit");
		StatsManager.Instance.SessionEnd();
	}
	private void OnApplicationPause(bool pauseStatus)
	{

		if (pauseStatus)
		{
			Debug.Log("Lobby Session End Pause");
			StatsManager.Instance.SessionEnd();
		}
		else
		{
			Debug.Log("Lobby Session Start Pause");

			Debug.Log("NOTIF ID: " + ELANManager.GetNotifID());

			ELANManager.ClearNotifID();
			CheckIncentives();
			StatsManager.Instance.SessionStart();
		}
	}


	IEnumerator AdRedeemScan()
	{
		while (true)
		{
			AdManager.Instance.RedeemPoints();
			yield return new WaitForSeconds(30f);
		}
	}

	public void EmitCoinDoobers(double credits)
	{
		StartCoroutine(DelayedCreditUpdate(credits));


		SlotsAudioManager.Instance.Play((AudioClip)Resources.Load("Audio/CreditsRollUp"), 1f);

		LobbyCoinEmitter.Emit(60, 3, Rect.MinMaxRect(-50, 100, 50, 40));

		FlyupText flyup = (FlyupText)Instantiate(FlyupTextPrefab, Vector3.zero, Quaternion.identity);
		if (flyup != null)
		{
			flyup.Fire("+" + credits + " Credits", new Vector3(LobbyCoinEmitter.gameObject.transform.localPosition.x, LobbyCoinEmitter.gameObject.transform.localPosition.y, 412));
		}
	}
}
