/*
 * Tests tile ids and the table objects built on them: face and suit from an id, sort order, the
 * discard pile and the object pool. Prefab registers a bare GameObject as a loadable prefab, so
 * the pool can make copies from it. Shown counts the pooled objects still active.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Scene")]
public class TableTests
{
	static T Prefab<T>(string path) where T : Component
	{
		GameObject prefab = new GameObject(path);
		T component = prefab.AddComponent<T>();
		EngineHost.RegisterPrefab(path, prefab);
		return component;
	}

	static int Shown(string name)
	{
		// Released pool objects stay listed but inactive, so only activeSelf marks the ones in
		// use.
		return ObjectPool.instance.GetList(name).Count(o => ((Component)o).gameObject.activeSelf);
	}

	[Fact]
	public void SortingKeepsEmptySlotsLast()
	{
		MjTile[] tiles = { 0, 140, 5, 0, 109, 1, 0 };
		Array.Sort(tiles);
		// MjTile ordering puts 0 (an empty slot) after every real id.
		Assert.Equal(new MjTile[] { 1, 5, 109, 140, 0, 0, 0 }, tiles);
	}

	[Fact]
	public void FacesAndSuitsOfEachKind()
	{
		// id, face, suit: both ends of characters, circles, bamboos, winds, dragons
		int[,] cases = { { 1, 0, 0 }, { 36, 8, 0 }, { 37, 9, 1 }, { 72, 17, 1 }, { 73, 18, 2 }, { 108, 26, 2 }, { 109, 27, 3 }, { 124, 30, 3 }, { 125, 31, 3 }, { 136, 33, 3 } };
		for (int i = 0; i < cases.GetLength(0); i++)
		{
			MjTile t = cases[i, 0];
			Assert.Equal(cases[i, 1], t.face);
			Assert.Equal(cases[i, 2], t.suit);
			Assert.Equal(t.suit == 3, t.isWind);
			Assert.Equal(t.suit == 0, t.isCharacter);
			Assert.Equal(t.suit == 1, t.isCircle);
			Assert.False(t.isFlower);
		}
		// Ids 137 to 144 are the eight flowers, each with its own face above 33.
		int[] flowerFaces = Enumerable.Range(137, 8).Select(id => ((MjTile)id).face).ToArray();
		Assert.All(Enumerable.Range(137, 8), id => Assert.True(((MjTile)id).isFlower && !((MjTile)id).isWind));
		Assert.Equal(8, flowerFaces.Distinct().Count(f => f > 33));
		MjTile none = 0;
		Assert.True(none.face < 0 && !none.isFlower && !none.isWind && !none.isCharacter && !none.isCircle);
		// By the cases above, face is (id-1)/4: id 45 gives 11, shifted to 12; id 82 gives 20,
		// shifted back to 19.
		Assert.Equal(12, ((MjTile)45).shift(1).face);
		Assert.Equal(19, ((MjTile)82).shift(-1).face);
	}

	[Fact]
	public void DiscardPileTracksLastTile()
	{
		EngineHost.Reset();
		// One sprite per id from 0 to 144.
		new GameObject("tiles").AddComponent<TileSprite>().sprites = new Sprite[145];
		SpriteSet faceup = Prefab<SpriteSet>("Tile/faceup");
		for (int i = 0; i < 2; i++)
		{
			GameObject child = new GameObject("side" + i);
			child.transform.parent = faceup.transform;
			faceup.sprite[i] = child.AddComponent<SpriteRenderer>();
		}
		ObjectPool.instance.RegisterObj<SpriteSet>("faceup", "Tile/", 2);
		// Four copies of each of the 34 faces are left.
		MjGameControl.TileLeft = GoUtil.Populate(new int[34], 4);
		MjDiscard pile = new GameObject("discard").AddComponent<MjDiscard>();

		pile.Discard(5);
		pile.Discard(6);
		Assert.Equal(6, (int)MjDiscard.LastTile);
		// Ids 5 and 6 are both face 1, so its count drops from 4 to 2.
		Assert.Equal(2, MjGameControl.TileLeft[1]);
		// An invisible discard moves LastTile but shows no tile, so two stay shown.
		pile.DiscardInvis(13);
		Assert.Equal(13, (int)MjDiscard.LastTile);
		Assert.Equal(2, Shown("faceup"));
		// RemoveLast undoes discards newest first, the invisible one included.
		pile.RemoveLast();
		Assert.Equal(6, (int)MjDiscard.LastTile);
		pile.RemoveLast();
		Assert.Equal(5, (int)MjDiscard.LastTile);
		Assert.Equal(1, Shown("faceup"));
		pile.Discard(40);
		pile.Discard(41);
		Assert.Equal(41, (int)MjDiscard.LastTile);
		// Three tiles are shown from a pool registered with 2, so the pool grows.
		Assert.Equal(3, Shown("faceup"));
		pile.Restart();
		Assert.Equal(0, (int)MjDiscard.LastTile);
		Assert.Equal(0, Shown("faceup"));
	}

	[Fact]
	public void PoolHandsBackReleasedObjects()
	{
		EngineHost.Reset();
		Prefab<GFX>("GFX/win");
		ObjectPool.instance.RegisterObj<GFX>("win", "GFX/", 1);
		GFX first = ObjectPool.instance.GetObj<GFX>("win");
		GFX second = ObjectPool.instance.GetObj<GFX>("win");
		Assert.NotSame(first, second);
		first.Release();
		// A released object is handed out again before any new one is made.
		Assert.Same(first, ObjectPool.instance.GetObj<GFX>("win"));
		second.Setup(Vector3.up);
		EngineHost.Run(1.5f);
		// After Setup the effect deactivates itself within 1.5 seconds and returns to the pool,
		// which still holds only two objects.
		Assert.False(second.gameObject.activeSelf);
		Assert.Same(second, ObjectPool.instance.GetObj<GFX>("win"));
		Assert.Equal(2, ObjectPool.instance.GetList("win").Length);
	}
}
