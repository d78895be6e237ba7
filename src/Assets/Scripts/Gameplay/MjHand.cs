/*
 * Runs one seat's mahjong hand: a 17-slot tile array, the sprites that show it on the table, and
 * the deal, draw, discard, meld, kong, reach and win sequences for the local player (seat 0) and
 * the other seats. Slots below handStart hold meld groups of three, slots handStart to 15 the
 * concealed hand, and slot 16 the drawn or claimed tile, with 0 marking an empty slot.
 * Single-player play pulls tiles from MjGameControl and drives the other seats through MjAI
 * analysis; multiplayer play fills tileFeed from JSON, sends discards with SendThrow and applies
 * the server's answer through Throw, Draw and Meld. Most sequences are coroutines that change
 * tiles, then call AlignTile to close gaps and SortTile to reorder the concealed part, while the
 * sprite factories read and advance poolIdx, so callers set poolIdx before creating sprites.
 * GetPoints turns the finished hand into six bitmask words for scoring.
 */
using UnityEngine;
using SimpleJSON;
using DarkTonic.MasterAudio;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

//########################################
// MjHand
//########################################

public class MjHand : MBehaviour {
	/// <summary>
	/// When above zero, seat 0's normal draws may be replaced by MjGameControl.BadTile; see
	/// drawSequence.
	/// </summary>
	public static float winTooMuch = 0f;
	/// <summary>
	/// Static, so it is shared by every seat: set when a promoted kong is robbed, read by the
	/// winner's GetPoints, and reset by Clear.
	/// </summary>
	static bool robKongWin = false;

	/// <summary>
	/// Blocks a second discard tap in the same turn; GiveDiscardTurn clears it and TapTile sets it.
	/// </summary>
	bool clicked = true;
	/// <summary>
	/// Static count of the dealer's discards, reset when the dealer's deal starts; Reach and
	/// GetPoints compare it with 0 or 1 to spot first-turn events.
	/// </summary>
	static int round;
	public GameObject eastSprite;
	public GameObject chainSprite;
	public GameObject reachSprite;
	public UILabel chainLabel;
	public GameObject winThunder;
	public bool discardTurn;

	/// <summary>
	/// 0 is the local player and the only seat whose tiles take taps; the value also picks the
	/// layout in Awake and the sprite prefabs below.
	/// </summary>
	public int seat;
	/// <summary>
	/// When above zero, the next normal draw uses this value as the tile and then resets it to 0.
	/// </summary>
	public int cheat;
	/// <summary>
	/// Makes GiveDiscardTurn tap the AI's choice for this seat and lets TapTile skip the clicked
	/// guard.
	/// </summary>
	public bool auto;
	public int aimode;
	public int aggressive;

	/// <summary>
	/// 0 marks the dealer; GetPoints also uses it as an index for the own-flower and wind-pong
	/// checks.
	/// </summary>
	int wind;
	/// <summary>
	/// Set only after the deal and any flower replacement have finished.
	/// </summary>
	[NonSerialized]
	public bool started;
	/// <summary>
	/// First concealed slot; every meld or concealed kong adds 3, so it stays a multiple of 3.
	/// </summary>
	int handStart;
	/// <summary>
	/// Slot index read by the side-seat sprite factories for sortingOrder; each such factory call
	/// advances it.
	/// </summary>
	int poolIdx;
	/// <summary>
	/// Local position of each of the 17 slots; meld sequences shift entries in place, which is why
	/// Clear calls Awake again.
	/// </summary>
	Vector3[] tilePos;
	Vector3 gfxPos;

	/// <summary>
	/// MjTile is compared directly with int here, and a value of 0 means the slot is empty.
	/// </summary>
	MjTile[] tiles = new MjTile[17];
	List<MjTile> flowers = new List<MjTile>();
	List<MjTile> kongs = new List<MjTile>();
	/// <summary>
	/// Parallel to kongs: true for claimed or promoted kongs, false for concealed ones, which
	/// GetPoints counts as concealed pongs.
	/// </summary>
	List<bool> kongShow = new List<bool>();
	SpriteSet[] sprites = new SpriteSet[17];
	List<SpriteSet> flowerSprites = new List<SpriteSet>();
	List<SpriteSet> kongSprites = new List<SpriteSet>();

	MjAI ai;
	bool aiNoReach;
	/// <summary>
	/// Meldable groups for the AI's planned discard, indexed by kind; MeldableCheck and ReachCheck
	/// match against them, and null means no analysis has run for this seat yet.
	/// </summary>
	List<MjTile[]>[] aiMeldPairs;
	/// <summary>
	/// Faces this hand waits on after its last discard; other seats read it in AiTurnSequence to
	/// avoid feeding a win.
	/// </summary>
	[NonSerialized]
	public List<int> reachFace = new List<int>();
	/// <summary>
	/// Faces seat 0 may not discard right after a single-player pong or chow; each normal draw
	/// clears it.
	/// </summary>
	List<int> frozenFace = new List<int>();
	/// <summary>
	/// Multiplayer queue of server tiles, consumed front first by fetchTile.
	/// </summary>
	List<int> tileFeed = new List<int>();

	/// <summary>
	/// True while slot 16 holds a tile drawn from the wall rather than claimed; GetPoints reads it
	/// for the self-draw bits.
	/// </summary>
	bool justDrawn;
	/// <summary>
	/// True when the last draw came from the wall's bottom as a replacement.
	/// </summary>
	bool afterKong;
	/// <summary>
	/// 0 no reach, 1 reach declared but not yet committed by a discard, 2 locked, when discards of
	/// the drawn tile are automatic.
	/// </summary>
	int reached;
	/// <summary>
	/// Set by Reach when reach is declared on the seat's first turn without melds.
	/// </summary>
	bool turnOneReach;

	/// <summary>
	/// openSequence idles until something outside this class clears this flag, ending god-mode tile
	/// picking.
	/// </summary>
	[NonSerialized]
	public bool busyCheating;
	/// <summary>
	/// Per-slot bias for seat 0's opening deal: a category passed to MjGameControl.CheatTile, or -1
	/// for an ordinary draw.
	/// </summary>
	List<int> chTile = new List<int>();

	GFX gfx;
	/// <summary>
	/// Static scratch holder shared by the sprite factories.
	/// </summary>
	static SpriteSet newTile;
	/// <summary>
	/// Tint marking tiles picked for SwapTiles.
	/// </summary>
	static Color yellow = new Color(1f, 0.9843f, 0.61718f);

	public MjTile[] Hand { get { return tiles; } }
	public int flowerCount { get { return flowers.Count; } }

	//========================================

	void OnDisable () {
		// ReplaceFlower disables the component while slot 16 is empty, so this also clears the
		// chain label then.
		chainLabel.text = string.Empty;
	}

	//========================================
	// Layout
	//========================================

	Vector3 flowerPos (int idx) {
		// Callers pass flowers.Count after adding, so the first flower uses idx 1; for seat 0 that
		// gives x = 0.97 - 7.59 = -6.62.
		switch(seat) {
			case 0: return Vector3.up*2.99f + Vector3.right*(0.97f*idx-7.59f);
			case 1: return Vector3.right*1.54f + Vector3.up*(-0.684f*idx+1.684f);
			case 2: return Vector3.up*-1.54f + Vector3.right*(-1.07f*idx+6f);
			default: return Vector3.right*-1.54f + Vector3.up*(0.684f*idx-1f);
		}
	}

	/// <summary>
	/// Places the fourth kong tile above the middle tile of meld group idx, using tilePos after the
	/// meld offsets were added.
	/// </summary>
	Vector3 kongPos (int idx) {
		switch(seat) {
			case 0: return Vector3.up*0.79f + tilePos[idx*3+1];
			case 1: return Vector3.up*0.444f + tilePos[idx*3+1];
			case 2: return Vector3.up*0.47f + tilePos[idx*3+1];
			default: return Vector3.up*0.444f + tilePos[idx*3+1];
		}
	}

	/// <summary>
	/// Lays out 16 slots spaced by tw along the seat's row, with slot 16 pushed further out as a
	/// gap for the drawn tile. Seat 0 example: slot 15 is at 1.64*7-0.12 = 11.36 and slot 16 at
	/// 1.64*8+0.41 = 13.53, a step of 2.17 instead of 1.64. A negative tw runs the row the other
	/// way for seats 1 and 2.
	/// </summary>
	void Awake () {
		switch(seat) {
			case 0:
				gfxPos = transform.position+Vector3.up*3f;
				float tw = 1.64f;
				tilePos = new Vector3[] {
					Vector3.right*(tw*-8-0.12f),
					Vector3.right*(tw*-7-0.12f),
					Vector3.right*(tw*-6-0.12f),
					Vector3.right*(tw*-5-0.12f),
					Vector3.right*(tw*-4-0.12f),
					Vector3.right*(tw*-3-0.12f),
					Vector3.right*(tw*-2-0.12f),
					Vector3.right*(tw*-1-0.12f),
					Vector3.right*(tw*0-0.12f),
					Vector3.right*(tw*1-0.12f),
					Vector3.right*(tw*2-0.12f),
					Vector3.right*(tw*3-0.12f),
					Vector3.right*(tw*4-0.12f),
					Vector3.right*(tw*5-0.12f),
					Vector3.right*(tw*6-0.12f),
					Vector3.right*(tw*7-0.12f),
					Vector3.right*(tw*8+0.41f)
				};
			break;
			
			case 1:
				gfxPos = transform.position+Vector3.right*3f;
				tw = -0.667f;
				tilePos = new Vector3[] {
					Vector3.up*(tw*-8),
					Vector3.up*(tw*-7),
					Vector3.up*(tw*-6),
					Vector3.up*(tw*-5),
					Vector3.up*(tw*-4),
					Vector3.up*(tw*-3),
					Vector3.up*(tw*-2),
					Vector3.up*(tw*-1),
					Vector3.up*(tw*0),
					Vector3.up*(tw*1),
					Vector3.up*(tw*2),
					Vector3.up*(tw*3),
					Vector3.up*(tw*4),
					Vector3.up*(tw*5),
					Vector3.up*(tw*6),
					Vector3.up*(tw*7),
					Vector3.up*(tw*8-0.2f)
				};
				// Side rows are nudged 0.1 sideways, right for seat 1 here and left for seat 3
				// below.
				for (int i=0; i<tilePos.Length; i++) {
					tilePos[i] += Vector3.right*0.1f;
				}
			break;
			
			case 2:
				gfxPos = transform.position-Vector3.up*3f;
				tw = -0.95f;
				tilePos = new Vector3[] {
					Vector3.right*(tw*-8),
					Vector3.right*(tw*-7),
					Vector3.right*(tw*-6),
					Vector3.right*(tw*-5),
					Vector3.right*(tw*-4),
					Vector3.right*(tw*-3),
					Vector3.right*(tw*-2),
					Vector3.right*(tw*-1),
					Vector3.right*(tw*0),
					Vector3.right*(tw*1),
					Vector3.right*(tw*2),
					Vector3.right*(tw*3),
					Vector3.right*(tw*4),
					Vector3.right*(tw*5),
					Vector3.right*(tw*6),
					Vector3.right*(tw*7),
					Vector3.right*(tw*8-0.35f)
				};
			break;
			
			case 3:
				gfxPos = transform.position-Vector3.right*3f;
				tw = 0.667f;
				tilePos = new Vector3[] {
					Vector3.up*(tw*-8),
					Vector3.up*(tw*-7),
					Vector3.up*(tw*-6),
					Vector3.up*(tw*-5),
					Vector3.up*(tw*-4),
					Vector3.up*(tw*-3),
					Vector3.up*(tw*-2),
					Vector3.up*(tw*-1),
					Vector3.up*(tw*0),
					Vector3.up*(tw*1),
					Vector3.up*(tw*2),
					Vector3.up*(tw*3),
					Vector3.up*(tw*4),
					Vector3.up*(tw*5),
					Vector3.up*(tw*6),
					Vector3.up*(tw*7),
					Vector3.up*(tw*8+0.2f)
				};
				for (int i=0; i<tilePos.Length; i++) {
					tilePos[i] -= Vector3.right*0.1f;
				}
			break;
		}
	}

