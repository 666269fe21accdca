/*
 * Drives startup loading before the lobby. Awake records the timing baseline, starts stats and
 * registers the purchase packages. Start corrects the screen orientation and then launches
 * coroutines that load the game config, the user and bundle config, the remote or local experiment
 * config, and the lobby cards. Each finished step records a timing and adds 0.2 to Progress; when
 * Progress reaches 1, the setter saves the user, logs the timings and loads the PersistedElements
 * scene. The game and bundle configs use a downloaded copy on disk only when its version is higher
 * than the one built into Resources.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class PreLobbyLogic : MonoBehaviour 
{
	/// <summary>
	/// These are the file names under persistentDataPath for the downloaded game and bundle config
	/// bytes.
	/// </summary>
	public static string DISK_GAME_BYTES_NAME = "Game.bytes";
	public static string DISK_BUNDLE_BYTES_NAME = "Bundles.bytes";
    AsyncOperation Async;
    public Camera LoadCam;
    public LoadingBar ProgressBar;
    float progress;
    bool remoteLoadCanceled;
	RemoteConfig config = new RemoteConfig();

	List<LoadTiming> LoadTimings = new List<LoadTiming>();
	DateTime startTime;
	DateTime curTime;

    float Progress
    {
        get { return progress; }
        set 
        {
            progress = value;
            ProgressBar.Value = value;

            // The five 0.2 increments (two from LoadUserAndBundles, and one each from the game
            // config, the experiment config and the lobby cards) together make 1. The finishing
            // steps then run in order, ending with the scene change.
            if (value >= 1.0f)
            {
				UserManager.Instance.CheckPlayerLevelFallback();
				StatsManager.Instance.SessionStart();
				StatsManager.Instance.LogEvent(eStat.loadingFinish.ToString(), new Dictionary<string, object>(), false, 0, true);
				UserManager.Instance.Save(true);
				//Time to Get To Fast Play
				reportDeltaTime("Complete");

				flushLoadStats();

                Application.LoadLevel("PersistedElements");
            }
        }
    }

	IEnumerator Start()
	{
		
		//Hooking Engine.Logger Up To Debug.Log
		Engine.Logger.LogHandlers += Debug.Log;

		Engine.BundleConfig.CurrentPlatform = Util.GetPromoPlatform();

		this.LoadCam.transparencySortMode = TransparencySortMode.Orthographic;

		ProgressBar.Value = 0;

		// In a portrait or flat orientation, the screen is forced to landscape left for half a
		// second and then allowed to autorotate only between the two landscape orientations.
		switch (Input.deviceOrientation)
		{
		    case DeviceOrientation.Portrait:
		    case DeviceOrientation.PortraitUpsideDown:
		    case DeviceOrientation.FaceUp:
		    case DeviceOrientation.FaceDown:
				Screen.orientation = ScreenOrientation.LandscapeLeft;
				yield return new WaitForSeconds(.5f);
			    Screen.orientation = ScreenOrientation.AutoRotation;
			    Screen.autorotateToLandscapeLeft  = true;
				Screen.autorotateToLandscapeRight = true;
				Screen.autorotateToPortrait = false;
				Screen.autorotateToPortraitUpsideDown = false;
				break;
		}
		//The Game Config and User Must Be Fetched Concurrently	
		StartCoroutine(LoadGameConfg());

		// Created Plugins
		InitalizePlugins();


		// The user is awaited before the next loaders start because they read
		// UserManager.Instance.User.
		yield return StartCoroutine(LoadUser());

		// StartCoroutine runs LoadBundleConfig up to its final yield at once, so LastBundleConfig
		// is set before LoadLobbyCards reads it below.
		StartCoroutine(LoadUserAndBundles());

		// This coroutine is started by name so that CancelConfigLoad can stop it with
		// StopCoroutine(string).
		StartCoroutine("LoadRemoteConfig");

		StartCoroutine(LoadLobbyCards());



	}
    //Build a UserAgentInfo Object from the PostMessage Pass From JS
    public void SetUserAgent(string userAgentInfo)
    {
        // Only a string in "os|browser" form is used; a string without '|' is ignored, and any
        // parts after the second are dropped.
        if (userAgentInfo.Contains("|")) 
        {
            //Tokenize userAgentInfo string and Build osVersion and Browser version then Call the Asynch Task.
            string[] message = userAgentInfo.Split('|');

            string osVersion = message[0];
            string browserVersion = message[1]; 
            RocketAmplitude.Instance.setBrowserInfo(osVersion, browserVersion);
        }
    }
    IEnumerator LoadUserAndBundles()
	{
        var user = UserManager.Instance.User;
		reportDeltaTime("UserLoad");
		user.EnsureSetup();
		Progress += .2f;
		Debug.Log("User Loaded - " + user.UserID);
        StatsManager.Instance.SetUserId(user.UserID);
	
		yield return StartCoroutine(LoadBundleConfig(user));
		reportDeltaTime("BundleConfig");
		AssetBundleManager.Instance.RefreshBundleConfig();
		Progress += .2f;
	}

	IEnumerator LoadGameConfg()
	{
		yield return StartCoroutine(LoadGameConfig());
		reportDeltaTime("GameConfig");
		Progress += .2f;
	}

	IEnumerator LoadRemoteConfig()
	{

		// A 5-second timeout is scheduled and then cancelled if the web load finishes first.
		Invoke("CancelConfigLoad", 5f);
		yield return StartCoroutine(config.LoadFromWeb());
		CancelInvoke("CancelConfigLoad");
		// If the timeout already fell back to the local config, nothing more happens here; a web
		// load that finished without loading also falls back to disk.
		if (!remoteLoadCanceled)
		{
			if (config.Loaded)
			{
				OnConfigLoaded();
				reportDeltaTime("RemoteConfig" );
				Progress += .2f;
			}
			else
				LoadLocalConfig();
		}
	}

	void LoadLocalConfig()
	{
		config.LoadFromDisk();
		OnConfigLoaded();
		reportDeltaTime("LocalConfig");
		Progress += .2f;
	}
    
    void OnConfigLoaded()
    {
		UserManager.Instance.SetExperimentOverrides(config.ExperimentOverrides);
		var experimentValues = new Dictionary<string, int>();
		// Only the E3 and ProgressiveEconomy experiment values are passed to the game config.
		experimentValues.Add("E3", UserManager.Instance.GetExperiment("E3"));
		experimentValues.Add("ProgressiveEconomy", UserManager.Instance.GetExperiment("ProgressiveEconomy"));
		Engine.GameConfig.Instance.SetExperimentValues(experimentValues);

		var jpf = UserManager.Instance.GetExperiment("JPF");
		// A JPF value of 0 keeps the default variants; any other value selects that variant in all
		// five tables.
		if(jpf != 0) {
			Engine.GameConfig.Instance.LevelVariants.SetVariant(jpf);
			Engine.GameConfig.Instance.MachineLevelVariants.SetVariant(jpf);
			Engine.GameConfig.Instance.MachineBetVariants.SetVariant(jpf);
			Engine.GameConfig.Instance.WheelRewardPayoutVariants.SetVariant(jpf);
			Engine.GameConfig.Instance.WheelFTUEVariants.SetVariant(jpf);
		}

		var hrAchievementBalance = UserManager.Instance.GetExperiment("HRAchievementBalance");
		if(hrAchievementBalance != 0) {
            Engine.GameConfig.Instance.AchievementVariants.SetVariant(hrAchievementBalance);
            Engine.GameConfig.Instance.AchievementGroupRewardVariants.SetVariant(hrAchievementBalance);
		}
    }

    public void CancelConfigLoad()
	{
		// The timeout acts only if the web config has not loaded; the flags stop the web load, and
		// the local fallback supplies the 0.2 progress instead of LoadRemoteConfig.
		if (!config.Loaded)
		{
			remoteLoadCanceled = true;
			config.CancelWebLoad = true;
			StopCoroutine("LoadRemoteConfig");
			LoadLocalConfig();
		}
	}
	

	void Update()
	{
		// Delayed user actions are checked once every frame.
		UserManager.Instance.CheckAndRunDelayedActions();
	}

	IEnumerator LoadUser()
    {
        // The exception is thrown inside the coroutine before UserManager initialization starts.
        if (PlatformConstants.Persistence.Length == 0)
        {
            throw new System.Exception("No persistence implementations set in PlatformConstants.cs");
        }
        yield return StartCoroutine(UserManager.Instance.Initialize());
    }

	//For Creating Plugins From GameObjects / and other items
	void InitalizePlugins()
	{
		// The Parse object is created only when a ParseConfig exists, and DontDestroyOnLoad keeps
		// it across scene changes.
		var config = PlatformConstants.GetConfig<ParseConfig>();
		if (config != null)
		{
			var parseInit = new GameObject("Parse");
			DontDestroyOnLoad(parseInit);
			parseInit.AddComponent<DynamicParseInitializeBehaviour>();
		}
	}

	public IEnumerator LoadLobbyCards()
	{
		string platformFolder = Util.GetPromoPlatform() + "/";

		bool loadedFromCache = false;
		// The cached bundle is used only when that exact LobbyCardsVersion is already cached; a
		// load error falls back to the copy in Resources.
		if (Caching.IsVersionCached(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + platformFolder + "LobbyCards.unity3d", UserManager.Instance.User.LastBundleConfig.LobbyCardsVersion))
		{
			WWW cardswww = WWW.LoadFromCacheOrDownload(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + platformFolder + "LobbyCards.unity3d", UserManager.Instance.User.LastBundleConfig.LobbyCardsVersion);
			yield return cardswww;
			if (string.IsNullOrEmpty(cardswww.error))
            {
                LobbyLogic.LobbyCardData = (cardswww.assetBundle.mainAsset as GameObject).GetComponent<tk2dSpriteCollectionData>();
				loadedFromCache = true;
				Debug.Log("Lobby cards loaded from cache");
			}
		}

		if (!loadedFromCache)
		{
			GameObject diskLobbyCards = Resources.Load("LobbyCards Data/LobbyCards") as GameObject;
            LobbyLogic.LobbyCardData = diskLobbyCards.GetComponent<tk2dSpriteCollectionData>();
			Debug.Log("Lobby cards loaded locally");
		}

		reportDeltaTime("LobbyCards");
		Progress += .2f;
		yield return null;
	}

	public IEnumerator LoadBundleConfig(Engine.User user)
	{
		bool loadedFromDisk = false;
		// The disk copy is used only when its version is strictly higher than the built-in one; an
		// equal or lower version uses Resources.
		if (File.Exists(Application.persistentDataPath + "/" + DISK_BUNDLE_BYTES_NAME))
		{
			byte[] diskBytes = File.ReadAllBytes(Application.persistentDataPath + "/" + DISK_BUNDLE_BYTES_NAME);
			bool diskIsNewerThanApp = false;
			using (Stream diskCheck = new MemoryStream(diskBytes))
			{
				TextAsset asset = Resources.Load("Bundles") as TextAsset;
				using (Stream appCheck = new MemoryStream(asset.bytes))
				{
					int diskVersion = Engine.BundleConfig.FindVersionNumber(diskCheck);
					int appVersion = Engine.BundleConfig.FindVersionNumber(appCheck);
					Debug.Log("Versions - Disk: " + diskVersion + " App: " + appVersion);
					if (diskVersion > appVersion)
						diskIsNewerThanApp = true;
				}
			}


			if (diskIsNewerThanApp)
			{
				// A fresh stream is made here because the version check read and disposed the
				// earlier one.
				using (Stream s = new MemoryStream(diskBytes))
				{
					Engine.BundleConfig bundle = new Engine.BundleConfig(s);
					UserManager.Instance.User.LastBundleConfig = bundle;
					loadedFromDisk = true;
					Debug.Log("Bundle file loaded from Disk");
				}
			}
		}
		
				
		if (!loadedFromDisk)
		{
			TextAsset asset = Resources.Load("Bundles") as TextAsset;
			using (Stream s = new MemoryStream(asset.bytes))
			{
				Engine.BundleConfig bundle = new Engine.BundleConfig(s);
				UserManager.Instance.User.LastBundleConfig = bundle;
				Debug.Log("Bundle file loaded locally");
			}
		}
	
		// The only yield is at the end, so the whole body runs at once when the coroutine starts.
		yield return null;
	}

	public IEnumerator LoadGameConfig()
	{
		bool loadedFromDisk = false;
		// This follows the same rule as the bundle config: a disk file is used only when its
		// version is higher than the Game asset in Resources.
		if (File.Exists(Application.persistentDataPath + "/" + DISK_GAME_BYTES_NAME))
		{
			byte[] diskBytes = File.ReadAllBytes(Application.persistentDataPath + "/" + DISK_GAME_BYTES_NAME);
			bool diskIsNewerThanApp = false;
			using (Stream diskCheck = new MemoryStream(diskBytes))
			{
				TextAsset asset = Resources.Load("Game") as TextAsset;
				using (Stream appCheck = new MemoryStream(asset.bytes))
					{
					int diskVersion = Engine.GameConfig.FindVersionNumber(diskCheck);
					int appVersion = Engine.GameConfig.FindVersionNumber(appCheck);
					Debug.Log("Versions - Disk: " + diskVersion + " App: " + appVersion);
					if (diskVersion > appVersion)
						diskIsNewerThanApp = true;
					}
			}


			if (diskIsNewerThanApp)
			{
				using (Stream s = new MemoryStream(diskBytes))
				{
					Engine.GameConfig.Instance.LoadConfig(s);
					loadedFromDisk = true;
					Debug.Log("Game file loaded from Disk");
				}
			}
		}
		
		
		if (!loadedFromDisk)
		{
			TextAsset asset = Resources.Load("Game") as TextAsset;
			using (Stream s = new MemoryStream(asset.bytes))
			{
				Engine.GameConfig.Instance.LoadConfig(s);
				Debug.Log("Game file loaded locally");
			}
		}
		
		yield return null;
	}

	private void reportDeltaTime(string label)
	{

		// Each entry records seconds since Awake and seconds since the previous report: reports at
		// 1.5 s and 4 s give the second entry a FromStart of 4 and a Seconds of 2.5.
		DateTime now = DateTime.Now;
		LoadTiming t = new LoadTiming();
		t.Name = label;
		t.SecondsFromStart = (now - startTime).TotalSeconds;
		t.Seconds = (now - curTime).TotalSeconds;
		LoadTimings.Add(t);
		curTime = now;
	}

	private void flushLoadStats()
	{
		//Run Through All Timers To Log Stats
		foreach (LoadTiming t in LoadTimings)
		{
			Dictionary<string, object> parms = new Dictionary<string, object>();
			// Convert.ToInt32 rounds to the nearest integer, with ties going to even, so 2.5
			// becomes 2 and 3.7 becomes 4. The event name becomes, for example,
			// "LoadFunnelGameConfig".
			parms.Add("FromStart", (Convert.ToInt32(t.SecondsFromStart)).ToString());
			parms.Add("Delta", (Convert.ToInt32(t.Seconds)).ToString());
			StatsManager.Instance.LogEvent("LoadFunnel" + t.Name, parms, false, 0, false);
		}
		
	}

	void Awake()
	{
        // Both times are set here so that the first timing is measured from when this component
        // wakes.
        startTime = DateTime.Now;
        curTime = DateTime.Now;
        StatsManager.Instance.Init(true);
        DontDestroyOnLoad(this);

        if (PlatformConstants.Sales != null)
        {
            // Every package in every tier of every sale is added before InitPackages runs.
            foreach (var sale in PlatformConstants.Sales)
            {
                foreach (var tier in sale.Packages)
                {
                    foreach (var pkg in tier)
                    {
                        PlatformConstants.PurchaseManager.Packages.Add(pkg);
                    }
                }
            }
        }

        PlatformConstants.PurchaseManager.InitPackages();
        reportDeltaTime("IAP Initialized");
	}
}

/// <summary>
/// Holds one timing entry per reported load step, which flushLoadStats sends as a stats event.
/// </summary>
public class LoadTiming
{
	public string Name;
	public double SecondsFromStart;
	public double Seconds;
}
