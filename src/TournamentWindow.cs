using UnityEngine;

// The slot HUD's tournament panel: the player's place in the machine's tournament.
public class TournamentWindow : MonoBehaviour
{
	public GameObject Window;
	public tk2dTextMesh PlaceText;
	string machineName;

	public void StartTournament(string machineName)
	{
		this.machineName = machineName;
		if (UserManager.Instance.User.TournamentsDisabled)
			CloseWindow(false);
		else
			OpenWindow(false);
	}

	public void OpenWindow(bool animate)
	{
		Window.SetActive(true);
		Engine.User user = UserManager.Instance.User;
		PlaceText.text = machineName != null && user.HasTournamentForMachine(machineName)
			? "Place " + (user.GetPlaceInTournament(machineName) + 1)
			: "Joining...";
	}

	public void CloseWindow(bool animate)
	{
		Window.SetActive(false);
	}
}