	/// <summary>
	/// Resets the hand between games: releases every sprite, empties all lists and flags, and
	/// rebuilds the layout.
	/// </summary>
	public void Clear () {
		for (int i = 0; i < 17; i++) {
			// Only occupied slots are released, since an empty slot may still point at an old
			// sprite.
			if(tiles[i] != 0) sprites[i].Release();
			tiles[i] = 0;
		}
		winThunder.SetActive(false);
		discardTurn = false;
		started = false;
		justDrawn = false;
		afterKong = false;
		robKongWin = false;
		turnOneReach = false;
		reached = 0;
		handStart = 0;
		poolIdx = 0;
		flowers.Clear();
		kongs.Clear();
		kongShow.Clear();
		chTile.Clear();
		for (int i = 0; i < flowerSprites.Count; i++) flowerSprites[i].Release();
		for (int i = 0; i < kongSprites.Count; i++) kongSprites[i].Release();
		flowerSprites.Clear();
		kongSprites.Clear();
		eastSprite.SetActive(false);
		chainSprite.SetActive(false);
		reachSprite.SetActive(false);
		chainLabel.text = string.Empty;

		// Meld sequences move tilePos entries in place, so the layout is rebuilt here.
		Awake();
	}

	/// <summary>
	/// Single-player entry: enables the component and starts the animated deal, with wind 0 dealt
	/// as dealer.
	/// </summary>
	public void StartingHand (int _wind) {
		enabled = true;
		wind = _wind;
		StartCoroutine(openSequence(wind == 0));
	}

	public void SetWind (int _wind) {
		wind = _wind;
		eastSprite.SetActive(wind == 0);
	}

	/// <summary>
	/// Returns 0 when the queue is empty, which callers treat as no tile.
	/// </summary>
	int fetchTile () {
		if(tileFeed.Count < 1) return 0;

		int toTile = tileFeed[0];
		tileFeed.RemoveAt(0);
		return toTile;
	}

	/// <summary>
	/// Multiplayer entry: only queues the server's tiles; Begin deals them.
	/// </summary>
	public void StartingHand (JSONNode hand) {
		tileFeed.Clear();
		for(int i=0; i<hand.Count; i++) {
			tileFeed.Add(hand[i].AsInt);
		}
	}

	public void Begin () {
		// Deal for multiplayer; started becomes true only when openMulti ends.
		StartCoroutine(openMulti());
	}

	/// <summary>
	/// Deals 16 tiles in four rows of four with 0.4 s between rows, then a 17th for the dealer,
	/// replaces flowers and sorts.
	/// </summary>
	IEnumerator openMulti () {
		int row=0;
		while(row<4) {
			for (int i=row*4; i<row*4+4; i++) {
				tiles[i] = fetchTile();
				sprites[i] = StandTile.SetFace(tiles[i].sprite, transform, tilePos[i], GetTapTrigger(i));
			}
			MasterAudio.PlaySoundAndForget("tile");
			yield return new WaitForSeconds(0.4f);
			row++;
		}

		if(wind == 0) {
			justDrawn = true;
			tiles[16] = fetchTile();
			sprites[16] = StandTile.SetFace(tiles[16].sprite, transform, tilePos[16], GetTapTrigger(16));
			MasterAudio.PlaySoundAndForget("tile");
		} else {
			// Non-dealers start with slot 16 empty, which makes ReplaceFlower disable the
			// component.
			tiles[16] = 0;
		}
		yield return StartCoroutine(ReplaceFlower());

		SortTile();
		started = true;
	}

	// start animation
	IEnumerator openSequence (bool east) {
		// Single-player deal. Other seats take their AI mode from the active stage, and seat 0 may
		// get a stage-configured bias on which tiles it is dealt.
		if(seat > 0) aimode = MjConfig.Instance.GetAI(MainHall.activeStage);

		if(east) {
			eastSprite.SetActive(true);
			if(MjGameControl.chain > 0) {
				chainSprite.SetActive(true);
				chainLabel.text = MjGameControl.chain.ToString();
			}
			// The dealer's deal resets the shared discard count.
			round = 0;
		}

		List<MjCheat> chCases = new List<MjCheat>();
		int cheatPairs = 0;
		bool onlyPairs = false;
		// The chance of defensive play grows with the stage: Random.Range(9, 20) yields 9 to 19,
		// so stage 14 qualifies in 6 of 11 cases.
		aiNoReach = MainHall.activeStage >= UnityEngine.Random.Range(9, 20);
		if(seat == 0) {
			chCases = MjConfig.Instance.getCheatByStage(MainHall.activeStage);
			if(chCases.Count > 0) {
				int chCase = 0;
				// Weighted pick: the roll walks down the case percents until it falls inside one.
				// With percents 0.3 and 0.5 and a roll of 0.6, case 0 fails and leaves 0.3, which
				// selects case 1; a roll past the sum keeps case 0.
				float percent = UnityEngine.Random.Range(0f, 1f);
				for(int i=0; i<chCases.Count; i++) {
					if(percent > chCases[i].percent) {
						percent -= chCases[i].percent;
					} else {
						chCase = i;
						break;
					}
				}

				int cheatType = 0;
				int cheatTypeCount = 0;
				int cheatWinds = 0;
				int cheatCount = 0;
				// A type of 0 to 2 is used as given, 3 or more picks one of 0 to 2 at random, and
				// a negative type skips the category part.
				if(chCases[chCase].type >= 0) {
					if(chCases[chCase].type < 3) { cheatType = chCases[chCase].type; }
					else { cheatType = UnityEngine.Random.Range(0, 3); }
					// A positive max gives a random count in min to max inclusive; otherwise min
					// is used as is.
					if(chCases[chCase].typeMax > 0) {
						cheatTypeCount = UnityEngine.Random.Range(chCases[chCase].typeMin, chCases[chCase].typeMax+1);
					} else {
						cheatTypeCount = chCases[chCase].typeMin;
					}
				}
				if(chCases[chCase].windMin >= 0) {
					if(chCases[chCase].windMax > 0) {
						cheatWinds = UnityEngine.Random.Range(chCases[chCase].windMin, chCases[chCase].windMax+1);
					} else {
						cheatWinds = chCases[chCase].windMin;
					}
				}
				
				cheatCount = cheatTypeCount + cheatWinds;
				// Pairs come out of the category and wind counts and are dealt later as copies of
				// biased tiles; with both counts positive they are split at random. Example: 3
				// category, 2 wind and 2 pairs split 1 and 1 leave 2 and 1, so of the 5 biased
				// slots two become -1.
				cheatPairs = UnityEngine.Random.Range(chCases[chCase].pairMin, chCases[chCase].pairMax+1);
				if(cheatPairs > 0) {
					int cheatPairsA = 0;
					int cheatPairsB = 0;
					if(cheatTypeCount > 0 && cheatWinds > 0) {
						cheatPairsA = UnityEngine.Random.Range(0, cheatPairs+1);
						cheatTypeCount -= cheatPairsA;
						cheatPairsB = cheatPairs - cheatPairsA;
						cheatWinds -= cheatPairsB;
					} else if (cheatTypeCount > 0) {
						cheatTypeCount -= cheatPairs;
					} else if (cheatWinds > 0) {
						cheatWinds -= cheatPairs;
					} else {
						// With no category or wind tiles, the ordinary tiles dealt first become
						// the pool that pairs are matched against.
						onlyPairs = true;
					}
				}

				// Fills chTile with category entries first, then 3 for each wind entry, then -1 up
				// to 16 slots, and shuffles so biased tiles land in random positions.
				for(int i=0; i<cheatCount; i++) {
					if(cheatTypeCount > 0) {
						chTile.Add(cheatType);
						cheatTypeCount--;
					} else if (cheatWinds > 0) {
						chTile.Add(3);
						cheatWinds--;
					} else {
						chTile.Add(-1);
					}
				}
				for(int i=cheatCount; i<16; i++) {
					chTile.Add(-1);
				}
				System.Random rnd = new System.Random();
				chTile = chTile.OrderBy(x => rnd.Next()).ToList();
			}
		}

		List<MjTile> cheatedTiles = new List<MjTile>();
		MjTile[] cheatHand = new MjTile[0];

		int row=0;
		while(row<4) {
			for (int i=row*4; i<row*4+4; i++) {
				if(cheatHand.Length > i) {
					tiles[i] = cheatHand[i];
				} else if (chTile.Count > i && chTile[i] > -1) {
					tiles[i] = MjGameControl.CheatTile(chTile[i]);
					cheatedTiles.Add(tiles[i]);
				} else if (cheatPairs > 0 && cheatedTiles.Count >= cheatPairs) {
					bool paired = false;
					tiles[i] = MjGameControl.FindTile(cheatedTiles, out paired);
					if(paired) cheatPairs--;
				} else {
					tiles[i] = MjGameControl.TopTile;
					if(onlyPairs) cheatedTiles.Add(tiles[i]);
				}
				sprites[i] = StandTile.SetFace(tiles[i].sprite, transform, tilePos[i], GetTapTrigger(i));
			}
			MasterAudio.PlaySoundAndForget("tile");
			yield return new WaitForSeconds(0.4f);
			row++;
		}

		if(east) {
			justDrawn = true;
			if(cheatHand.Length > 16) {
				tiles[16] = cheatHand[16];
			} else {
				tiles[16] = MjGameControl.TopTile;
			}
			sprites[16] = StandTile.SetFace(tiles[16].sprite, transform, tilePos[16], GetTapTrigger(16));
			MasterAudio.PlaySoundAndForget("tile");
		} else {
			tiles[16] = 0;
		}
		yield return StartCoroutine(ReplaceFlower());

		SortTile();

		// God mode: seat 0's tiles switch their tap action to PickTile until busyCheating is
		// cleared, then sorting, tap actions and colours are restored.
		if(seat == 0 && MainHall.godMode) {
			busyCheating = true;
			MjGameControl.instance.EnableGodmode();
			int end = east ? 17 : 16;
			for(int i=0; i<end; i++){
				sprites[i].SetAction(GetCheatPicker(i));
			}
			while (busyCheating) yield return null;

			// One more frame passes before resorting, since SwapTiles may have changed faces.
			yield return null;
			SortTile();

			for(int i=0; i<end; i++){
				sprites[i].SetAction(GetTapTrigger(i));
				sprites[i].sprite[1].color = Color.white;
			}
		}

		started = true;

		// Seat 0 keeps an analysis for later reach and win checks; a non-dealer also takes its
		// waiting faces from the entry under key 999.
		if(seat == 0) {
			ai = new MjAI(tiles, handStart, aimode, aggressive);
			ai.Analyze();
			if(!east) {
				if(ai.callingFace.ContainsKey(999)) {
					reachFace = ai.callingFace[999];
				} else {
					reachFace.Clear();
				}
			}
		}

		// Non-dealer AI seats precompute their planned discard and meldable groups so
		// MeldableCheck can answer before their first turn.
		if(seat > 0 && !east) {
			ai = new MjAI(tiles, handStart, aimode, aggressive);
			ai.Analyze();
			aiMeldPairs = ai.GetMeldable(ai.TileToThrow);
			if(ai.callingFace.ContainsKey(999)) {
				reachFace = ai.callingFace[999];
			} else {
				reachFace.Clear();
			}
		}
	}

