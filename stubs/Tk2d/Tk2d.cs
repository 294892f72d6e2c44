// Stands in for 2D Toolkit: tk2dSpriteCollectionData, tk2dBaseSprite, tk2dSprite. Written from the game's callers.
// A collection is the list of its sprites' names; a sprite shows the one at spriteId. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<string> spriteNames = new List<string>();

	/// <summary>Number of sprites in the collection.</summary>
	public int Count { get { return spriteNames.Count; } }
}

public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId;

	public tk2dSpriteCollectionData Collection { get { return collection; } }

	/// <summary>Index of the shown sprite in Collection.</summary>
	public int spriteId { set { _spriteId = value; } }
}

public class tk2dSprite : tk2dBaseSprite
{
}
