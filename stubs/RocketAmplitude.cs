// Stand-in for RocketAmplitude (the studio's Amplitude analytics wrapper): logs the browser info.
using UnityEngine;

public class RocketAmplitude
{
	static readonly RocketAmplitude instance = new RocketAmplitude();

	public static RocketAmplitude Instance
	{
		get { return instance; }
	}

	public void setBrowserInfo(string osVersion, string browserVersion)
	{
		Debug.Log("Amplitude browser info: " + osVersion + ", " + browserVersion);
	}
}