	//========================================
	// discard turn control
	//========================================

	public void GiveDiscardTurn () {
		// In multiplayer a locked reach sends the drawn tile straight to the server; otherwise
		// tapping is enabled and the server's reply does the rest.
		if(MjGameControl.GameMode != GameMode.SinglePlayer) {
			if(reached == 2) {
				MjGameControl.instance.SendThrow(tiles[16]);
				discardTurn = false;
			} else {
				discardTurn = true;
				clicked = false;
			}
			return;
		}

		// Single player: a locked reach discards slot 16 after 0.5 s, auto seats tap the AI's
		// choice, and the local player gets frozen faces greyed out and disabled.
		discardTurn = true;
		if(reached == 2) {
			Invoke("delayedDiscard", 0.5f);
		} else if (auto) {
			MjTile toThrow = ai.TileToThrow;
			int i=handStart;
			// If the AI's tile is not among slots handStart to 15, i ends at 16, the drawn tile.
			for (; i<16; i++){
				if(tiles[i] == toThrow) break;
			}
			TapTile(i);
		} else {
			// During a pending reach Reach has already tinted the tiles, so frozen faces are not
			// greyed.
			if(reached != 1) {
				for (int i=handStart; i<17; i++){
					if(frozenFace.Contains(tiles[i].face)) {
						sprites[i].sprite[0].color = Color.grey;
						sprites[i].sprite[1].color = Color.grey;
						sprites[i].collider.enabled = false;
					}
				}
			}
			clicked = false;
		}
	}
	
	void delayedDiscard () {
		// Called by name through Invoke in GiveDiscardTurn.
		StartCoroutine(discardSequence(16));
	}

	//========================================
	// Util
	//========================================
	
	IEnumerator ReplaceFlower () {
		// Disabling while slot 16 is empty also fires OnDisable, clearing the chain label.
		if(tiles[16] == 0) {
			enabled = false;
		}

		// Moves flowers out of the concealed slots into the flower row and refills from the wall
		// in 0.5 s steps, repeating until a pass finds none, since a replacement can be a flower
		// too.
		int flowerCount = 0;
		for(int i=handStart; i<17; i++) {
			if(tiles[i].isFlower) flowerCount++;
		}
		if(flowerCount == 0) yield break;

		yield return new WaitForSeconds(0.5f);

		// Fixed before the loop: a hand that had a drawn tile is refilled to 17 tiles, otherwise
		// to 16.
		int end = (tiles[16] == 0) ? 16 : 17;

		while(true) {
			flowerCount = 0;

			if(tiles[16] == 0) {
				enabled = false;
			}

			for(int i=handStart; i<17; i++) {
				if(tiles[i].isFlower) {
					flowers.Add(tiles[i]);
					flowerSprites.Add(FlowerTile.SetFace(flowers[flowers.Count-1].sprite, transform, flowerPos(flowers.Count)));
					flowerCount++;
					tiles[i] = 0;
					sprites[i].Release();
				}
			}

			MasterAudio.PlaySoundAndForget("tile");

			if(flowerCount == 0) {
				yield break;
			}

			yield return new WaitForSeconds(0.5f);
			
			// Closes the gaps left by removed flowers before refilling, so FillHand fills from the
			// right end.
			AlignTile();

			yield return new WaitForSeconds(0.5f);

			FillHand(end);

			yield return new WaitForSeconds(0.5f);
		}
	}

	//=============================

	void AlignTile () {
		// Closes gaps in slots handStart to 15 by shifting every later slot, sprite included, one
		// step left and emptying slot 16. After a shift that moved a tile, j steps back so a run
		// of gaps is closed: with slots 5 and 6 empty, the first shift leaves slot 5 empty again
		// and it is checked once more. Only moved tiles get new positions and tap actions; order
		// is left to SortTile.
		int swap;
		for(int j=handStart; j<16; j++) {
			if(tiles[j] == 0) {
				swap = 0;
				for(int i=j+1; i<17; i++) {
					sprites[i-1] = sprites[i];
					tiles[i-1] = tiles[i];
					if(tiles[i] != 0) {
						sprites[i-1].transform.localPosition = tilePos[i-1];
						sprites[i-1].action = GetTapTrigger(i-1);
						swap = 1;
					}
				}

				tiles[16] = 0;
				j-=swap;
			}
		}
	}

	
	//========================================
	// tile control
	//========================================

	public Coroutine Draw () {
		// Normal draw, returned as a Coroutine so callers can wait for it.
		return StartCoroutine(drawSequence(false));
	}
	
	/// <summary>
	/// With afterMeld, a replacement is drawn from the wall's bottom only when slot 16 is empty, as
	/// after a claimed or drawn kong; otherwise nothing is drawn here.
	/// </summary>
	IEnumerator drawSequence (bool afterMeld = false) {
		if(afterMeld) {
			if(tiles[16] == 0) {
				yield return new WaitForSeconds(0.5f);
				tiles[16] = MjGameControl.BottomTile;
				if(tiles[16] == 0) {
					MjGameControl.instance.OutOfTile();
					yield break;
				}
				poolIdx = 16;
				sprites[16] = StandTile.SetFace(tiles[16].sprite, transform, tilePos[16], GetTapTrigger(16));
				justDrawn = true;
				afterKong = true;
			}
		} else {
			// Each normal draw lifts the discard limit left by a meld.
			frozenFace.Clear();
			// For seat 0 with winTooMuch set, 80% of draws may take a bad tile, with a chance
			// keyed on ai.combo[0].Count plus the meld count: 7 gives 0.97, 8 0.95, 9 0.9, 10
			// 0.85, 11 0.8, anything else 0.6.
			if(seat == 0 && winTooMuch > 0f && UnityEngine.Random.value > 0.2f) {
				float badLuck = 0.6f;
				if(ai != null) {
					switch(ai.combo[0].Count+handStart/3) {
						case 7: badLuck = 0.97f; break;
						case 8: badLuck = 0.95f; break;
						case 9: badLuck = 0.9f; break;
						case 10: badLuck = 0.85f; break;
						case 11: badLuck = 0.8f; break;
					}
				}
				if(UnityEngine.Random.value < badLuck) {
					tiles[16] = MjGameControl.BadTile(this);
				} else {
					tiles[16] = MjGameControl.TopTile;
				}
			} else {
				tiles[16] = MjGameControl.TopTile;
			}
			// One-shot override of the drawn tile.
			if(cheat > 0) {
				tiles[16] = cheat;
				cheat = 0;
			}
			
			// 0 means the wall is exhausted: the game is told and the sequence ends before any
			// sprite is made.
			if(tiles[16] == 0) {
				MjGameControl.instance.OutOfTile();
				yield break;
			}
			// Set so a side-seat sprite gets slot 16's sort order.
			poolIdx = 16;
			sprites[16] = StandTile.SetFace(tiles[16].sprite, transform, tilePos[16], GetTapTrigger(16));
			justDrawn = true;
			afterKong = false;
		}
		yield return StartCoroutine(ReplaceFlower());
		
		// A fresh analysis after flowers are replaced feeds ReachCheck, TapTile and
		// discardSequence.
		if(seat == 0) {
			ai = new MjAI(tiles, handStart, aimode, aggressive);
			ai.Analyze();
		}
	}
	
	public Coroutine Draw (JSONNode newTiles) {
		// Multiplayer draw of the tiles the server sent.
		return StartCoroutine(drawSeq(newTiles));
	}
	
	/// <summary>
	/// Each entry goes to slot 16 in turn; a flower moves to the flower row and the slot empties
	/// before the next entry, so the last non-flower stays. A 0 entry stops the list.
	/// </summary>
	IEnumerator drawSeq (JSONNode newTiles) {
		for(int i=0; i<newTiles.Count; i++) {
			tiles[16] = newTiles[i].AsInt;
			poolIdx = 16;
			if(tiles[16] == 0) yield break;

			sprites[16] = StandTile.SetFace(tiles[16].sprite, transform, tilePos[16], GetTapTrigger(16));
			if(tiles[16].isFlower) {
				yield return new WaitForSeconds(0.5f);
				
				flowers.Add(tiles[16]);
				flowerSprites.Add(FlowerTile.SetFace(flowers[flowers.Count-1].sprite, transform, flowerPos(flowers.Count)));
				tiles[16] = 0;
				sprites[16].Release();
				
				yield return new WaitForSeconds(0.5f);
			}
		}
	}
	
	//=========================================
	// NPC tile control
	//=========================================
	public Coroutine AiTurn () {
		// One AI turn as a Coroutine for the caller to wait on.
		return StartCoroutine(AiTurnSequence(false));
	}
	
