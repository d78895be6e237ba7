/*
 * Holds a sprite array reached through the instance that awoke last.
 */
using UnityEngine;

public class TileSprite : MonoBehaviour
{
	static public TileSprite instance;
	public Sprite[] sprites;

	void Awake()
	{
		instance = this;
	}
}
