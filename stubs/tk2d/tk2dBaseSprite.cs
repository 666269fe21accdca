// Stand-in for 2D Toolkit (tk2d) sprites: they keep the sprite name and collection they show, there is no art.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public string SpriteName { get; private set; }
	public Vector3 scale { get; set; } = Vector3.one;
	public Color color { get; set; } = Color.white;

	// Keeps the name; false when the collection does not list it.
	public bool SetSprite(string spriteName)
	{
		// The name is kept even when the collection lacks it, whereas tk2d keeps the old sprite.
		SpriteName = spriteName;
		return Collection == null || Collection.GetSpriteIdByName(spriteName, -1) != -1;
	}

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		Collection = newCollection;
		return SetSprite(spriteName);
	}

	// Every sprite is 100 x 100 units before scaling.
	public Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(100 * scale.x, 100 * scale.y, 0));
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Rect ClipRect { get; set; }
}
