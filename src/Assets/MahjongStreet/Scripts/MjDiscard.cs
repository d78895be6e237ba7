/*
 * Lays discarded tiles on the table, twelve to a row, using pooled face-up tile clones. It tracks
 * the pile and LastTile, and RemoveLast and Restart hand the clones back to the pool. Shown counts
 * only the tiles that have sprites.
 */
using System.Collections.Generic;
using UnityEngine;

// The discard pile on the table: face-up tiles in rows of 12
public class MjDiscard : MBehaviour
{
	public static MjDiscard instance;
	public static MjTile LastTile;
	List<MjTile> pile = new List<MjTile>();
	List<SpriteSet> sprites = new List<SpriteSet>();
	int shown;

	void Awake()
	{
		instance = this;
		LastTile = 0;
	}

	public void Discard(MjTile t)
	{
		// For example, shown = 13 gives row 1 and x = (1 - 5.5) * 0.9 = -4.05 at y = -1.2. Sorting
		// orders 5 and 4 draw that row over row 0.
		int row = shown / 12;
		SpriteSet s = ObjectPool.instance.GetObj<SpriteSet>("faceup");
		s.transform.localScale = Vector3.one;
		s.sprite[0].sortingOrder = 3 + row * 2;
		s.sprite[1].sortingOrder = 2 + row * 2;
		Add(t, s.SetFace(t.sprite, transform, new Vector3((shown % 12 - 5.5f) * 0.9f, -row * 1.2f, 0f)));
		shown++;
		MjGameControl.TileLeft[t.face]--;
	}

	// The robbed kong tile: the last tile without a sprite
	public void DiscardInvis(MjTile t)
	{
		Add(t, null);
	}

	void Add(MjTile t, SpriteSet s)
	{
		pile.Add(t);
		sprites.Add(s);
		LastTile = t;
	}

	public void RemoveLast()
	{
		int n = pile.Count - 1;
		if (sprites[n] != null)
		{
			sprites[n].Release();
			shown--;
		}
		pile.RemoveAt(n);
		sprites.RemoveAt(n);
		// An emptied pile resets LastTile to tile 0.
		LastTile = n > 0 ? pile[n - 1] : (MjTile)0;
	}

	public void Restart()
	{
		foreach (SpriteSet s in sprites)
			if (s != null)
				s.Release();
		pile.Clear();
		sprites.Clear();
		shown = 0;
		LastTile = 0;
	}
}
