/*
 * Wraps a ParsePersistence so that loading passes straight through, while saving always writes the
 * stored Facebook user rather than the user passed in.
 */
using System;
using Engine;

// Keeps the Facebook user's cloud save in step with the local user's experience.
public class FBParseSyncPersistence : IPersistence
{
	ParsePersistence parse;
	User facebookUser;

	public static FBParseSyncPersistence FromParsePersistence(ParsePersistence parse, User user)
	{
		FBParseSyncPersistence sync = new FBParseSyncPersistence();
		sync.parse = parse;
		sync.facebookUser = user;
		return sync;
	}

	public void LoadUser(Action<User> callback)
	{
		parse.LoadUser(callback);
	}

	public void SaveUser(User user, Action callback)
	{
		// The Facebook user's Exp only ever rises. A lower local Exp leaves it as it is, and a
		// higher one is copied and its level rechecked.
		if (user.Exp > facebookUser.Exp)
		{
			facebookUser.Exp = user.Exp;
			facebookUser.CheckLevelUp(true);
		}
		parse.SaveUser(facebookUser, callback);
	}
}
