// Stand-in for the Facebook graph API: no app requests and no friends unless a test adds them.
using System;
using System.Collections.Generic;

public class FBRequest
{
	public string Id;
	public string FromId;
}

public class FBFriend
{
	public string Id;
	public string Name;
}

public class FacebookManager
{
	static FacebookManager instance;
	public static FacebookManager Instance { get { if (instance == null) instance = new FacebookManager(); return instance; } }

	public readonly List<FBRequest> Requests = new List<FBRequest>();
	public readonly List<FBFriend> Friends = new List<FBFriend>();

	public void GetRequests(Action<List<FBRequest>> callback, bool refresh)
	{
		callback(new List<FBRequest>(Requests));
	}

	public void GetFriends(Action<List<FBFriend>> callback)
	{
		callback(new List<FBFriend>(Friends));
	}
}
