using System;
using System.Collections.Generic;
using UnityEngine;

// Runs coroutines and queued actions for plain classes; lives on its own kept GameObject.
public class UnityRunner : MonoBehaviour
{
	static UnityRunner instance;

	public static UnityRunner Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("UnityRunner");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<UnityRunner>();
			}
			return instance;
		}
	}

	readonly Queue<Action> actions = new Queue<Action>();

	public void QueueAction(Action action)
	{
		actions.Enqueue(action);
	}

	void Update()
	{
		while (actions.Count > 0)
			actions.Dequeue()();
	}
}
