// Stand-in for the Facebook SDK for Unity: sign-in with a local test identity, nothing is sent anywhere.
public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
}

public sealed class FB
{
	public static string UserId;

	public static bool IsInitialized
	{
		get { return true; }
	}

	public static bool IsLoggedIn { get; private set; }

	public static void LogInWithReadPermissions(string scope, FacebookDelegate callback)
	{
		IsLoggedIn = true;
		UserId = "local-test-user";
		if (callback != null)
		{
			callback(new FBResult());
		}
	}
}
