// Stand-in for 2D Toolkit (tk2d) sprite collections: a list of sprite names.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<string> SpriteNames = new List<string>();

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		int i = SpriteNames.IndexOf(name);
		return i < 0 ? defaultValue : i;
	}

	/// <summary>
	/// Stores only the names and ignores texture, size, regions and anchors, which tk2d builds
	/// sprite definitions from.
	/// </summary>
	public static tk2dSpriteCollectionData CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, string[] names, Rect[] regions, Vector2[] anchors)
	{
		tk2dSpriteCollectionData data = new GameObject("SpriteCollection").AddComponent<tk2dSpriteCollectionData>();
		data.SpriteNames.AddRange(names);
		return data;
	}
}

public class tk2dSpriteCollection : MonoBehaviour
{
}

public class tk2dSpriteCollectionSize
{
	public static tk2dSpriteCollectionSize Default()
	{
		return new tk2dSpriteCollectionSize();
	}
}