	/// <summary>
	/// Draws if slot 16 is empty, then chooses in order: win, reach, kong or discard.
	/// </summary>
	IEnumerator AiTurnSequence (bool afterMeld = false) {
		if(tiles[16] == 0) {
			yield return StartCoroutine(drawSequence(afterMeld));
		}
		yield return new WaitForSeconds(0.5f);
		// Still empty means the wall ran out during the draw.
		if(tiles[16] == 0) yield break;
		
		// A locked reach only wins on a waiting face or discards the drawn tile.
		if(reached == 2) {
			if(reachFace.Contains(tiles[16].face)) {
				Win();
			} else {
				yield return StartCoroutine(discardSequence(16));
			}
			yield break;
		}
		
		ai = new MjAI(tiles, handStart, aimode, aggressive);
		ai.Analyze();
		// If the planned tile is not in slots handStart to 15, thrwIdx ends at 16, the drawn tile.
		MjTile thrw = ai.TileToThrow;
		int thrwIdx = handStart;
		for (;thrwIdx<16;thrwIdx++){
			if(tiles[thrwIdx] == thrw) break;
		}
		aiMeldPairs = ai.GetMeldable(thrw);
		List<MjTile> l;
		// For AI seats ReachCheck returns one code: bit 0 win, bit 1 reach, bit 2 kong with l
		// holding the tile.
		int reachCheck = ReachCheck(out l);
		if(GoUtil.HasBit(reachCheck, 0)) {
			Win();
			yield break;
		}
		
		// Defensive play: every other seat's waiting faces are gathered and NoLoseThrow picks a
		// discard avoiding them; a result not above 0 keeps the first choice.
		if(aiNoReach) {
			List<int> forbidden = new List<int>();
			for (int i=0; i<4; i++) {
				if(MjGameControl.instance.players[i] != this && MjGameControl.instance.players[i].reachFace.Count > 0) {
					forbidden.AddRange(MjGameControl.instance.players[i].reachFace);
				}
			}
			if(forbidden.Count > 0) {
				thrw = ai.NoLoseThrow(forbidden);
				if(thrw > 0) {
					thrwIdx = handStart;
					for (;thrwIdx<16;thrwIdx++){
						if(tiles[thrwIdx] == thrw) break;
					}
				}
			}
		}

		// Reach is declared only without defensive play, and the discard right after commits it.
		if(GoUtil.HasBit(reachCheck, 1) && !aiNoReach) {
			Reach();
			yield return StartCoroutine(discardSequence(thrwIdx));
		} else if(GoUtil.HasBit(reachCheck, 2)) {
			yield return DrawKong(l[0]);
		} else {
			// A group whose first two tiles share a face is a pong, so a planned discard of that
			// face is added to it as a kong instead.
			for(int i=0; i<handStart; i+=3) {
				if(tiles[i].face == tiles[i+1].face && tiles[i].face == thrw.face) {
					yield return DrawKong(thrw);
					yield break;
				}
			}
			yield return StartCoroutine(discardSequence(thrwIdx));
		}
	}
	
