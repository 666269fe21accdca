using UnityEngine;

// Plays nothing (there is no audio output); answers how long a clip would play.
public class SlotsAudioManager
{
	static SlotsAudioManager instance;
	public static SlotsAudioManager Instance { get { if (instance == null) instance = new SlotsAudioManager(); return instance; } }

	public float Play(AudioClip clip, float volume = 1f, float delay = 0f, float length = -1f)
	{
		return clip == null ? 0f : clip.length;
	}

	public void PlaySound(string name, string subtitle)
	{
		Play(Resources.Load("Audio/" + name) as AudioClip);
	}
}
