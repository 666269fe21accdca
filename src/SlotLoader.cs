/*
 * Runs the loading scene for a slot machine. Start finds the LoadTarget, animates the progress bar
 * to half, and sets the theme. It also unloads the previous remote bundle. Then it loads the
 * machine prefab either from Resources or through AssetBundleLoader. End then finishes the bar,
 * removes the loader objects, instantiates the machine, hands it the shared prefabs, and decides
 * whether the help dialog or a tournament intro is shown.
 */
using System;
using System.Collections;
using Holoville.HOTween;
using UnityEngine;
using Engine;

/// <summary>
/// Slot loader.
/// </summary>
public class SlotLoader : MonoBehaviour
{
	public LoadingBar Progress;
	public Camera LoadCam;

	/// <summary>
	/// Set by AssetBundleLoader after a successful remote load; the next Start unloads it before
	/// loading another machine.
	/// </summary>
	public static AssetBundleLoader LatestLoader;

	public static string LatestMachine;
    public ScreenBehavior DoubleOrNothingPrefab;
    public GameObject ReelPrefab;
    public HelpDialog HelpPrefab;
	
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private IEnumerator Start() {
		StatsManager.Instance.QuickEvent("MachineLoad_Started");
		LoadCam.transparencySortMode = TransparencySortMode.Orthographic;
		LoadTarget target = (LoadTarget)GameObject.FindObjectOfType(typeof(LoadTarget));
		// Without a LoadTarget there is nothing to load, so it logs the event and switches to the
		// LobbyLoader scene.
		if(target == null) {
			// something went horribly wrong! emergency sky dive!
			StatsManager.Instance.QuickEvent("MachineLoad_CouldNotFindTarget");
			Application.LoadLevel("LobbyLoader");
		}
		Progress.Value = 0;

		AdManager.Instance.TriggerAdHook("slot_machine_load");

		// The first half of the bar is animated here; End animates the rest once the machine is
		// ready.
		yield return HOTween
			.To(Progress, 0.5f, new TweenParms()
			    .Prop("Value", 0.5f))
			    .WaitForCompletion();
			
		// Only ChineseGarden uses the FarEast theme; every other machine name gets Mayan.
		if(target.MachineName == "ChineseGarden") {
			UserManager.Instance.CurrentTheme = "FarEast";
		} else {
			UserManager.Instance.CurrentTheme = "Mayan";
		}

		LatestMachine = target.MachineName;

		StatsManager.Instance.FTUEMilestone("ftue_load_" + target.MachineName);
		
		if(LatestLoader != null) {
			LatestLoader.Cleanup();
			LatestLoader = null;
		}
		// "Local" loads the Resources prefab named MachineName plus "Machine"; any other LoadType
		// downloads.
		if(target.LoadType == "Local") {
			StartCoroutine(End((GameObject)Resources.Load(target.MachineName + "Machine")));
		} else {
			StartCoroutine(Download(target));
		}
	}
	

	/// <summary>
	/// For debug devices only
	/// </summary>
    private void Update()
    {
        
        if(Input.GetKeyDown(KeyCode.Escape)) {
            Application.LoadLevel("Lobby1");
        }
    }
	
	
	/// <summary>
	/// Ends the transition.
	/// </summary>
	/// <returns>The transition.</returns>
	/// <param name="instantiateTarget">Instantiate target.</param>
	private IEnumerator End(GameObject instantiateTarget) {
		StatsManager.Instance.QuickEvent("MachineLoad_Completing");
		// Stops any running tween on the bar so the final one to 1 is the only one.
		HOTween.Kill(Progress);
		yield return StartCoroutine(HOTween
			.To(Progress, 0.5f, new TweenParms()
			    .Prop("Value", 1)).WaitForCompletion());

		LoadTarget target = (LoadTarget)GameObject.FindObjectOfType(typeof(LoadTarget));
		Destroy(target.gameObject);
		Destroy(gameObject);
        GameLogic logic = Instantiate(instantiateTarget).GetComponentInChildren<GameLogic>();

        logic.DoubleOrNothingPrefab = this.DoubleOrNothingPrefab;
        logic.ReelPrefab = this.ReelPrefab;

        var help = Instantiate(HelpPrefab);
        logic.HelpDialog = help;
        bool hasSeenHelp = UserManager.Instance.User.HasViewedHelpForMachine(target.MachineName);
		bool seenTournamentIntroDialogFlag = UserManager.Instance.User.HasFlag("SeenTournamentIntroDialog"); 

		// Example: with Tournaments at 1 and the flag unset, help is hidden and the intro is
		// queued. Its callback shows help again only for a machine whose help is unseen and that
		// is not high roller. Otherwise, help is hidden when it was seen or the machine is high
		// roller.
		if(UserManager.Instance.GetExperiment("Tournaments") == 1 && !seenTournamentIntroDialogFlag) {
            help.gameObject.SetActive(false);
			UserManager.Instance.User.SetFlag("SeenTournamentIntroDialog");
            var UI = (UILogic)GameObject.FindObjectOfType(typeof(UILogic));
			var TournamentIntroDialog = UI.DialogManager.CreateDialog<TournamentIntroDialog>("TournamentIntroDialog");
			TournamentIntroDialog.Init(delegate() {
				if(!hasSeenHelp && !target.IsHighRoller) {
					help.gameObject.SetActive(true);
				}
			});
			UI.DialogManager.Queue(TournamentIntroDialog);
		} else if(hasSeenHelp || target.IsHighRoller) {
	        help.gameObject.SetActive(false); 
		}

		StatsManager.Instance.QuickEvent("MachineLoad_Instantiated");
	}
	
	
	/// <summary>
	/// Download the specified target.
	/// </summary>
	/// <param name="target">Target.</param>
	private IEnumerator Download(LoadTarget target) {
		AssetBundleLoader loader = new AssetBundleLoader();
		// The bundle entry is chosen by machine name and the user's "Bundles" experiment value.
		BundleDescription bundle = UserManager.Instance.User.LastBundleConfig.GetBundle(target.MachineName, UserManager.Instance.GetExperiment("Bundles"));
		Debug.Log("Downloading: " + target.MachineName);
        if (bundle == null)
        {
            //This should not happen, but for safety return an error
            Application.LoadLevel("Lobby1");
            yield return null;
        }
		//The machine version is passed as a parameter to the local WWW cache
		string url = AssetBundleManager.GetBundleUrl(bundle); //url representing the bundle.
		
        // Uses the same MachineName plus "Machine" naming as the Local path.
        yield return StartCoroutine(loader.LoadBundle(url, bundle.Version, target.MachineName + "Machine"));
        // A null Machine means the retries failed, so the player goes back through LobbyLoader.
        if (loader.Machine != null) StartCoroutine(End((GameObject)loader.Machine));
        else Application.LoadLevel("LobbyLoader");
	}
}
