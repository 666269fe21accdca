/*
 * Loads the user by deserializing the file and saves by serializing the user back, creating the
 * folder first. The file work is synchronous, so each callback runs before the call returns.
 */
using System;
using System.IO;
using Engine;
using UnityEngine;

// Keeps the user as JSON in a file of persistentDataPath.
public class LocalPersistence : IPersistence
{
	/// <summary>
	/// Subclasses can override this to keep a different file.
	/// </summary>
	protected virtual string FileName { get { return "User.json"; } }

	string FilePath { get { return Application.persistentDataPath + "/" + FileName; } }

	public void LoadUser(Action<User> callback)
	{
		// With no file yet, the callback gets null.
		callback(File.Exists(FilePath) ? User.Deserialize(File.ReadAllText(FilePath)) : null);
	}

	public void SaveUser(User user, Action callback)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
		File.WriteAllText(FilePath, user.Serialize());
		if (callback != null)
			callback();
	}
}
