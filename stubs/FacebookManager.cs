// Stand-in for the Facebook graph API: the app requests and friends of the logged-in user, kept in
// persistentDataPath/Facebook/Graph.json ({"Requests":[{"Id","FromId"}],"Friends":[{"Id","Name"}]}); none without it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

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

	public List<FBRequest> Requests = new List<FBRequest>();
	public List<FBFriend> Friends = new List<FBFriend>();

	static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };
	static string GraphFile { get { return Application.persistentDataPath + "/Facebook/Graph.json"; } }

	public void GetRequests(Action<List<FBRequest>> callback, bool refresh)
	{
		Load();
		callback(new List<FBRequest>(Requests));
	}

	public void GetFriends(Action<List<FBFriend>> callback)
	{
		Load();
		callback(new List<FBFriend>(Friends));
	}

	// An accepted request leaves the graph.
	public void DeleteRequest(FBRequest request)
	{
		Load();
		Requests.RemoveAll(r => r.Id == request.Id);
		File.WriteAllText(GraphFile, JsonSerializer.Serialize(this, Options));
	}

	void Load()
	{
		if (File.Exists(GraphFile))
		{
			FacebookManager graph = JsonSerializer.Deserialize<FacebookManager>(File.ReadAllText(GraphFile), Options);
			Requests = graph.Requests;
			Friends = graph.Friends;
		}
	}
}