	/// <summary>
	/// Fills empty slots from handStart up to end-1: multiplayer from tileFeed, single player from
	/// the wall's bottom. A 0 stops filling; single player also reports the empty wall.
	/// </summary>
	void FillHand (int end=17) {
		if(MjGameControl.GameMode != GameMode.SinglePlayer) {
			for(int i=handStart; i<end; i++) {
				if(tiles[i] == 0) {
					tiles[i] = fetchTile();
					poolIdx = i;
					
					if(tiles[i] == 0) return;
					
					sprites[i] = StandTile.SetFace(tiles[i].sprite, transform, tilePos[i], GetTapTrigger(i));
				}
			}
		} else {
			for(int i=handStart; i<end; i++) {
				if(tiles[i] == 0) {
					tiles[i] = MjGameControl.BottomTile;
					
					poolIdx = i;
					if(tiles[i] == 0) {
						MjGameControl.instance.OutOfTile();
						return;
					}
					
					sprites[i] = StandTile.SetFace(tiles[i].sprite, transform, tilePos[i], GetTapTrigger(i));
					// Filling slot 16 counts as a replacement draw for scoring.
					if(i == 16) {
						justDrawn = true;
						afterKong = true;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sorts the concealed slots including slot 16 and rewrites each sprite's face image in place
	/// rather than moving sprites, so positions and tap actions stay tied to slot indices.
	/// </summary>
	void SortTile () {
		MjTile[] sorted = new MjTile[17-handStart];
		for(int i=handStart; i<17; i++) {
			sorted[i-handStart] = tiles[i];
		}
		Array.Sort(sorted);
		
		for(int i=handStart; i<17; i++) {
			tiles[i] = sorted[i-handStart];
			if(tiles[i] != 0) sprites[i].sprite[0].sprite = tiles[i].sprite;
		}
		
		// Side seats reset their layering by slot: ascending for seat 1, descending for seat 3,
		// matching StandTile.
		if(seat == 1) {
			for(int i=handStart; i<17; i++) {
				if(tiles[i] != 0) sprites[i].sprite[1].sortingOrder = 2+i;
			}
		} else if (seat == 3) {
			for(int i=handStart; i<17; i++) {
				if(tiles[i] != 0) sprites[i].sprite[1].sortingOrder = 22-i;
			}
		}
	}
	
	//========================================
	// Cheat mode
	//========================================

	GenericTrigger GetTapTrigger (int idx) {
		// Only seat 0 tiles react to taps. The closure captures idx, so AlignTile reassigns the
		// action when a sprite moves to another slot.
		if(seat > 0) return null;
		return ()=>{
			TapTile(idx);
		};
	}

	/// <summary>
	/// Used only while god mode picking is active.
	/// </summary>
	GenericTrigger GetCheatPicker (int idx) {
		return ()=>{
			PickTile(idx);
		};
	}
	
	/// <summary>
	/// The tint itself marks the selection that SwapTiles reads; the game control is told +1 or -1
	/// so it can keep a count.
	/// </summary>
	void PickTile (int idx) {
		if(sprites[idx].sprite[1].color == Color.white) {
			sprites[idx].sprite[1].color = yellow;
			MjGameControl.instance.AddChangeTile(1);
		} else {
			sprites[idx].sprite[1].color = Color.white;
			MjGameControl.instance.AddChangeTile(-1);
		}
	}

	/// <summary>
	/// Replaces every tinted tile with those MjGameControl.SwapTiles returns, matched by list
	/// order, redraws them in place and clears the tint.
	/// </summary>
	public void SwapTiles () {
		List<MjTile> to = new List<MjTile>();
		List<int> pos = new List<int>();

		for(int i=0; i<17; i++) {
			if(tiles[i] != 0 && sprites[i].sprite[1].color != Color.white) {
				to.Add(tiles[i]);
				pos.Add(i);
			}
		}
		to = MjGameControl.SwapTiles(to);
		for(int i=0; i<pos.Count; i++) {
			tiles[pos[i]] = to[i];
			sprites[pos[i]].SetFace(tiles[pos[i]].sprite, transform, tilePos[pos[i]]);
			sprites[pos[i]].sprite[1].color = Color.white;
		}
	}

	//========================================
	// Player action
	//========================================
	
	public void TapTile (int idx) {
		// Ignored outside the discard turn or after a tap already went through, unless auto is
		// set.
		if(!discardTurn || (clicked && !auto)) {
			return;
		}
		// A locked reach discards automatically, so taps do nothing.
		if(reached == 2) return;
		
		if(reached == 1) {
			// During a pending reach only faces in ai.callingFace can be discarded, and choosing
			// one locks the reach.
			if(!ai.callingFace.ContainsKey(tiles[idx].face)) {
				return;
			} else {
				reached = 2;
				if(seat == 0) {
					for(int i=handStart; i<17; i++) {
						sprites[i].sprite[0].color = Color.white;
						sprites[i].sprite[1].color = Color.white;
					}
				}
			}
		}
		
		// Removes the frozen-face greying set by GiveDiscardTurn.
		if(frozenFace.Count > 0) {
			for (int i=handStart; i<17; i++){
				sprites[i].sprite[0].color = Color.white;
				sprites[i].sprite[1].color = Color.white;
				sprites[i].collider.enabled = true;
			}
		}
		
		clicked = true;
		
		// Single player discards locally; multiplayer only sends the tile and waits for Throw.
		if(MjGameControl.GameMode == GameMode.SinglePlayer) {
			playDiscardTile(idx);
			StartCoroutine(discardSequence(idx));
		} else {
			discardTurn = false;
			MjGameControl.instance.SendThrow(tiles[idx]);
		}
	}

	//========================================
	
	void playDiscardTile (int idx) {
		playDiscardTile(tiles[idx]);
	}

	/// <summary>
	/// Builds the sound name with soundID[0] as suffix. Faces 27 to 33 have fixed prefixes; other
	/// faces use face % 9 + 1 as the number, so face 10 gives 2 followed by the suit word. An empty
	/// tile plays nothing.
	/// </summary>
	void playDiscardTile (MjTile tile) {
		if(tile == 0) return;
		
		List<string> toPlay = new List<string>();
		if(tile.isFlower) {
			toPlay.Add("flower" + MjGameControl.soundID[0]);
		} else {
			if(tile.isWind) {
				switch(tile.face) {
					case 27:
						toPlay.Add("0" + MjGameControl.soundID[0]);
					break;
					case 28:
						toPlay.Add("1" + MjGameControl.soundID[0]);
					break;
					case 29:
						toPlay.Add("2" + MjGameControl.soundID[0]);
					break;
					case 30:
						toPlay.Add("3" + MjGameControl.soundID[0]);
					break;
					case 31:
						toPlay.Add("r" + MjGameControl.soundID[0]);
					break;
					case 32:
						toPlay.Add("g" + MjGameControl.soundID[0]);
					break;
					case 33:
						toPlay.Add("w" + MjGameControl.soundID[0]);
					break;
				}
			} else {
				string face = (tile.face % 9 + 1).ToString();
				if(tile.isCharacter) {
					toPlay.Add(face + "word" + MjGameControl.soundID[0]);
				} else if (tile.isCircle) {
					toPlay.Add(face + "circle" + MjGameControl.soundID[0]);
				} else {
					toPlay.Add(face + "bamboo" + MjGameControl.soundID[0]);
				}
			}
		}
		
		MjGameControl.playSoundList(toPlay);
	}
	
	//========================================
	// big animation
	//========================================

	public Coroutine Throw (MjTile tile) {
		// Server-confirmed discard: seat 0 removes it through discardSequence, other seats through
		// throwSequence.
		playDiscardTile(tile);
		if(seat == 0) {
			return StartCoroutine(discardSequence(tile));
		} else {
			return StartCoroutine(throwSequence(tile));
		}
	}
	
	/// <summary>
	/// Puts the tile on the pile, fills its slot with slot 16's tile and empties slot 16. If no
	/// concealed slot holds the tile, whr ends at 16 and the drawn tile itself goes. Slot 16's
	/// sprite is the one released; SortTile then rewrites the faces of the remaining sprites.
	/// </summary>
	IEnumerator throwSequence (MjTile tile) {
		yield return new WaitForSeconds(0.5f);
		MjDiscard.instance.Discard(tile);
		
		int whr=handStart;
		for(; whr<16; whr++){
			if(tiles[whr] == tile) {
				break;
			}
		}
		tiles[whr] = tiles[16];
		tiles[16] = 0;
		
		sprites[16].Release();
		
		yield return new WaitForSeconds(0.5f);
		AlignTile();
		SortTile();
	}
	
	// when player discard tile
	IEnumerator discardSequence (MjTile t) {
		// Scans from slot 0 for the first slot holding t and stops at slot 16 when none matches
		// earlier.
		int idx=0;
		while(tiles[idx] != t && idx<16) idx++;
		
		MjDiscard.instance.Discard(tiles[idx]);
		tiles[idx] = 0;
		sprites[idx].Release();
		
		yield return new WaitForSeconds(0.5f);
		AlignTile();
		SortTile();
	}
	
	/// <summary>
	/// Local discard of slot idx; the dealer's discards advance the shared round count.
	/// </summary>
	IEnumerator discardSequence (int idx) {
		if(wind == 0) round++;
		justDrawn = false;
		if(tiles[idx] == 0) yield break;
		MjDiscard.instance.Discard(tiles[idx]);
		
		// Waiting faces come from the analysis made before this discard, keyed by the discarded
		// face, so reachFace describes the hand left behind; AI seats in a locked reach keep
		// theirs. A pending reach is locked by this discard.
		if(seat == 0 || reached < 2) {
			if(ai.callingFace.ContainsKey(tiles[idx].face)) {
				reachFace = ai.callingFace[tiles[idx].face];
			} else {
				reachFace.Clear();
			}
			if(reached == 1) {
				reached = 2;
			}
		}
		
		tiles[idx] = 0;
		sprites[idx].Release();
		
		yield return new WaitForSeconds(0.5f);
		AlignTile();
		SortTile();
		
		// Cleared only after the 0.5 s animation, so anything waiting on it sees a settled hand.
		discardTurn = false;
	}
	
	//============================================
	
	public int ReachCheck (out List<MjTile> gongList) {
		// Reports self-turn options and fills gongList with kong candidates. AI seats return one
		// code: 1 win, 0 in a locked reach, 2 reach, or 4 plus the kong face shifted left by 4
		// (face 5 gives 84); seat 0 returns a bitmask.
		gongList = new List<MjTile>();
		
		if(seat > 0) {
			// && binds tighter than ||, so seven flowers count only with singleFlower on.
			if(ai.complete.Count > 0 || kongs.Count >= 4 || flowers.Count == 8 || flowers.Count == 7 && MjGameControl.singleFlower) {
				return 1;
			} else if (reached == 2) {
				return 0;
			} else if (ai.reachDiscard.Count > 0) {
				return 2;
			}
			if(aiMeldPairs == null) {
				return 0;
			}
			for (int i=0; i<aiMeldPairs[0].Count; i++){
				if(aiMeldPairs[0][i].Length == 4) {
					gongList.Add(aiMeldPairs[0][i][0]);
					return 4 + (aiMeldPairs[0][i][0] << 4);
				}
			}
			return 0;
		} else {
			int bonus = 0;
			// Bit 0: a complete hand on a self-drawn tile; a locked reach stops after this check.
			if(justDrawn && ai.complete.Count > 0) {
				bonus++;
			} 
			if(reached == 2) return bonus;
			
			// Bit 1: some reach discard whose face is not already one of this hand's kongs.
			for(int i=0; i<ai.reachDiscard.Count; i++) {
				if(kongs.Count > 0) {
					bool kongFace = false;
					for(int j=0; j<kongs.Count; j++) {
						if(kongs[j].face == ai.reachDiscard[i].face) {
							kongFace = true;
						}
					}
					if(kongFace) continue;
				}
				bonus += 2;
				break;
			}
			
			// Bit 2: faces are sorted, so if the slot two past the first copy matches slot 16, the
			// hand holds three of the drawn face.
			int idx = MjStatic.FindIndexOfFace(tiles, tiles[16].face, handStart);
			if(idx <= 13 && tiles[idx+2].face == tiles[16].face) {
				bonus |= 4;
				gongList.Add(tiles[16]);
			}
			// Four of a face already concealed: after sorting, slots i and i-3 then share a face.
			for(int i=15; i>=handStart+3; i--) {
				if(tiles[i].face == tiles[i-3].face) {
					bonus |= 4;
					gongList.Add(tiles[i]);
				}
			}
			// A meld group that is a pong while a copy of its face is still concealed can be
			// promoted.
			for(int i=0; i<handStart; i+=3) {
				if(tiles[i].face == tiles[i+1].face && MjStatic.FindIndexOfFace(tiles, tiles[i].face, handStart) > -1) {
					bonus |= 4;
					gongList.Add(tiles[i]);
				}
			}

			// Bit 3: four kongs or the flower counts.
			if(kongs.Count == 4 || flowers.Count == 8 || flowers.Count == 7 && MjGameControl.singleFlower) {
				bonus += 8;
			}
			
			return bonus;
		}
	}
	
	/// <summary>
	/// Codes for claiming a discard: 1 kong, 2 pong, 4, 8 and 16 for chows with the tile lowest,
	/// middle or highest, 32 win. AI seats return the first match in the order win, chows, kong,
	/// pong; seat 0 adds every option. pongOnly skips chows.
	/// </summary>
	public int MeldableCheck (MjTile tile, bool pongOnly=false) {
		if(seat > 0) {
			if(aiMeldPairs == null) return 0;
			if(reachFace.Contains(tile.face)) {
				return 32;
			}
			if(reached == 2) {
				return 0;
			}
			if(!pongOnly) {
				for (int i=0; i<aiMeldPairs[2].Count; i++){
					// A group whose first face is one below the tile takes it as the middle of a
					// chow.
					if(aiMeldPairs[2][i][0].face+1 == tile.face) {
						return 8;
					}
				}
				for (int i=0; i<aiMeldPairs[3].Count; i++){
					// A group starting at face % 9 of 0 can only extend upward, taking face+2 as
					// its high end; any other group takes the face just below as its low end.
					if(aiMeldPairs[3][i][0].face % 9 == 0) {
						if(aiMeldPairs[3][i][0].face+2 == tile.face) {
							return 16;
						}
					} else {
						if(aiMeldPairs[3][i][0].face-1 == tile.face) {
							return 4;
						}
					}
				}
				for (int i=0; i<aiMeldPairs[4].Count; i++){
					if(aiMeldPairs[4][i][0].face+2 == tile.face) {
						return 16;
					}
					if(aiMeldPairs[4][i][0].face-1 == tile.face) {
						return 4;
					}
				}
			}
			for (int i=0; i<aiMeldPairs[0].Count; i++){
				if(aiMeldPairs[0][i][0].face == tile.face) {
					return 1;
				}
			}
			for (int i=0; i<aiMeldPairs[1].Count; i++){
				if(aiMeldPairs[1][i][0].face == tile.face) {
					return 2;
				}
			}
			return 0;
		} else {
			int idx = 0;
			if(reachFace.Contains(tile.face)) {
				idx += 32;
			}
			if(reached == 2) return idx;
			
			// Concealed faces are sorted, so a copy two slots on means three in hand (1) and one
			// slot on means two (2); three copies set both.
			int tileIdx = MjStatic.FindIndexOfFace(tiles, tile.face, handStart);
			if(tileIdx >= 0) {
				if (tileIdx+2 < tiles.Length && tiles[tileIdx+2].face == tile.face) idx++;
				if (tileIdx+1 < tiles.Length && tiles[tileIdx+1].face == tile.face) idx += 2;
			}
			
			if(pongOnly) return idx;
			
			// Check Chow
			if(!tile.isWind) {
				// The % 9 limits keep all three faces in one suit: face % 9 of 7 can be only the
				// middle or high tile, 0 only the low one.
				if(tile.face % 9 < 7 && MjStatic.FindIndexOfFace(tiles, tile.face+1, handStart) > -1 && MjStatic.FindIndexOfFace(tiles, tile.face+2, handStart) > -1 ) {
					idx += 4;
				}
				if(tile.face % 9 < 8 && tile.face % 9 > 0 && MjStatic.FindIndexOfFace(tiles, tile.face+1, handStart) > -1 && MjStatic.FindIndexOfFace(tiles, tile.face-1, handStart) > -1 ) {
					idx += 8;
				}
				if(tile.face % 9 > 1 && MjStatic.FindIndexOfFace(tiles, tile.face-1, handStart) > -1 && MjStatic.FindIndexOfFace(tiles, tile.face-2, handStart) > -1 ) {
					idx += 16;
				}
			}
			return idx;
		}
	}
	
	//==============================
	// 
	//==============================
	
	public Coroutine AiMeld (MjTile tile, int meldType) {
		// AI claim: waits 0.5 s, melds, then continues the turn with afterMeld, so only an emptied
		// slot 16 leads to a replacement draw.
		return StartCoroutine(AiMeldSequence(tile, meldType));
	}
	
	IEnumerator AiMeldSequence (MjTile tile, int meldType) {
		yield return new WaitForSeconds(0.5f);
		
		yield return StartCoroutine(MeldSequence(tile, meldType));
		yield return StartCoroutine(AiTurnSequence(true));
	}
	
	//==============================
	// 
	//==============================
	
	public Coroutine Meld (MjTile tile, int meldType) {
		// Single player uses meld codes 0 to 4, multiplayer the MeldableCheck codes.
		if(MjGameControl.GameMode == GameMode.SinglePlayer) {
			return StartCoroutine(MeldSequence(tile, meldType));
		}
		return StartCoroutine(MeldSequenceMulti(tile, meldType));
	}

	/// <summary>
	/// Code 32 wins on the discard. Otherwise the claimed tile leaves the pile; pong and chow put
	/// it in slot 16, while a kong (1) melds the three concealed copies and records the claimed
	/// tile as its fourth.
	/// </summary>
	IEnumerator MeldSequenceMulti (MjTile tile, int meldType) {
		if(meldType == 32) {
			Win();
			yield break;
		}

		MjDiscard.instance.RemoveLast();
		if(meldType > 1) {
			tiles[16] = tile;
			poolIdx = 16;
			sprites[16] = StandTile.SetFace(tiles[16].sprite, transform, tilePos[16], GetTapTrigger(16));
		}
		
		// The three slots that form the meld, in meld order.
		int[] set = new int[3];
		switch(meldType) {
			case 1: // kong
				PlayGFX("kong");
				set[0] = MjStatic.FindIndexOfFace(tiles, tile.face, handStart);
				set[1] = set[0]+1;
				set[2] = set[0]+2;
				// TileLeft is lowered by the faces this meld takes from the hand and set to 0 for
				// a kong.
				MjGameControl.TileLeft[tile.face] = 0;
				
				kongs.Add(tile);
				kongShow.Add(true);
				break;
			case 2: // Pong
				PlayGFX("pong");
				set[0] = MjStatic.FindIndexOfFace(tiles, tile.face, handStart);
				set[1] = set[0]+1;
				set[2] = 16;
				MjGameControl.TileLeft[tile.face] -= 2;
				break;
			case 4: // Chow left
				PlayGFX("chow");
				set[0] = 16;
				set[1] = MjStatic.FindIndexOfFace(tiles, tile.face+1, handStart);
				set[2] = MjStatic.FindIndexOfFace(tiles, tile.face+2, handStart);
				MjGameControl.TileLeft[tile.face+1]--;
				MjGameControl.TileLeft[tile.face+2]--;
				break;
			case 8: // Chow middle
				PlayGFX("chow");
				set[0] = MjStatic.FindIndexOfFace(tiles, tile.face-1, handStart);
				set[1] = 16;
				set[2] = MjStatic.FindIndexOfFace(tiles, tile.face+1, handStart);
				MjGameControl.TileLeft[tile.face+1]--;
				MjGameControl.TileLeft[tile.face-1] -= 1;
				break;
			case 16:
				PlayGFX("chow");
				set[0] = MjStatic.FindIndexOfFace(tiles, tile.face-2, handStart);
				set[1] = MjStatic.FindIndexOfFace(tiles, tile.face-1, handStart);
				set[2] = 16;
				MjGameControl.TileLeft[tile.face-2]--;
				MjGameControl.TileLeft[tile.face-1] -= 1;
				break;
		}
		
		
		// space
		Vector3 offset;
		// Meld groups shift along the row by a step that shrinks with each meld: seat 0's first
		// group moves 0.5 left, its fifth 0.1.
		switch(seat) {
			case 0: offset = (5-handStart/3)*-0.1f*Vector3.right; break;
			case 1: offset = (5-handStart/3)*0.1f*Vector3.up; break;
			case 2: offset = (5-handStart/3)*0.1f*Vector3.right; break;
			default: offset = (5-handStart/3)*-0.1f*Vector3.up; break;
		}

		// Restarts side-seat layering at the first meld slot.
		poolIdx = handStart;
		// Swaps the set tiles into slots handStart to handStart+2; when slot i holds a later set
		// member, that member's index is redirected. Example chow-left with handStart 0, F in slot
		// 16, F+1 in slot 0 and F+2 in slot 1: set is 16,0,1; i=0 swaps 0 and 16 and redirects
		// set[1] to 16; i=1 swaps 1 and 16 and redirects set[2] to 16; i=2 swaps 2 and 16, leaving
		// F, F+1, F+2.
		for(int i=handStart; i<handStart+3; i++) {
			if(i == set[i-handStart]) {
				tilePos[i] += offset;
				sprites[i].Release();
				sprites[i] = PongTile.SetFace(tiles[i].sprite, transform, tilePos[i]);
			} else {
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i-handStart]];
				tiles[set[i-handStart]] = tmp;
				
				if(i == set[0]) set[0] = set[i-handStart];
				if(i == set[1]) set[1] = set[i-handStart];
				if(i == set[2]) set[2] = set[i-handStart];
				
				tilePos[i] += offset;
				sprites[i].Release();
				sprites[i] = PongTile.SetFace(tiles[i].sprite, transform, tilePos[i]);
			}
		}

		// The kong's fourth tile sits on the new group, whose index is handStart/3 before the
		// increment.
		if(meldType == 1) {
			kongSprites.Add(KongTile.SetFace(tile.sprite, transform, kongPos(handStart/3)));
		}
		
		handStart += 3;

		SortTile();
		MasterAudio.PlaySoundAndForget("tile");

		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Single-player claim with codes 0 kong, 1 pong, 2 chow-left, 3 chow-middle, 4 chow-right;
	/// besides moving the tiles it records frozen faces, tightens seat 0's groups and lets seat 0
	/// draw afterwards.
	/// </summary>
	IEnumerator MeldSequence (MjTile tile, int meldType) {
		MjDiscard.instance.RemoveLast();
		// A kong (0) leaves slot 16 empty, so the final drawSequence(true) draws a replacement.
		if(meldType > 0) {
			tiles[16] = tile;
			poolIdx = 16;
			sprites[16] = StandTile.SetFace(tiles[16].sprite, transform, tilePos[16], GetTapTrigger(16));
		}
		
		int[] set = new int[3];
		switch(meldType) {
			case 0: // kong
				PlayGFX("kong");
				set[0] = MjStatic.FindIndexOfFace(tiles, tile.face, handStart);
				set[1] = set[0]+1;
				set[2] = set[0]+2;
				MjGameControl.TileLeft[tile.face] = 0;
				
				kongs.Add(tile);
				kongShow.Add(true);
				break;
			case 1: // Pong
				PlayGFX("pong");
				set[0] = MjStatic.FindIndexOfFace(tiles, tile.face, handStart);
				set[1] = set[0]+1;
				set[2] = 16;
				// The claimed face cannot be discarded right away.
				frozenFace.Add(tile.face);
				MjGameControl.TileLeft[tile.face] -= 2;
				break;
			case 2: // Chow left
				PlayGFX("chow");
				set[0] = 16;
				set[1] = MjStatic.FindIndexOfFace(tiles, tile.face+1, handStart);
				set[2] = MjStatic.FindIndexOfFace(tiles, tile.face+2, handStart);
				MjGameControl.TileLeft[tile.face+1]--;
				MjGameControl.TileLeft[tile.face+2]--;
				
				// Also freezes the face three above when still in suit: face % 9 of 5 freezes
				// face+3, 6 does not.
				frozenFace.Add(tile.face);
				if(tile.face % 9 < 6) {
					frozenFace.Add(tile.face+3);
				}
				break;
			case 3: // Chow middle
				PlayGFX("chow");
				set[0] = MjStatic.FindIndexOfFace(tiles, tile.face-1, handStart);
				set[1] = 16;
				set[2] = MjStatic.FindIndexOfFace(tiles, tile.face+1, handStart);
				MjGameControl.TileLeft[tile.face+1]--;
				MjGameControl.TileLeft[tile.face-1]--;
				frozenFace.Add(tile.face);
				break;
			case 4:
				PlayGFX("chow");
				set[0] = MjStatic.FindIndexOfFace(tiles, tile.face-2, handStart);
				set[1] = MjStatic.FindIndexOfFace(tiles, tile.face-1, handStart);
				set[2] = 16;
				MjGameControl.TileLeft[tile.face-2]--;
				MjGameControl.TileLeft[tile.face-1]--;
				
				frozenFace.Add(tile.face);
				// Likewise three below: face % 9 of 3 freezes face-3, 2 does not.
				if(tile.face % 9 > 2) {
					frozenFace.Add(tile.face-3);
				}
				break;
		}

		// space
		Vector3 offset;
		// Seat 0 uses 2.2 here: the first group moves 0.22 left, the third 0.02 left, and from the
		// fourth on groups move right.
		switch(seat) {
			case 0: offset = (2.2f-handStart/3)*-0.1f*Vector3.right; break;
			case 1: offset = (5-handStart/3)*0.1f*Vector3.up; break;
			case 2: offset = (5-handStart/3)*0.1f*Vector3.right; break;
			default: offset = (5-handStart/3)*-0.1f*Vector3.up; break;
		}

		poolIdx = handStart;
		for(int i=handStart; i<handStart+3; i++) {
			if(i == set[i-handStart]) {
				tilePos[i] += offset;
				// On seat 0 the outer tiles of a group move 0.12 toward its middle; handStart is a
				// multiple of 3, so i % 3 is the place in the group.
				if(seat == 0) {
					if(i%3 == 2) {
						tilePos[i] += Vector3.right*-0.12f;
					} else if(i%3 == 0) {
						tilePos[i] += Vector3.right*0.12f;
					}
				}
				sprites[i].Release();
				sprites[i] = PongTile.SetFace(tiles[i].sprite, transform, tilePos[i]);
			} else {
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i-handStart]];
				tiles[set[i-handStart]] = tmp;
				
				if(i == set[0]) set[0] = set[i-handStart];
				if(i == set[1]) set[1] = set[i-handStart];
				if(i == set[2]) set[2] = set[i-handStart];
				
				tilePos[i] += offset;
				if(seat == 0) {
					if(i%3 == 2) {
						tilePos[i] += Vector3.right*-0.12f;
					} else if(i%3 == 0) {
						tilePos[i] += Vector3.right*0.12f;
					}
				}
				sprites[i].Release();
				sprites[i] = PongTile.SetFace(tiles[i].sprite, transform, tilePos[i]);
			}
		}

		if(meldType == 0) {
			kongSprites.Add(KongTile.SetFace(tile.sprite, transform, kongPos(handStart/3)));
		}
		
		handStart += 3;

		SortTile();

		MasterAudio.PlaySoundAndForget("tile");
		// AI seats return to AiMeldSequence, which continues the turn.
		if(seat > 0) {
			yield break;
		}
		yield return StartCoroutine(drawSequence(true));
	}
	
	/// <summary>
	/// Immediate kong without a rob check or draw. If a pong of this face is melded, its concealed
	/// copy is added on top and shown; otherwise four concealed copies become a face-down group
	/// plus a kong tile that only seat 0 sees face up.
	/// </summary>
	public void DrawKong (int face) {
		MasterAudio.PlaySoundAndForget("tile");
		
		MjGameControl.TileLeft[face] = 0;
		
		for(int i=0; i<handStart; i+=3) {
			if(tiles[i].face == face) {
				int idx = MjStatic.FindIndexOfFace(tiles,face,handStart);
				
				kongs.Add(tiles[idx]);
				kongShow.Add(true);
				kongSprites.Add(KongTile.SetFace(tiles[idx].sprite, transform, kongPos(i/3)));
				
				tiles[idx] = 0;
				sprites[idx].Release();
				goto drew;
			}
		}
		
		// Each search starts after the previous copy, so set finds the first three copies and last
		// the fourth.
		int[] set = new int[3];
		set[0] = MjStatic.FindIndexOfFace(tiles, face, handStart);
		set[1] = MjStatic.FindIndexOfFace(tiles, face, set[0]+1);
		set[2] = MjStatic.FindIndexOfFace(tiles, face, set[1]+1);
		int last = MjStatic.FindIndexOfFace(tiles, face, set[2]+1);
		
		Vector3 offset;
		switch(seat) {
			case 0: offset = (5-handStart/3)*-0.1f*Vector3.right; break;
			case 1: offset = (5-handStart/3)*0.1f*Vector3.up; break;
			case 2: offset = (5-handStart/3)*0.1f*Vector3.right; break;
			default: offset = (5-handStart/3)*-0.1f*Vector3.up; break;
		}

		poolIdx = handStart;
		for(int i=handStart; i<handStart+3; i++) {
			if(i == set[i-handStart]) {
				tilePos[i] += offset;
				sprites[i].Release();
				sprites[i] = DownTile.SetFace(tiles[i].sprite, transform, tilePos[i]);
			} else {
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i-handStart]];
				tiles[set[i-handStart]] = tmp;
				
				if(i == set[0]) set[0] = set[i-handStart];
				if(i == set[1]) set[1] = set[i-handStart];
				if(i == set[2]) set[2] = set[i-handStart];
				
				tilePos[i] += offset;
				sprites[i].Release();
				sprites[i] = DownTile.SetFace(tiles[i].sprite, transform, tilePos[i]);
			}
		}
		kongs.Add(tiles[last]);
		kongShow.Add(false);
		if(seat == 0) {
			kongSprites.Add(KongTile.SetFace(tiles[last].sprite, transform, kongPos(handStart/3)));
		} else {
			kongSprites.Add(KongHideTile.SetFace(tiles[last].sprite, transform, kongPos(handStart/3)));
		}
		
		tiles[last] = 0;
		sprites[last].Release();
		handStart += 3;
		
		drew:
		AlignTile();
		SortTile();
	}
	
