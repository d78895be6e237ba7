using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using SimpleJSON;
using UnityEngine;
using Xunit;
using ZallaDexAds;
using ZallaDexLogin;

// The single-player table: a hand against three AI hands, its scoring, and the rules they rest on
[Collection("Scene")]
public class GameTests
{
	static MjGameControl Gc { get { return MjGameControl.instance; } }

	// From the lobby into the hall's first stage, until every hand is dealt; our turns played by the AI or by taps
	static void StartHand(bool auto)
	{
		Fresh.Scene();
		// the first game from the hall, as leaving a table (ReturnToMenu) leaves it
		MjGameControl.game = 0;
		MjGameControl.chain = 0;
		Gc.players[0].auto = auto;
		EngineHost.Run(6f);
		Assert.True(Screen.Tap("Lobby/Menu/Hall"));
		Assert.True(Screen.Tap("Hall/Stage0"));
		WaitDealt();
	}

	static void WaitDealt()
	{
		// This polls for at most 300 × 0.1 s = 30 s of game time, and the assert after the loop
		// fails if any hand is still undealt.
		for (int i = 0; i < 300 && !Gc.players.All(p => p.started); i++)
			EngineHost.Run(0.1f);
		Assert.True(Gc.players.All(p => p.started));
	}

	// Turns go on (ours by the AI) until the scoring offers Quit; wins are taken, other claims declined
	static void PlayToScoring()
	{
		// This takes at most 800 steps of 0.5 s. SelfWin is tried before Win, and Cancel only when
		// neither was tapped.
		for (int i = 0; i < 800 && !Gc.scoring.quitButton.activeInHierarchy; i++)
		{
			if (!Screen.Tap("Table/SelfWin") && !Screen.Tap("Table/Win"))
				Screen.Tap("Table/Cancel");
			EngineHost.Run(0.5f);
		}
		Assert.True(Gc.scoring.quitButton.activeInHierarchy);
	}

	static int Tiles(MjHand h)
	{
		// Slots equal to 0 hold no tile.
		return h.Hand.Count(t => t != 0);
	}

