// Stand-in for the Facebook SDK for Unity: sign-in with a local test identity, nothing is sent anywhere. Like the SDK's
// access token, the login is kept (persistentDataPath/Facebook/Login.txt), so later starts are logged in.
using System.IO;
using UnityEngine;

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
}

public sealed class FB
{
	static string LoginFile { get { return Application.persistentDataPath + "/Facebook/Login.txt"; } }

	public static string UserId
	{
		get { return IsLoggedIn ? File.ReadAllText(LoginFile) : null; }
	}

	public static bool IsInitialized
	{
		get { return true; }
	}

	public static bool IsLoggedIn
	{
		get { return File.Exists(LoginFile); }
	}

	public static void LogInWithReadPermissions(string scope, FacebookDelegate callback)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(LoginFile));
		File.WriteAllText(LoginFile, "local-test-user");
		if (callback != null)
		{
			callback(new FBResult());
		}
	}
}
