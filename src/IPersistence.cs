/*
 * Stores and loads the user, and both operations report back through callbacks.
 */
using System;
using Engine;

public interface IPersistence
{
	void LoadUser(Action<User> callback);
	void SaveUser(User user, Action callback);
}
