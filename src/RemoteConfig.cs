using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Remote config.
/// </summary>
public class RemoteConfig
{
	/// <summary>
	/// The same name is used for the server path and for the saved copy in persistentDataPath.
	/// </summary>
	public const string CONFIG_NAME = "Config.txt";

	#region Public Properties
	public bool Loaded;
	/// <summary>
	/// Setting this before the download finishes discards the result, so it is neither parsed nor
	/// saved.
	/// </summary>
	public bool CancelWebLoad;
	public List<Experiment> ExperimentOverrides = new List<Experiment>();
	
	
	#endregion
	
	/// <summary>
	/// Loads from web.
	/// </summary>
	public IEnumerator LoadFromWeb()
	{
		using(WWW remoteFile = new WWW(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + CONFIG_NAME)) {
			yield return remoteFile;
			
			if(!CancelWebLoad) {
				Dictionary<string, object> onWebConfigObject = LoadDeserializedConfigObjectFromWeb(remoteFile);
				
				if(onWebConfigObject != null) {
					// PopulateConfigData appends to ExperimentOverrides, so loading from disk and
					// then from the web keeps both sets of entries.
					PopulateConfigData(onWebConfigObject);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Loads from disk.
	/// </summary>
	public void LoadFromDisk()
	{
		Dictionary<string, object> appConfigObject = LoadDeserializedConfigObjectFromApp();
		Dictionary<string, object> onDiskConfigObject = LoadDeserializedConfigObjectFromDisk();
		
		// The saved copy wins only with a strictly higher FileVersion. For example, disk 3 against
		// app 3 uses the app config, and a missing FileVersion counts as -1.
		if(onDiskConfigObject != null && IsNewerVersionThan(onDiskConfigObject, appConfigObject)) {
			PopulateConfigData(onDiskConfigObject);
		} else {
			PopulateConfigData(appConfigObject);
		}
	}
	
	
	public bool IsNewerVersionThan(Dictionary<string, object> left, Dictionary<string, object> right) {
		int leftVersionNumber = GetVersionFromObject(left);
		int rightVersionNumber = GetVersionFromObject(right);
		
		return leftVersionNumber > rightVersionNumber;
	}
	
	/// <summary>
	/// Loads the deserialized config object from web.
	/// </summary>
	public Dictionary<string, object> LoadDeserializedConfigObjectFromWeb(WWW remoteFile) {
		if(string.IsNullOrEmpty(remoteFile.error)) {
			Dictionary<string, object> deserializedObject = Json.Deserialize(remoteFile.text) as Dictionary<string, object>; 
			// Saved only when the text parses to a JSON object, so an unreadable download never
			// replaces the saved copy. The raw bytes are written as received.
			if(deserializedObject != null)
				File.WriteAllBytes(Application.persistentDataPath + "/" + CONFIG_NAME, remoteFile.bytes);
			
			return deserializedObject;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Loads the deserialized config object from app.
	/// </summary>
	public Dictionary<string, object> LoadDeserializedConfigObjectFromApp() {
		TextAsset configAsset = Resources.Load("Config") as TextAsset;
		// A missing Config text asset leaves configAsset null, and reading text throws.
		Dictionary<string, object> onAppConfigObject = Json.Deserialize(configAsset.text) as Dictionary<string, object>;
		
		return onAppConfigObject;
	}
	
	/// <summary>
	/// Loads the deserialized config object from disk.
	/// </summary>
	public Dictionary<string, object> LoadDeserializedConfigObjectFromDisk() {
		if(File.Exists(Application.persistentDataPath + "/" + CONFIG_NAME)) {
			string onDiskText = File.ReadAllText(Application.persistentDataPath + "/" + CONFIG_NAME);
			Dictionary<string, object> onDiskConfigObject = Json.Deserialize(onDiskText) as Dictionary<string, object>;
			
			return onDiskConfigObject;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Gets the version from object.
	/// </summary>
	/// <returns>The version from object.</returns>
	/// <param name="configObject">Config object.</param>
	public int GetVersionFromObject(Dictionary<string, object> configObject) {
		if(configObject.ContainsKey("FileVersion")) {
			// Convert.ToInt32 takes any numeric value the parser returns; a non-numeric string
			// throws.
			return Convert.ToInt32(configObject["FileVersion"]);
		} else {
			return -1;
		}
	}
	
	/// <summary>
	/// Populates the config data.
	/// </summary>
	/// <param name="configObject">Config object.</param>
	public void PopulateConfigData(Dictionary<string, object> configObject) {
		// The Android list is preferred, and the shared "Experiments" key is the fallback.
		string platformExperimentsKey = "ExperimentsAndroid";
		List<object> experiments;
		
		if(configObject.ContainsKey(platformExperimentsKey)) {
			experiments = configObject[platformExperimentsKey] as List<object>;
		} else if(configObject.ContainsKey("Experiments")) {
			experiments = configObject["Experiments"] as List<object>;
		} else {
			experiments = new List<object>();
		}
		
		// experiments is null only when the key holds something other than a list.
		if(experiments != null) {
			foreach(object e in experiments) {
				Experiment experiment = new Experiment();
	            Dictionary<string, object> ex = e as Dictionary<string, object>;
				// Entries that are not objects are skipped. A missing Name, Type or Value key
				// throws.
				if(ex == null) continue;
				// Salt defaults to Name when no Salt key is given.
				string salt = ex["Name"] as string;
				if(ex.ContainsKey("Salt")) {
					salt = ex["Salt"] as string;
				}
				experiment.Name = ex["Name"] as string;
				experiment.Salt = salt;
				experiment.Type = ex["Type"] as string;
				experiment.Value = Convert.ToInt32(ex["Value"]);
				ExperimentOverrides.Add(experiment);
			}
		}
		
		// Set even when no experiments were found.
		Loaded = true;
	}
}