	public Coroutine DrawKong (MjTile tile) {
		// Kong with rob checks, returned for the caller to wait on.
		return StartCoroutine(DrawKongSequence(tile));
	}

	/// <summary>
	/// Same moves as DrawKong(int), but a promoted kong can be robbed, and the turn continues with
	/// a draw afterwards.
	/// </summary>
	IEnumerator DrawKongSequence (MjTile tile) {
		MasterAudio.PlaySoundAndForget("tile");
		
		MjGameControl.TileLeft[tile.face] = 0;

		int kongIdx;
		for(int i=0; i<handStart; i+=3) {
			if(tiles[i].face == tile.face) {
				kongIdx = MjStatic.FindIndexOfFace(tiles,tile.face,handStart);
				
				kongs.Add(tiles[kongIdx]);
				kongShow.Add(true);
				kongSprites.Add(KongTile.SetFace(tiles[kongIdx].sprite, transform, kongPos(i/3)));
				
				tiles[kongIdx] = 0;
				sprites[kongIdx].Release();

				// Above 0 names an AI seat that wins at once, 0 lets the local player choose,
				// below 0 nobody robs. The kong tile goes invisibly onto the pile so the robber's
				// Win can take it as MjDiscard.LastTile.
				int robber = MjGameControl.instance.RobKongCheck(tile.face);
				if(robber > 0) {
					yield return new WaitForSeconds(0.5f);
					MjDiscard.instance.DiscardInvis(kongs[kongs.Count-1]);
					kongSprites[kongSprites.Count-1].Release();

					robKongWin = true;
					MjGameControl.instance.players[robber].Win();
					yield break;
				} else if (robber == 0) {
					MjDiscard.instance.DiscardInvis(kongs[kongs.Count-1]);
					MjGameControl.instance.ShowRobKong();
					while (MjGameControl.instance.melding) yield return null;
					
					// With lastMeld 0 the invisible tile is taken back and the kong stands; any
					// other value ends here as a robbed kong.
					if(MjGameControl.instance.lastMeld == 0) {
						MjDiscard.instance.RemoveLast();
					} else {
						robKongWin = true;
						kongSprites[kongSprites.Count-1].Release();
						yield break;
					}
				}

				goto drew;
			}
		}
		
		int[] set = new int[3];
		set[0] = MjStatic.FindIndexOfFace(tiles, tile.face, handStart);
		set[1] = MjStatic.FindIndexOfFace(tiles, tile.face, set[0]+1);
		set[2] = MjStatic.FindIndexOfFace(tiles, tile.face, set[1]+1);
		kongIdx = MjStatic.FindIndexOfFace(tiles, tile.face, set[2]+1);
		
		Vector3 offset;
		switch(seat) {
			// Same spacing and seat 0 tightening as MeldSequence.
			case 0: offset = (2.2f-handStart/3)*-0.1f*Vector3.right; break;
			case 1: offset = (5-handStart/3)*0.1f*Vector3.up; break;
			case 2: offset = (5-handStart/3)*0.1f*Vector3.right; break;
			default: offset = (5-handStart/3)*-0.1f*Vector3.up; break;
		}

		poolIdx = handStart;
		for(int i=handStart; i<handStart+3; i++) {
			if(i == set[i-handStart]) {
				tilePos[i] += offset;
				if(seat == 0) {
					if(i%3 == 2) {
						tilePos[i] += Vector3.right*-0.12f;
					} else if(i%3 == 0) {
						tilePos[i] += Vector3.right*0.12f;
					}
				}
				sprites[i].Release();
				sprites[i] = DownTile.SetFace(tiles[i].sprite, transform, tilePos[i]);
			} else {
				MjTile tmp = tiles[i];
				tiles[i] = tiles[set[i-handStart]];
				tiles[set[i-handStart]] = tmp;
				
				if(i == set[0]) set[0] = set[i-handStart];
				if(i == set[1]) set[1] = set[i-handStart];
				if(i == set[2]) set[2] = set[i-handStart];
				
				tilePos[i] += offset;
				if(seat == 0) {
					if(i%3 == 2) {
						tilePos[i] += Vector3.right*-0.12f;
					} else if(i%3 == 0) {
						tilePos[i] += Vector3.right*0.12f;
					}
				}
				sprites[i].Release();
				sprites[i] = DownTile.SetFace(tiles[i].sprite, transform, tilePos[i]);
			}
		}
		kongs.Add(tiles[kongIdx]);
		kongShow.Add(false);
		if(seat == 0) {
			kongSprites.Add(KongTile.SetFace(tile.sprite, transform, kongPos(handStart/3)));
		} else {
			kongSprites.Add(KongHideTile.SetFace(tile.sprite, transform, kongPos(handStart/3)));
		}
		
		tiles[kongIdx] = 0;
		sprites[kongIdx].Release();
		handStart += 3;
		
		drew:
		AlignTile();
		SortTile();
		
		// Slot 16 is now empty: AI seats start a new turn with a normal draw, seat 0 draws a
		// replacement from the bottom.
		if(seat > 0) {
			yield return AiTurnSequence();
		} else {
			yield return StartCoroutine(drawSequence(true));
		}
	}
	
