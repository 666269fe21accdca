using UnityEngine;

// Counts the bonus fragments the player has collected on a machine.
public class InMachineProgressMeter : MonoBehaviour
{
	public tk2dTextMesh ProgressText;

	public void Initialize(string machineName)
	{
		ProgressText.text = UserManager.Instance.User.GetResource(machineName + "BonusFragment").Count + " fragments";
	}
}
