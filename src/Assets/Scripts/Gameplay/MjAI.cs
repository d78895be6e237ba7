using System;
using System.Collections.Generic;
using System.Linq;

// One decomposition of the concealed tiles: sets (Length 3) and the pair (Length 2)
public class MjAiSet : List<MjTile[]>
{
}

// Hand analysis: a win is 5 sets + 1 pair over tiles[0..16]; tiles[0..handStart-1] are exposed melds in threes.
// Discard skill = aimode + aggressive: 0 throws a random tile one turn in five while not ready, 1 one in ten,
// 2 always the best by shanten then isolation, 3 and up also counts the tiles that would improve the hand.
public class MjAI
{
	// group shapes: pung, chow, pair, open/edge pair, gapped pair, single
	static readonly int[][] shape = { new[] { 0, 0, 0 }, new[] { 0, 1, 2 }, new[] { 0, 0 }, new[] { 0, 1 }, new[] { 0, 2 }, new[] { 0 } };

	/// <summary>
	/// Every winning decomposition, filled only by Analyze on a hand of 3k+2 concealed tiles;
	/// GetBestSet reads it.
	/// </summary>
	public List<MjAiSet> complete = new List<MjAiSet>();
	/// <summary>
	/// Discard face to the faces it then wins on; key 999 holds the waits when there is nothing to
	/// discard.
	/// </summary>
	public Dictionary<int, List<int>> callingFace = new Dictionary<int, List<int>>();
	/// <summary>
	/// Tiles whose discard leaves a ready hand with a live wait.
	/// </summary>
	public List<MjTile> reachDiscard = new List<MjTile>();
	/// <summary>
	/// One entry per Analyze: the best partial decomposition, leftover tiles as singles.
	/// </summary>
	public List<List<MjTile[]>> combo = new List<List<MjTile[]>>();
	public MjTile TileToThrow;

	MjTile[] tiles;
	int handStart, skill, need, n, bestScore;
	/// <summary>
	/// c is changed and restored by Take during searches; held also counts exposed tiles, for the
	/// four-copy limit.
	/// </summary>
	int[] c, held = new int[34];
	List<MjTile>[] byFace = new List<MjTile>[34];
	/// <summary>
	/// stack holds groups as k * 64 + face; 64 exceeds the 34 faces, so both parts decode back.
	/// </summary>
	List<int> stack = new List<int>(), best = new List<int>(), order = new List<int>();
	/// <summary>
	/// Table results keyed by one suit's counts, kept for the life of this object.
	/// </summary>
	Dictionary<int, int[]> memo = new Dictionary<int, int[]>();

	public MjAI(MjTile[] tiles, int handStart, int aimode, int aggressive)
	{
		this.tiles = tiles;
		this.handStart = handStart;
		// Only the sum matters: aimode 1 with aggressive 2 plays as skill 3.
		skill = aimode + aggressive;
	}