	// Let me see your hand if you won.
	public void Win () {
		// Reveals the hand and calls endGame. On a discard win slot 16 is empty, so the last
		// discard is taken off the pile and shown there.
		MasterAudio.PlaySoundAndForget("tile");
		
		winThunder.SetActive(false);
		MjGameControl.instance.endGame(wind);
		reached = 0;

		// Restarts side-seat layering at the first concealed slot.
		poolIdx = handStart;
		for(int i=handStart; i<16; i++) {
			sprites[i].Release();
			sprites[i] = WinTile.SetFace(tiles[i].sprite, transform, tilePos[i]);
		}
		
		if(tiles[16] != 0) {
			sprites[16].Release();
		} else {
			tiles[16] = MjDiscard.LastTile;
			MjDiscard.instance.RemoveLast();
		}
		sprites[16] = PongTile.SetFace(tiles[16].sprite, transform, tilePos[16]);
	}
	
	public void Lose () {
		// Turns the concealed tiles face up; slot 16 only when it holds a tile.
		poolIdx = handStart;
		for(int i=handStart; i<16; i++) {
			sprites[i].Release();
			sprites[i] = PongTile.SetFace(tiles[i].sprite, transform, tilePos[i]);
		}
		
		if(tiles[16] != 0) {
			if(sprites[16] != null) sprites[16].Release();
			sprites[16] = PongTile.SetFace(tiles[16].sprite, transform, tilePos[16]);
		}
	}
	
	public void Reach () {
		// Reach starts pending (1); the next discard locks it.
		reachSprite.SetActive(true);
		reached = 1;
		PlayGFX("reach");
		
		// No melds and, for the dealer, no discard yet (round 0); for others, after the dealer's
		// first discard (round 1).
		if(wind == 0) {
			if(handStart == 0 && round == 0) {
				turnOneReach = true;
			}
		} else {
			if(handStart == 0 && round == 1) {
				turnOneReach = true;
			}
		}

		// Multiplayer draws run no analysis, so one is made here; tiles whose face is not a key of
		// callingFace are greyed, and if none qualifies all are restored.
		if(seat == 0) {
			if(MjGameControl.GameMode != GameMode.SinglePlayer) {
				ai = new MjAI(tiles, handStart, 1, 0);
				ai.Analyze();
			}
			bool foundSolution = false;
			for (int i=handStart; i<17; i++){
				if(!ai.callingFace.ContainsKey(tiles[i].face)) {
					sprites[i].sprite[0].color = Color.grey;
					sprites[i].sprite[1].color = Color.grey;
				} else {
					foundSolution = true;
				}
			}
			if(!foundSolution) {
				for (int i=handStart; i<17; i++){
					sprites[i].sprite[0].color = Color.white;
					sprites[i].sprite[1].color = Color.white;
				}
			}
		}
	}
	
	//============================================
	
