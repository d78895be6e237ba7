/*
 * Checks the mahjong hand analysis. Hand builds tile ids from faces, and Analyze runs MjAI on
 * them. The tests then read the results: complete readings, waits per discard (callingFace),
 * ready-keeping discards, meldable groups, the best reading, safe throws and the chosen discard.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class MjAITests
{
	// Faces to a hand: the first handStart are the exposed melds, then the concealed tiles; last goes to tiles[16]
	static MjTile[] Hand(int[] faces, int last = -1)
	{
		// Counts copies per face so each tile gets its own id: face 27 taken a third time gives
		// 27*4+1+2 = 111.
		int[] used = new int[34];
		MjTile[] t = new MjTile[17];
		for (int i = 0; i < faces.Length; i++) t[i] = faces[i] * 4 + 1 + used[faces[i]]++;
		// Slots between the last face and 16 stay 0, the empty tile.
		if (last >= 0) t[16] = last * 4 + 1 + used[last]++;
		return t;
	}

	static MjAI Analyze(MjTile[] tiles, int handStart = 0)
	{
		MjAI ai = new MjAI(tiles, handStart, 2, 0);
		ai.Analyze();
		return ai;
	}

	static int[] Faces(IEnumerable<MjTile> t)
	{
		return t.Select(x => x.face).ToArray();
	}

	// 111m 345m 1p2p3p 789s EEE, waiting on 2m 3m 6m
	static readonly int[] ready = { 0, 0, 0, 2, 3, 4, 5, 9, 10, 11, 24, 25, 26, 27, 27, 27 };

	[Fact]
	public void WinNeedsFiveSetsAndAPair()
	{
		// Drawing 5 (6m) finishes the 456m chow.
		Assert.NotEmpty(Analyze(Hand(ready, 5)).complete);
		// two exposed melds (a red dragon pung, a 123s chow) and three concealed sets + pair
		Assert.NotEmpty(Analyze(Hand(new[] { 31, 31, 31, 18, 19, 20, 0, 1, 2, 3, 4, 5, 9, 9, 9, 27 }, 27), 6).complete);
		// honours and tiles across suits make no chow
		Assert.Empty(Analyze(Hand(new[] { 0, 0, 0, 2, 3, 4, 5, 9, 10, 11, 24, 25, 26, 27, 28, 29 }, 5)).complete);
		// Face 9 is the first circle, so 7m 8m and that 1p run in number but cross suits.
		Assert.Empty(Analyze(Hand(new[] { 0, 0, 0, 2, 3, 4, 5, 9, 10, 11, 7, 8, 9, 27, 27, 27 }, 5)).complete);
	}

	[Fact]
	public void ReadyHandKnowsItsWaits()
	{
		MjAI ai = Analyze(Hand(ready));
		// With no drawn tile the waits are read under key 999.
		Assert.Equal(new[] { 1, 2, 5 }, ai.callingFace[999]);
		Assert.Empty(ai.reachDiscard);
		// The 2 4 6 8 gaps leave too many sets unfinished to be ready.
		Assert.False(Analyze(Hand(new[] { 0, 0, 0, 2, 4, 6, 8, 9, 10, 11, 24, 25, 26, 27, 27, 27 })).callingFace.ContainsKey(999));
		// the only wait is a fifth 1m
		Assert.False(Analyze(Hand(new[] { 0, 0, 0, 0, 9, 10, 11, 12, 13, 14, 24, 25, 26, 27, 27, 27 })).callingFace.ContainsKey(999));
	}

	[Fact]
	public void DiscardsThatKeepTheHandReady()
	{
		// The drawn 33 fits nothing, so discarding it, 2m or 6m each keeps the hand ready.
		MjAI ai = Analyze(Hand(ready, 33));
		Assert.Equal(new[] { 2, 5, 33 }, ai.callingFace.Keys.OrderBy(f => f));
		Assert.Equal(new[] { 2, 5, 33 }, Faces(ai.reachDiscard).OrderBy(f => f));
		Assert.Equal(new[] { 1, 2, 5 }, ai.callingFace[33]);
		// Throwing 6m leaves 33 as a lone single, so its pair is the only wait.
		Assert.Equal(new[] { 33 }, ai.callingFace[5]);
		Assert.Empty(ai.complete);
	}

	[Fact]
	public void MeldableListsOfTheHandWithoutTheThrow()
	{
		MjTile[] h = Hand(new[] { 0, 2, 9, 10, 21, 22, 27, 27, 27, 27, 28, 28, 31, 31, 31, 32 }, 33);
		// The groups come from the hand alone; the throw 33 matches none of them.
		List<MjTile[]>[] m = Analyze(h).GetMeldable(h[16]);
		Assert.Equal(new[] { "27,27,27,27", "31,31,31" }, m[0].Select(g => string.Join(",", Faces(g))));
		Assert.Equal(new[] { "28,28" }, m[1].Select(g => string.Join(",", Faces(g))));
		Assert.Equal(new[] { "0,2" }, m[2].Select(g => string.Join(",", Faces(g))));
		Assert.Equal(new[] { "9,10" }, m[3].Select(g => string.Join(",", Faces(g))));
		Assert.Equal(new[] { "21,22" }, m[4].Select(g => string.Join(",", Faces(g))));
	}

	[Fact]
	public void BestSetPrefersAllPungs()
	{
		// Nine tiles 111m 222m 333m read either as three pungs or as three 123m chows, giving two
		// complete readings.
		MjAI ai = Analyze(Hand(new[] { 0, 0, 0, 1, 1, 1, 2, 2, 2, 6, 6, 6, 27, 27, 27, 8 }, 8));
		Assert.Equal(2, ai.complete.Count);
		MjAiSet best = ai.GetBestSet(false, false);
		// Five sets plus the 8 pair make six groups.
		Assert.Equal(6, best.Count);
		Assert.All(best, g => Assert.Equal(g[0].face, g[1].face));
		Assert.Equal(1, best.Count(g => g.Length == 2));
	}

	[Fact]
	public void NoLoseThrowAvoidsForbiddenFaces()
	{
		MjAI ai = Analyze(Hand(ready, 33));
		List<int> forbidden = new List<int> { 33, 27 };
		MjTile t = ai.NoLoseThrow(forbidden);
		Assert.NotEqual(0, (int)t);
		Assert.DoesNotContain(t.face, forbidden);
		// When every face is forbidden there is no throw, and the empty tile 0 comes back.
		Assert.Equal(0, (int)ai.NoLoseThrow(Enumerable.Range(0, 34).ToList()));
	}

	[Fact]
	public void ThrowsTheIsolatedTile()
	{
		// Face 30 has no neighbour or partner, while the drawn 16 joins 15 into a two-sided pair.
		MjTile[] h = Hand(new[] { 0, 1, 2, 4, 4, 4, 10, 11, 12, 20, 21, 22, 30, 31, 31, 15 }, 16);
		MjAI ai = Analyze(h);
		Assert.Equal(30, ai.TileToThrow.face);
		Assert.Contains(ai.TileToThrow, h);
		// After throwing 30 the hand waits on both ends of 15 16.
		Assert.Equal(new[] { 14, 17 }, ai.callingFace[30]);
		Assert.Equal(new[] { 15, 16 }, Faces(ai.GetMeldable(ai.TileToThrow)[4][0]));
	}
}