	/// <summary>
	/// Fills combo, callingFace, reachDiscard, complete and the discard order; order stays empty
	/// unless the hand has a tile to discard.
	/// </summary>
	public void Analyze()
	{
		Fill(0);
		combo.Add(BestGroups());
		// With a multiple of 3 concealed tiles there is neither a wait nor a discard to rank; only
		// combo is filled.
		if (n % 3 == 0) return;
		// held adds exposed tiles so a face whose four copies are all seen is never taken as a
		// wait.
		for (int i = 0; i < 34; i++) held[i] = c[i];
		for (int i = 0; i < handStart; i++) if (tiles[i] != 0) held[tiles[i].face]++;
		if (n % 3 == 1)
		{
			List<int> w = Waits();
			if (w.Count > 0) callingFace[999] = w;
			return;
		}
		// Full hand: record every winning decomposition before ranking discards.
		IsWin(true);
		List<int[]> rank = new List<int[]>();
		for (int f = 0; f < 34; f++)
		{
			if (c[f] == 0) continue;
			// Connectedness: 4 per extra copy, plus 2 or 1 per neighbour one or two faces away.
			// Two 5-circles and one 6-circle give the 5-circle 4 + 2 = 6.
			int keep = 4 * (c[f] - 1);
			for (int d = -2; d <= 2; d++) if (d != 0 && InSuit(f, d)) keep += c[f + d] * (3 - Math.Abs(d));
			c[f]--;
			int sh = Shanten(), acc = 0;
			if (sh == 0)
			{
				List<int> w = Waits();
				// Ready in shape, but every winning face is already held four times; ranked as one
				// short.
				if (w.Count > 0)
				{
					callingFace[f] = w;
					reachDiscard.Add(TileOf(f));
				}
				else sh = 1;
			}
			// Accepted tiles: unseen copies (4 minus held) of each face that lowers shanten.
			if (skill >= 3)
			{
				for (int w = 0; w < 34; w++)
				{
					if (held[w] >= 4 || !Near(w)) continue;
					c[w]++;
					if (Shanten() < sh) acc += 4 - held[w];
					c[w]--;
				}
			}
			c[f]++;
			// Sort key after the face: lower shanten, more accepted tiles, less connected, honours
			// (-1) then terminals (0) then 2/8 (1) then the rest (2), then higher face first.
			rank.Add(new[] { f, sh, -acc, keep, f < 27 ? Math.Min(2, Math.Min(f % 9, 8 - f % 9)) : -1, -f });
		}
		rank.Sort((a, b) =>
		{
			for (int i = 1; i < a.Length; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
			return 0;
		});
		foreach (int[] r in rank) order.Add(r[0]);
		int pick = 0;
		// Range covers all of order, so the random pick can still be the best face.
		if (rank[0][1] > 0 && skill < 2 && UnityEngine.Random.value < 0.1f * (2 - skill)) pick = UnityEngine.Random.Range(0, order.Count);
		TileToThrow = TileOf(order[pick]);
	}

	// The five lists for the hand without tile: triplets (Length 4 for a quad), pairs, gapped, edge and open pairs
	public List<MjTile[]>[] GetMeldable(MjTile tile)
	{
		List<MjTile[]>[] m = new List<MjTile[]>[5];
		for (int i = 0; i < 5; i++) m[i] = new List<MjTile[]>();
		// Fill drops one copy of tile's id from the counts.
		Fill(tile);
		// A face with 3 or more copies goes to triplets only, not pairs.
		for (int f = 0; f < 34; f++) if (c[f] >= 2) m[c[f] >= 3 ? 0 : 1].Add(byFace[f].ToArray());
		foreach (MjTile[] g in BestGroups())
		{
			// Only two-tile groups of different faces from the best decomposition count as partial
			// runs.
			if (g.Length != 2 || g[0].face == g[1].face) continue;
			int f = g[0].face;
			// f is the lower face: a gap of 2 is gapped; 1-2 (f % 9 is 0) and 8-9 (f % 9 is 7) are
			// edge; the rest are open.
			m[g[1].face - f == 2 ? 2 : f % 9 == 0 || f % 9 == 7 ? 3 : 4].Add(g);
		}
		// Restore the full hand's counts for later calls.
		Fill(0);
		return m;
	}

	/// <summary>
	/// Best-ranked face not forbidden; 0 when all are forbidden or no discard was ranked.
	/// </summary>
	public MjTile NoLoseThrow(List<int> forbiddenFaces)
	{
		foreach (int f in order) if (!forbiddenFaces.Contains(f)) return TileOf(f);
		return 0;
	}

	// The winning decomposition scoring most: all pungs 4, all chows 2, 3/4/5 concealed pungs 2/5/8
	public MjAiSet GetBestSet(bool clearPair, bool clearSet)
	{
		MjAiSet top = new MjAiSet();
		int topScore = -1;
		foreach (MjAiSet s in complete)
		{
			int pung = 0, chow = 0;
			foreach (MjTile[] g in s) if (g.Length == 3) { if (g[0].face == g[1].face) pung++; else chow++; }
			// clearSet drops the all-pungs bonus, clearPair the all-chows bonus. Strict > keeps
			// the first on ties; with no win the result is empty.
			int score = (chow == 0 && !clearSet ? 4 : 0) + (pung == 0 && !clearPair ? 2 : 0) + (pung < 3 ? 0 : pung * 3 - 7);
			if (score > topScore)
			{
				topScore = score;
				top = s;
			}
		}
		return top;
	}

	/// <summary>
	/// Counts slots handStart to 16, skipping empty and flower slots and the first tile equal to
	/// skip; 0 never matches, since empty slots are dropped first.
	/// </summary>
	void Fill(MjTile skip)
	{
		c = new int[34];
		n = 0;
		for (int f = 0; f < 34; f++) byFace[f] = new List<MjTile>();
		for (int i = handStart; i < 17; i++)
		{
			MjTile t = tiles[i];
			if (t == 0 || t.isFlower) continue;
			if (t == skip)
			{
				skip = 0;
				continue;
			}
			c[t.face]++;
			byFace[t.face].Add(t);
			n++;
		}
		// Sets a full hand needs: 17 tiles give (17 - 1) / 3 = 5, and 14 give 4.
		need = (n - 1) / 3;
	}

	MjTile TileOf(int f)
	{
		// Highest slot holding face f; 0 if none.
		for (int i = 16; i >= handStart; i--) if (tiles[i].face == f) return tiles[i];
		return 0;
	}

	List<MjTile[]> Groups(List<int> g)
	{
		int[] used = new int[34];
		List<MjTile[]> res = new List<MjTile[]>();
		// used hands out each face's tiles in turn, so no tile lands in two groups.
		foreach (int x in g) res.Add(Array.ConvertAll(shape[x / 64], o => byFace[x % 64 + o][used[x % 64 + o]++]));
		for (int f = 0; f < 34; f++) while (used[f] < byFace[f].Count) res.Add(new[] { byFace[f][used[f]++] });
		return res;
	}

	bool Fits(int k, int f)
	{
		int[] s = shape[k];
		int last = s[s.Length - 1];
		// Shapes ending in 0 are copies of one face; the rest are runs that must stay inside the
		// suit.
		if (last == 0) return c[f] >= s.Length;
		if (!InSuit(f, last)) return false;
		foreach (int o in s) if (c[f + o] == 0) return false;
		return true;
	}

	void Take(int k, int f, int d)
	{
		foreach (int o in shape[k]) c[f + o] += d;
		// Calls pair -1 then +1 in LIFO order; the push and pop on stack follow them.
		if (d < 0) stack.Add(k * 64 + f);
		else stack.RemoveAt(stack.Count - 1);
	}

	// f + d is a face of f's suit (honours make no runs)
	static bool InSuit(int f, int d)
	{
		return f < 27 && f % 9 + d >= 0 && f % 9 + d <= 8;
	}

	bool Near(int f)
	{
		// Only a held face or a suit neighbour within 2 can join a group; an honour needs a held
		// copy.
		if (c[f] > 0) return true;
		for (int d = -2; d <= 2; d++) if (InSuit(f, d) && c[f + d] > 0) return true;
		return false;
	}

	// Winning faces of a hand one tile short
	List<int> Waits()
	{
		List<int> w = new List<int>();
		for (int f = 0; f < 34; f++)
		{
			// Four copies held or exposed leave none to win on.
			if (held[f] >= 4 || !Near(f)) continue;
			c[f]++;
			if (IsWin(false)) w.Add(f);
			c[f]--;
		}
		return w;
	}

	// all: collect every winning decomposition into complete
	bool IsWin(bool all)
	{
		bool ok = false;
		// Without all, stop at the first pair that works.
		for (int p = 0; p < 34 && !(ok && !all); p++)
		{
			if (c[p] < 2) continue;
			Take(2, p, -1);
			ok |= Sets(0, all);
			Take(2, p, 1);
		}
		return ok;
	}

	/// <summary>
	/// The lowest remaining face must start a set, so only sets starting at i are tried; exposed
	/// melds are not in c.
	/// </summary>
	bool Sets(int i, bool all)
	{
		while (i < 34 && c[i] == 0) i++;
		if (i == 34)
		{
			if (all)
			{
				MjAiSet s = new MjAiSet();
				s.AddRange(Groups(stack));
				complete.Add(s);
			}
			return true;
		}
		bool ok = false;
		// Chow (k 1) first, then pung (k 0).
		for (int k = 1; k >= 0 && !(ok && !all); k--)
		{
			if (!Fits(k, i)) continue;
			Take(k, i, -1);
			ok |= Sets(i, all);
			Take(k, i, 1);
		}
		return ok;
	}

	// Tiles short of a win (-1 = a win), from the per-suit tables
	int Shanten()
	{
		// acc[sets * 2 + head]: most partial sets over the suits so far; -1 is unreachable.
		int[] acc = GoUtil.Populate(new int[12], -1);
		acc[0] = 0;
		for (int g = 0; g < 4; g++)
		{
			int[] tb = Table(c.Skip(g * 9).Take(g < 3 ? 9 : 7).ToArray(), g < 3), m = GoUtil.Populate(new int[12], -1);
			for (int a = 0; a < 12; a++)
				for (int b = 0; b < 12; b++)
				{
					// Indices add sets and head flags; at most one head in all.
					int k = a / 2 * 2 + b / 2 * 2 + a % 2 + b % 2;
					if (acc[a] >= 0 && tb[b] >= 0 && k < 12 && a % 2 + b % 2 < 2) m[k] = Math.Max(m[k], acc[a] + tb[b]);
				}
			acc = m;
		}
		int v = 0;
		// Partials count only up to the sets still missing. With need 5: 4 sets, a pair and a
		// partial give 8 + 1 + 1 = 10, shanten 0; 5 sets and a pair give 11, -1.
		for (int i = 0; i < 12; i++) if (acc[i] >= 0) v = Math.Max(v, i / 2 * 2 + Math.Min(acc[i], need - i / 2) + i % 2);
		return 2 * need - v;
	}

	// For one suit's counts (honours: runs false), the most partial sets for each (sets, head pair) at s*2+p; -1 none
	int[] Table(int[] v, bool runs)
	{
		// Packs counts 0-4 in base 5, lowest face least significant; i ends as the lowest held
		// face.
		int key = 0, i = -1;
		for (int j = v.Length - 1; j >= 0; j--)
		{
			key = key * 5 + v[j];
			if (v[j] > 0) i = j;
		}
		// The runs bit keeps honour keys apart from suit keys with the same counts.
		key = key * 2 + (runs ? 1 : 0);
		int[] res;
		if (memo.TryGetValue(key, out res)) return res;
		res = GoUtil.Populate(new int[12], -1);
		res[0] = 0;
		// j 2 takes a pair as the head, j 3 the same shape as a partial; j 6 drops the lowest tile
		// as a single.
		for (int j = 0; j < 7 && i >= 0; j++)
		{
			int[] s = shape[j < 3 ? j : j - 1];
			int last = s[s.Length - 1];
			if (last == 0 ? v[i] < s.Length : !runs || i + last > 8 || s.Any(o => v[i + o] == 0)) continue;
			// v is changed in place and restored, so the caller's array comes back unchanged.
			foreach (int o in s) v[i + o]--;
			int[] sub = Table(v, runs);
			foreach (int o in s) v[i + o]++;
			for (int a = 0; a < 12; a++)
			{
				int k = a + (s.Length == 3 ? 2 : 0) + (j == 2 ? 1 : 0);
				// A head joins only a result that has none.
				if (sub[a] >= 0 && k < 12 && (j != 2 || a % 2 == 0)) res[k] = Math.Max(res[k], sub[a] + (j > 2 && j < 6 ? 1 : 0));
			}
		}
		memo[key] = res;
		return res;
	}

	// The groups of a best decomposition (Search), unused tiles as singles
	List<MjTile[]> BestGroups()
	{
		bestScore = -1;
		stack.Clear();
		Search(0, 0, 0, 0, n);
		return Groups(best);
	}

	// Maximises 2*sets + partial sets (at most need in all) + head pair, then tiles grouped
	void Search(int i, int s, int t, int p, int r)
	{
		while (i < 34 && c[i] == 0) i++;
		// u stays under 32 (at most 2 per 3 tiles, 11 for 17), so v decides and u only breaks
		// ties.
		int v = 2 * s + Math.Min(t, need - s) + p, u = 2 * s + t + p, e = 2 * r / 3;
		if (v * 32 + u > bestScore)
		{
			bestScore = v * 32 + u;
			best = new List<int>(stack);
		}
		// e bounds what the r remaining tiles can add, 2 per 3 tiles; stop when even that cannot
		// beat the best.
		if (i == 34 || Math.Min(v + e, 2 * need + 1) * 32 + u + e <= bestScore) return;
		for (int j = 0; j < 7; j++)
		{
			int k = j < 3 ? j : j - 1;
			// One head at most.
			if (j == 2 && p > 0 || !Fits(k, i)) continue;
			int len = shape[k].Length;
			Take(k, i, -1);
			Search(i, s + (len == 3 ? 1 : 0), t + (j > 2 && j < 6 ? 1 : 0), p + (j == 2 ? 1 : 0), r - len);
			Take(k, i, 1);
		}
	}
}