	static int Coins(string shown)
	{
		// An empty label counts as no change. The sign and invariant thousands separators are
		// accepted, so "-1,030" gives -1030.
		return shown == "" ? 0 : int.Parse(shown, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void SinglePlayerHandIsPlayedToItsEnd()
	{
		StartHand(false);
		// the dice pick the dealer, who holds 17 tiles to the others' 16; flowers are set aside and replaced from the wall
		int sum = ObjectPool.instance.GetList("dice").Sum(d => ((DiceRoll)d).face);
		// The dealer's seat follows from the dice, e.g. a sum of 10 gives (10 - 1) % 4 = 1.
		Assert.Equal((sum - 1) % 4, MjGameControl.east);
		for (int i = 0; i < 4; i++)
		{
			Assert.Equal(i == MjGameControl.east ? 17 : 16, Tiles(Gc.players[i]));
			Assert.DoesNotContain(Gc.players[i].Hand, t => t.isFlower);
			Assert.Equal(i == MjGameControl.east, Gc.players[i].eastSprite.activeSelf);
		}
		// The wall, the hands and the set-aside flowers together always make up the 144 tiles.
		Assert.Equal(144, int.Parse(Gc.tileLeftLabel.text) + Gc.players.Sum(p => Tiles(p) + p.flowerCount));
		Assert.True(Gc.roundSprite[0].activeSelf && Gc.gameSprite[0].activeSelf);
		Assert.Equal("東風東局", Gc.gameHUD.turnLabel.text);

		// on our turn a tapped tile is discarded; out of turn a tap does nothing
		MjHand me = Gc.players[0];
		for (int i = 0; i < 400 && !me.discardTurn; i++)
		{
			// a claim declined; a hand won before our first turn gives way to the next
			if (!Screen.Tap("Table/Cancel"))
				Screen.Tap("Table/Scoring/Next");
			EngineHost.Run(0.2f);
		}
		// The face is read before the tap, since the slot may show another tile after the discard.
		string face = Screen.Find("Table/Hand0/stand#1").GetComponent<SpriteSet>().sprite[0].sprite.name;
		Assert.True(Screen.Tap("Table/Hand0/stand#1"));
		Assert.Equal(face, MjDiscard.LastTile.sprite.name);
		EngineHost.Run(0.6f);
		MjTile[] held = (MjTile[])me.Hand.Clone();
		// After the discard it is no longer our turn, so the same tap must leave the copied hand
		// unchanged.
		Assert.False(me.discardTurn);
		Assert.True(Screen.Tap("Table/Hand0/stand#1"));
		Assert.Equal(held, me.Hand);

		// the hand ends in a win, or in a drawn game when the wall is empty
		me.auto = true;
		PlayToScoring();
		// && binds tighter than ||, so a drawn game needs both the empty wall and the draw text.
		Assert.True(Gc.scoring.hand.activeSelf || MjGameControl.isPoolEmpty && Gc.scoring.textList.textLabel.text == "流局");

		// the opponents are named from the level board around us; made up when it is empty or holds only us
		Assert.All(MjGameControl.playerNames.Skip(1), n => Assert.Contains(n, new[] { "Lin", "Chen", "Mei", "Wu" }));
		foreach (Ranking[] board in new[] { new Ranking[0], new[] { new Ranking { rank = 1, nick = "Player|TLE00001" } } })
		{
			Fresh.Scene();
			EngineHost.Run(6f);
			((Dictionary<string, Ranking[]>)typeof(GameServer).GetField("boards", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))["playerLvl"] = board;
			Assert.True(Screen.Tap("Lobby/Menu/Hall"));
			Assert.True(Screen.Tap("Hall/Stage0"));
			Assert.All(MjGameControl.playerNames.Skip(1), n => Assert.StartsWith("MjPlayer", n));
		}
	}

	[Fact]
	public void ScoringPaysTheHandThenDealsAgainOrQuits()
	{
		StartHand(true);
		// without a coin-up item, what a seat is shown is what it pays or gets
		MjGameControl.coinUp = null;
		MjScoring sc = Gc.scoring;
		bool stayed = false, passed = false;
		for (int hand = 0; hand < 40 && !(stayed && passed); hand++)
		{
			// These values are taken before the hand so that its change can be checked afterwards.
			int coin = MjSave.instance.coin, served = GameServer.playerStats["coin"].AsInt, games = GameServer.playerStats["wgame"].AsInt;
			int east = MjGameControl.east, chain = MjGameControl.chain, game = MjGameControl.game;
			PlayToScoring();
			// the stage's 6 coins a point, base 18; the patterns' points add up to the total
			int points = sc.scoreList.textLabel.text.Split('\n').Where(s => s != "").Sum(s => int.Parse(s.Normalize(NormalizationForm.FormKC).TrimEnd('台')));
			if (sc.hand.activeSelf)
				Assert.Equal(string.Join("\n", new[] { points * 6, 18, points * 6 + 18 }.Select(n => StringFunction.MjCoinString(n))), sc.scoreLabel.text);
			// the seats' changes even out; ours is paid to the account and reported to the server
			Assert.Equal(0, sc.nametags.Sum(t => Coins(t.otherLabels[0].text)));
			int change = Coins(sc.nametags.Single(t => t.nameLabel.text == MjSave.instance.playerName).otherLabels[0].text);
			Assert.Equal(coin + change, MjSave.instance.coin);
			Assert.Equal(served + change, GameServer.playerStats["coin"].AsInt);
			Assert.Equal(games + 1, GameServer.playerStats["wgame"].AsInt);

			// Next: the dealer stays after a draw or a dealer's win, else the next seat deals
			bool stays = !sc.hand.activeSelf || sc.textList.textLabel.text.Contains(TextLocalization.Language.text("RESULT01"));
			stayed |= stays;
			passed |= !stays;
			Assert.True(Screen.Tap("Table/Scoring/Next"));
			WaitDealt();
			// When the dealer passes, seat 3 gives (3 + 1) % 4 = 0, the chain drops to 0 and the
			// game number moves on.
			Assert.Equal(stays ? east : (east + 1) % 4, MjGameControl.east);
			Assert.Equal(stays ? chain + 1 : 0, (int)MjGameControl.chain);
			Assert.Equal(stays ? game : (game + 1) % 4, MjGameControl.game);
			Assert.True(Gc.players[MjGameControl.east].eastSprite.activeSelf);
		}
		// Both outcomes must turn up within the 40 hands.
		Assert.True(stayed && passed);

		// Quit: back in the lobby, its coins and level as the account holds them
		PlayToScoring();
		Assert.True(Screen.Tap("Table/Scoring/Quit"));
		Assert.False(Gc.gameObject.activeSelf);
		Assert.True(MjHUD.instance.gameObject.activeSelf);
		Assert.Equal(StringFunction.MjCoinString(MjSave.instance.coin), MjHUD.instance.m_CoinValue.text);
		Assert.Equal(GameServer.playerStats["playerLvl"].AsInt.ToString(), MjHUD.instance.m_LevelValue.text);
	}

	// Our hand dealt from a feed as the multiplayer server deals it: the dealer holds a 17th, self-drawn tile
	static int[] Points(int wind, int[] feed, int discard = 0)
	{
		MjHand h = Gc.players[0];
		h.Clear();
		h.SetWind(wind);
		// The feed goes in as a JSON array, e.g. "[1,2,3]".
		h.StartingHand(JSONNode.Parse("[" + string.Join(",", feed) + "]"));
		h.Begin();
		EngineHost.Run(5f);
		if (discard > 0)
		{
			// The tile is discarded first, so the win is on a discard rather than self-drawn.
			MjDiscard.instance.Discard(discard);
			h.Win();
		}
		return h.GetPoints();
	}

	[Fact]
	public void HandPointsOfCompleteHands()
	{
		Fresh.Scene();
		MjGameControl.GameMode = GameMode.FourMatch;
		MjGameControl.round = 0;
		Gc.SetActive(true);
		GoUtil.SetActive(Gc.players, true);
		MjDiscard.instance.SetActive(true);

		// dealer: pungs of 1 and 5 characters, 9 circles, 3 bamboos and red dragons, a pair of 7 bamboos
		int[] p = Points(0, new[] { 1, 2, 3, 17, 18, 19, 69, 70, 71, 81, 82, 83, 125, 126, 127, 97, 98 });
		Assert.True(GoUtil.HasBit(p[0], 19) && GoUtil.HasBit(p[0], 20) && GoUtil.HasBit(p[0], 21));
		Assert.True(GoUtil.HasBit(p[0], 6) && GoUtil.HasBit(p[2], 2));

		// south seat: its flower (replaced from the feed), then characters only, won on a discarded 9
		p = Points(1, new[] { 138, 1, 5, 9, 2, 6, 10, 13, 17, 21, 14, 18, 22, 25, 29, 33, 34 }, 35);
		Assert.False(GoUtil.HasBit(p[0], 19));
		Assert.True(GoUtil.HasBit(p[0], 20) && GoUtil.HasBit(p[4], 5) && GoUtil.HasBit(p[0], 10));

		// dealer: all eight flowers, none counted again as a seat flower
		p = Points(0, new[] { 137, 138, 139, 140, 141, 142, 143, 144, 1, 2, 3, 41, 42, 43, 81, 82, 83, 109, 110, 111, 133, 134, 135, 17, 18 });
		Assert.True(GoUtil.HasBit(p[4], 2));
		Assert.False(GoUtil.HasBit(p[0], 9) || GoUtil.HasBit(p[0], 13));
	}

	[Fact]
	public void ScoringCoinChangeAndAds()
	{
		Fresh.Scene();
		MainHall.activeStage = 5;
		MainHall.extraStage = -1;
		MainHall.godMode = false;
		MjGameControl.coinUp = null;
		MjGameControl.xpUp = null;
		MjGameControl.chain = 0;
		Gc.SetActive(true);
		MjScoring sc = Gc.scoring;
		// These are bits 20 and 19 of the first pattern word, e.g. 1 << 20 = 1048576.
		const int concealed = 1 << 20, selfDrawn = 1 << 19;
		// winner, loser, dealer, patterns, our change at 6 coins a point and base 18
		int[,] cases = {
			{ 0, 2, 1, concealed, 24 },
			{ 0, -1, 1, concealed | selfDrawn, 3 * (2 * 6 + 18) + 6 },
			{ 1, 0, 0, concealed, -(6 + 18) - 6 },
			{ -1, -1, 0, 0, 0 } };
		for (int i = 0; i < cases.GetLength(0); i++)
		{
			int coin = MjSave.instance.coin, served = GameServer.playerStats["coin"].AsInt, wins = MjSave.instance.win;
			MjGameControl.east = cases[i, 2];
			// A draw (winner -1) passes no patterns at all.
			sc.Setup(cases[i, 0], cases[i, 1], cases[i, 2], 0, cases[i, 0] < 0 ? null : new[] { cases[i, 3], 0, 0, 0, 0, 0 });
			Assert.Equal(coin + cases[i, 4], MjSave.instance.coin);
			Assert.Equal(served + cases[i, 4], GameServer.playerStats["coin"].AsInt);
			// only our own win is counted
			Assert.Equal(wins + (cases[i, 0] == 0 ? 1 : 0), MjSave.instance.win);
		}

		// a report the server does not take pays nothing and offers a resend, which pays once it goes through
		int before = MjSave.instance.coin;
		GameServer.offline = true;
		sc.Setup(0, 2, 1, 0, new[] { concealed, 0, 0, 0, 0, 0 });
		// Offline is on only for this one report, so the resend that follows reaches the server.
		GameServer.offline = false;
		Assert.Equal(before, MjSave.instance.coin);
		Assert.True(Screen.Tap("Confirm/Window/OK"));
		Assert.Equal(before + 24, MjSave.instance.coin);

		// an ad after a quarter of the first 25 games: Chartboost for half of them, else AdMob
		List<string> all = new List<string>();
		// Sixteen seeds are enough to see both networks; the Contains checks at the end fail
		// otherwise.
		for (int seed = 0; seed < 16; seed++)
		{
			Random.InitState(seed);
			float ad = Random.value, network = Random.value;
			// Reseeding after the peek replays the same two draws inside Setup, so ad and network
			// predict its choice.
			Random.InitState(seed);
			AdsController.asked.Clear();
			sc.Setup(-1, -1, 0, 0, null);
			Assert.Equal(ad < 0.25f ? new[] { network < 0.5f ? "chartboost" : "admob" } : new string[0], AdsController.asked);
			all.AddRange(AdsController.asked);
		}
		Assert.Contains("chartboost", all);
		Assert.Contains("admob", all);
	}
}
