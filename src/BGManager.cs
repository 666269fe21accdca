using UnityEngine;

// Machine background: GameLogic sends it messages. It plays the effect of a trigger point, shows a feature's transition
// dialog until a transition hides it or a screen shows (the message of its screen type), and ducks its music, which
// follows the user's sound setting; the double or nothing screen's message it ignores.
public class BGManager : MonoBehaviour
{
	// effects are not drawn: the effect playing shows as the art named after its trigger point
	public tk2dSprite Effect;
	public AudioSource Music;
	TransitionDialog shown;

	void Start()
	{
		RestoreMusic();
	}

	void TriggerEffects(TriggerPoint trigger)
	{
		Effect.SetSprite(trigger.ToString());
	}

	void ShowBonusTransition(TransitionDialog dialog)
	{
		ShowTransition(dialog);
	}

	void ShowFreeSpinTransition(TransitionDialog dialog)
	{
		ShowTransition(dialog);
	}

	void ShowProgressiveTransition(TransitionDialog dialog)
	{
		ShowTransition(dialog);
	}

	void ShowTransition(TransitionDialog dialog)
	{
		shown = dialog;
		dialog.gameObject.SetActive(true);
	}

	void SlotMachineView()
	{
		HideTransition();
	}

	void PickRandomBonusView()
	{
		HideTransition();
	}

	void HideTransition()
	{
		if (shown != null)
			shown.gameObject.SetActive(false);
		shown = null;
	}

	void DuckBGAudio(float time)
	{
		Music.volume = UserManager.Instance.User.MuteMusic ? 0f : 0.25f;
		CancelInvoke("RestoreMusic");
		Invoke("RestoreMusic", time);
	}

	void RestoreMusic()
	{
		Music.volume = UserManager.Instance.User.MuteMusic ? 0f : 1f;
	}

	void UpdateSounds()
	{
		RestoreMusic();
	}
}
