/*
 * Shows the player's place in one machine's tournament. StartTournament stores the machine,
 * requests its tournament when the experiment and a config allow it and none is held or loading,
 * then shows or hides the panel. Update rewrites the place text each frame.
 */
using UnityEngine;

// The slot HUD's tournament panel: the player's place in the machine's tournament.
public class TournamentWindow : MonoBehaviour
{
	public GameObject Window;
	public tk2dTextMesh PlaceText;
	string machineName;

	// Joins the machine's tournament when the user has none yet.
	public void StartTournament(string machineName)
	{
		this.machineName = machineName;
		TournamentManger manager = PersistedLogicManager.Instance.TournamentManger;
		bool joinable = UserManager.Instance.GetExperiment("Tournaments") == 1 && Engine.GameConfig.Instance.HasTournamentConfigForMachine(machineName);
		if (joinable && !UserManager.Instance.User.HasTournamentForMachine(machineName) && !manager.IsTournamentInializing(machineName))
			manager.RequestTournament(machineName, 0);
		if (UserManager.Instance.User.TournamentsDisabled)
			CloseWindow(false);
		else
			OpenWindow(false);
	}

	public void OpenWindow(bool animate)
	{
		Window.SetActive(true);
	}

	public void CloseWindow(bool animate)
	{
		Window.SetActive(false);
	}

	void Update()
	{
		Engine.User user = UserManager.Instance.User;
		// Places count from 0, so index 0 reads "Place 1". Until the tournament arrives it reads
		// "Joining...".
		PlaceText.text = machineName != null && user.HasTournamentForMachine(machineName)
			? "Place " + (user.GetPlaceInTournament(machineName) + 1)
			: "Joining...";
	}
}
