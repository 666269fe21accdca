// Stand-in for RocketAmplitude (the studio's Amplitude analytics wrapper): keeps the browser info and logs it.
using UnityEngine;

public class RocketAmplitude
{
	static readonly RocketAmplitude instance = new RocketAmplitude();

	public static RocketAmplitude Instance
	{
		get { return instance; }
	}

	public string OsVersion { get; private set; }
	public string BrowserVersion { get; private set; }

	public void setBrowserInfo(string osVersion, string browserVersion)
	{
		OsVersion = osVersion;
		BrowserVersion = browserVersion;
		Debug.Log("Amplitude browser info: " + osVersion + ", " + browserVersion);
	}
}
