/*
 * Writes analytics events as log lines while Enabled is true, and every other method builds a
 * parameter dictionary and passes it to LogEvent. Session length is the Time.time span from
 * SessionStart to SessionEnd. The id from SetUserId is sent only with SessionStart.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public enum eStat { loadingFinish }

// Analytics: each event is one Debug.Log line, "[Stats] <event> <parameters as JSON>".
public class StatsManager
{
	static StatsManager instance;
	public static StatsManager Instance { get { if (instance == null) instance = new StatsManager(); return instance; } }

	public bool Enabled = true;
	string userId;
	float sessionStart;

	public void Init(bool enabled)
	{
		Enabled = enabled;
	}

	public void LogEvent(string eventName, Dictionary<string, object> parameters, bool timed = false, int value = 0, bool important = false)
	{
		if (Enabled)
			Debug.Log("[Stats] " + eventName + " " + Json.Serialize(parameters ?? new Dictionary<string, object>()));
	}

	public void QuickEvent(string eventName, bool important = false)
	{
		LogEvent(eventName, null);
	}

	public void FTUEMilestone(string milestone)
	{
		LogEvent("FTUEMilestone", new Dictionary<string, object> { { "milestone", milestone } });
	}

	public void SessionStart()
	{
		sessionStart = Time.time;
		LogEvent("SessionStart", new Dictionary<string, object> { { "user", userId } });
	}

	public void SessionEnd()
	{
		// Truncated to whole seconds, so 90.8 s logs 90. Without a SessionStart it counts from
		// time 0.
		LogEvent("SessionEnd", new Dictionary<string, object> { { "seconds", (int)(Time.time - sessionStart) } });
	}

	public void SetUserId(string userId)
	{
		this.userId = userId;
	}

	public void ForceUpload()
	{
		LogEvent("Upload", null);
	}

	public void SendExperimentStats()
	{
		Dictionary<string, object> experiments = new Dictionary<string, object>();
		// Each override becomes one key, so the event lists every experiment currently set in
		// UserManager.
		foreach (KeyValuePair<string, int> e in UserManager.Instance.ExperimentOverrides)
			experiments.Add(e.Key, e.Value);
		LogEvent("Experiments", experiments);
	}
}