	public int[] GetPoints () {
		// Scores the finished hand as six int bitmasks. The flower and four-kong bits return early
		// when the hand has no complete arrangement; otherwise melded groups and the best
		// concealed split from ai.GetBestSet are scanned for pongs, runs, suits and faces 27 to
		// 33.
		int[] point = new int[6];

		ai = new MjAI(tiles, handStart, 1, 0);
		ai.Analyze();
		if(flowers.Count == 8) {
			point[4] |= 4;
			if(ai.complete.Count == 0) {
				return point;
			}
		}
		if(flowers.Count == 7) {
			point[4] |= 8;
			if(ai.complete.Count == 0) {
				return point;
			}
		}
		if(kongs.Count == 4) {
			point[4] |= 2;
			if(ai.complete.Count == 0) {
				return point;
			}
		}
		
		
		// A single waiting face sets its own bit.
		if(reachFace.Count == 1) {
			point[0] |= 32;
		}
		
		// Melds minus concealed kongs: two pongs and a concealed kong give handStart 9, so 3 - 1 =
		// 2.
		int exposedMelds = handStart/3 - kongShow.Count((x)=>{return !x;});
		if(justDrawn)  {
			point[0] |= 1<<(19);
			if(afterKong) {
				point[0] |= (1<<3);
			}
		}
		// No exposed melds; the first-turn checks match those in Reach.
		if(exposedMelds == 0) {
			point[0] |= 0x100000;
			if(justDrawn) {
				point[0] |= 0x200000;
			}
			if(wind == 0 && round == 0) {
				point[5] |= 2;
			}
			if(wind > 0 && round == 1) {
				point[5] |= 4;
			}
		} 
		// All five groups exposed: self-drawn and discard wins set different bits.
		if(exposedMelds == 5) {
			if(justDrawn) {
				point[0] |= 16;
			} else {
				point[1] |= 8;
			}
		}
		
		if(MjGameControl.isPoolEmpty) {
			if(justDrawn) {
				point[0] |= 2;
			} else {
				point[0] |= 4;
			}
		}
		
		if(robKongWin) {
			point[0] |= 1<<22;
		}
		
		// Flower bits only without the seven or eight flower bits: all four of 137 to 140 or of
		// 141 to 144 score together, otherwise the one offset by this seat's wind scores alone.
		if(!GoUtil.HasBit(point[4], 2) && !GoUtil.HasBit(point[4], 3)) {
			if(flowers.Contains(137) && flowers.Contains(138) && flowers.Contains(139) && flowers.Contains(140)) {
				point[1] |= 4;
			} else if (flowers.Contains(137+wind)) {
				point[0] |= (1 << (9+wind));
			}
			if(flowers.Contains(141) && flowers.Contains(142) && flowers.Contains(143) && flowers.Contains(144)) {
				point[1] |= 4;
			} else if (flowers.Contains(141+wind)) {
				point[0] |= (1 << (13+wind));
			}
		}

		// First turn reach
		if(turnOneReach) {
			// Dealer and non-dealer first-turn reach score in different words.
			if(wind == 0) {
				point[4] |= 256;
			} else {
				point[2] |= 2;
			}
		}

		// Set when any group of three equal faces is found.
		bool clearPair = false;

		// Set when any run is found.
		bool clearSet = false;
		
		// One bit per suit seen, from tile.suit.
		int clearSuit = 0;
		
		int concealedPongs = 0;
		
		// Group size per face 27 to 33, at index face - 27: 3 for a pong, 2 for a pair.
		int[] windLump = new int[7];
		// Melded groups: equal first two faces mean a pong or kong; concealed kongs lie in this
		// range too.
		for(int i=0; i<handStart; i+=3) {
			clearSuit |= 1<<tiles[i].suit;
			if(tiles[i].face == tiles[i+1].face) {
				clearPair = true;
				if (tiles[i].isWind) {
					windLump[tiles[i].face-27] = 3;
				}
			} else {
				clearSet = true;
			}
		}
		// The melded flags are passed on, and GetBestSet picks how the concealed tiles are
		// grouped.
		MjAiSet aiSet = ai.GetBestSet(clearPair, clearSet);

		for(int i=0; i<aiSet.Count; i++) {
			clearSuit |= 1<<aiSet[i][0].suit;
			if (aiSet[i][0].isWind) {
				windLump[aiSet[i][0].face-27] = aiSet[i].Length;
				if(aiSet[i].Length == 3) {
					clearPair = true;
					// A pong counts as concealed unless the winning discard completed it: on a
					// discard win slot 16 holds that tile, so a pong of its face is left out.
					if (justDrawn || aiSet[i][0].face != tiles[16].face) {
						concealedPongs++;
					}
				}
			} else if (aiSet[i].Length == 3) {
				if(aiSet[i][0].face == aiSet[i][1].face) {
					clearPair = true;
					if (justDrawn || aiSet[i][0].face != tiles[16].face) {
						concealedPongs++;
					}
				} else {
					clearSet = true;
				}
			}
		}

		if(windLump[4] > 2) {
			point[0] |= 64;
		}
		
		if(windLump[5] > 2) {
			point[0] |= 128;
		}
		
		if(windLump[6] > 2) {
			point[0] |= 256;
		}
		
		// The round wind and this seat's wind both index windLump, scoring a pong of the matching
		// face.
		if(windLump[MjGameControl.round] > 2) {
			point[0] |= 1 << (17);
		}
		
		if(windLump[wind] > 2) {
			point[0] |= 1 << (18);
		}

		
		// Concealed kongs count as concealed pongs.
		concealedPongs += kongShow.Count((x)=>{return !x;});
		
		// For faces 27 to 30, 12 is four pongs and 11 three pongs plus a pair; for 31 to 33, 9 is
		// three pongs and 8 two pongs plus a pair.
		int normalWind = windLump[0] + windLump[1] + windLump[2] + windLump[3];
		int dragonWind = windLump[4] + windLump[5] + windLump[6];
		
		if(normalWind > 11) {
			point[5] |= 8;
		} else if (normalWind == 11) {
			point[4] |= 64;
		}
		
		if(dragonWind > 8) {
			point[4] |= 128;
		} else if (dragonWind == 8) {
			point[2] |= 8;
		}
		
		switch(concealedPongs) {
			case 3:
				point[1] |= 2;
				break;
			case 4:
				point[3] |= 2;
				break;
			case 5:
				point[4] |= (1<<9);
				break;
		}
		
		// suit point
		if(clearSuit == 8) {
			// 8 is bit 3 alone; one bit set is a single suit; two bits including bit 3 is one
			// other suit mixed with suit 3.
			point[4] |= 16;
		} else if (GoUtil.BitCount(clearSuit) == 1) {
			point[4] |= 32;
		} else if (GoUtil.BitCount(clearSuit) == 2 && GoUtil.HasBit(clearSuit, 3)) {
			point[2] |= 16;
		}
		
		// simple hands
		if(!clearSet) {
			// No runs at all, or otherwise no pongs at all.
			point[2] |= 4;
		} else if(!clearPair) {
			point[1] |= 16;
		}

		return point;
	}


	//=============================================
	// Game Play GFX

	public void PlayGFX (string gfxName) {
		// One effect per hand at a time, so an active one is released first; the sound is gfxName
		// plus this seat's sound id, none for lose.
		if(gfx != null && gfx.gameObject.activeSelf) gfx.Release();
		gfx = ObjectPool.instance.GetObj<GFX>(gfxName);
		if(gfx != null) gfx.Setup(gfxPos);
		
		if(gfxName != "lose") MasterAudio.PlaySoundAndForget(gfxName+MjGameControl.soundID[seat]);
	}
	
	//==============================================
	// SpriteSet
	
	SpriteSet StandTile { get {
		// Pooled upright tile per seat; seats 1 and 3 layer by poolIdx, ascending from 2 or
		// descending from 22, and advance it.
		switch(seat) {
			case 0: return ObjectPool.instance.GetObj<SpriteSet>("stand");
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("standL");
				newTile.sprite[1].sortingOrder = 2+poolIdx;
				poolIdx++;
				return newTile;
			case 2: return ObjectPool.instance.GetObj<SpriteSet>("standU");
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("standR");
				newTile.sprite[1].sortingOrder = 22-poolIdx;
				poolIdx++;
				return newTile;
		}
	} }
	
	/// <summary>
	/// Face-up meld tile. Seat 0 resets scale because the same pooled object type is scaled 1.1 by
	/// WinTile and 0.65 by FlowerTile.
	/// </summary>
	SpriteSet PongTile { get {
		switch(seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
			return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupL");
				newTile.sprite[0].sortingOrder = 3+poolIdx;
				newTile.sprite[1].sortingOrder = 2+poolIdx;
				poolIdx++;
			return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupU");
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
			return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupR");
				newTile.sprite[0].sortingOrder = 23-poolIdx;
				newTile.sprite[1].sortingOrder = 22-poolIdx;
				poolIdx++;
			return newTile;
		}
	} }

	/// <summary>
	/// Like PongTile, but seat 0's tiles grow to 1.1 to show the winning hand.
	/// </summary>
	SpriteSet WinTile { get {
		switch(seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
				newTile.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
			return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupL");
				newTile.sprite[0].sortingOrder = 3+poolIdx;
				newTile.sprite[1].sortingOrder = 2+poolIdx;
				poolIdx++;
			return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupU");
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
			return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupR");
				newTile.sprite[0].sortingOrder = 23-poolIdx;
				newTile.sprite[1].sortingOrder = 22-poolIdx;
				poolIdx++;
			return newTile;
		}
	} }
	
	/// <summary>
	/// Face-down tile for concealed kong groups, layered like PongTile.
	/// </summary>
	SpriteSet DownTile { get {
		switch(seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedown");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
			return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownLR");
				newTile.sprite[0].sortingOrder = 3+poolIdx;
				newTile.sprite[1].sortingOrder = 2+poolIdx;
				poolIdx++;
			return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownU");
				newTile.sprite[0].sortingOrder = 3;
				newTile.sprite[1].sortingOrder = 2;
			return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownLR");
				newTile.sprite[0].sortingOrder = 23-poolIdx;
				newTile.sprite[1].sortingOrder = 22-poolIdx;
				poolIdx++;
			return newTile;
		}
	} }

	/// <summary>
	/// Fixed higher layers (4 and 5, or 30 and 31) so the fourth kong tile draws above its group.
	/// </summary>
	SpriteSet KongTile { get {
		switch(seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupL");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupU");
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupR");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
		}
	} }
	
	/// <summary>
	/// Face up for seat 0, face down for the other seats, with the same layers as KongTile.
	/// </summary>
	SpriteSet KongHideTile { get {
		switch(seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
				newTile.transform.localScale = Vector3.one;
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownLR");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownU");
				newTile.sprite[0].sortingOrder = 5;
				newTile.sprite[1].sortingOrder = 4;
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("facedownLR");
				newTile.sprite[0].sortingOrder = 31;
				newTile.sprite[1].sortingOrder = 30;
				return newTile;
		}
	} }

	/// <summary>
	/// Seat 0 flowers shrink to 0.65; side seats layer by flower count, already including the new
	/// flower when ReplaceFlower or drawSeq call this.
	/// </summary>
	SpriteSet FlowerTile { get {
		switch(seat) {
			case 0:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceup");
				newTile.transform.localScale = Vector3.one*0.65f;
				return newTile;
			case 1:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupL");
				newTile.sprite[1].sortingOrder = 2+flowers.Count;
				newTile.sprite[0].sortingOrder = newTile.sprite[1].sortingOrder+1;
				return newTile;
			case 2:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupU");
				return newTile;
			default:
				newTile = ObjectPool.instance.GetObj<SpriteSet>("faceupR");
				newTile.sprite[1].sortingOrder = 6-flowers.Count;
				newTile.sprite[0].sortingOrder = newTile.sprite[1].sortingOrder+1;
				return newTile;
		}
	} }
}
