// Stand-in for Radical (whydoidoit's Unity Serializer utility library): its two helpers the game uses.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Radical
{
	public static int FindIndex<T>(this IEnumerable<T> items, Func<T, bool> predicate)
	{
		int i = 0;
		foreach (T item in items)
		{
			if (predicate(item))
			{
				return i;
			}
			i++;
		}
		return -1;
	}

	// Depth-first among all children, active or not.
	public static Transform FindChildIncludingDeactivated(this Transform t, string name)
	{
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			Transform found = child.name == name ? child : child.FindChildIncludingDeactivated(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
