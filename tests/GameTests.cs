using System.Globalization;
using System.Linq;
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

	// From the lobby into the hall's first stage, until every hand is dealt
	static void StartHand()
	{
		Fresh.Scene();
		EngineHost.Run(6f);
		Assert.True(Screen.Tap("Lobby/Menu/Hall"));
		Assert.True(Screen.Tap("Hall/Stage0"));
		WaitDealt();
	}

	static void WaitDealt()
	{
		for (int i = 0; i < 300 && !Gc.players.All(p => p.started); i++)
			EngineHost.Run(0.1f);
		Assert.True(Gc.players.All(p => p.started));
	}

	// Turns go on (ours by the AI) until the scoring offers Quit; wins are taken, other claims declined
	static void PlayToScoring()
	{
		Gc.players[0].auto = true;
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
		return h.Hand.Count(t => t != 0);
	}

	static int Coins(string shown)
	{
		return shown == "" ? 0 : int.Parse(shown, NumberStyles.AllowLeadingSign | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
	}

	[Fact]
	public void SinglePlayerHandIsPlayedToItsEnd()
	{
		StartHand();
		// the dice pick the dealer, who holds 17 tiles to the others' 16; flowers are set aside and replaced from the wall
		int sum = ObjectPool.instance.GetList("dice").Sum(d => ((DiceRoll)d).face);
		Assert.Equal((sum - 1) % 4, MjGameControl.east);
		for (int i = 0; i < 4; i++)
		{
			Assert.Equal(i == MjGameControl.east ? 17 : 16, Tiles(Gc.players[i]));
			Assert.DoesNotContain(Gc.players[i].Hand, t => t.isFlower);
			Assert.Equal(i == MjGameControl.east, Gc.players[i].eastSprite.activeSelf);
		}
		Assert.Equal(144, int.Parse(Gc.tileLeftLabel.text) + Gc.players.Sum(p => Tiles(p) + p.flowerCount));
		Assert.True(Gc.roundSprite[0].activeSelf && Gc.gameSprite[0].activeSelf);
		Assert.Equal("東風東局", Gc.gameHUD.turnLabel.text);

		// on our turn a tapped tile is discarded; out of turn a tap does nothing
		MjHand me = Gc.players[0];
		for (int i = 0; i < 200 && !me.discardTurn; i++)
		{
			Screen.Tap("Table/Cancel");
			EngineHost.Run(0.2f);
		}
		string face = Screen.Find("Table/Hand0/stand#1").GetComponent<SpriteSet>().sprite[0].sprite.name;
		Assert.True(Screen.Tap("Table/Hand0/stand#1"));
		Assert.Equal(face, MjDiscard.LastTile.sprite.name);
		EngineHost.Run(0.6f);
		MjTile[] held = (MjTile[])me.Hand.Clone();
		Assert.False(me.discardTurn);
		Assert.True(Screen.Tap("Table/Hand0/stand#1"));
		Assert.Equal(held, me.Hand);

		// the hand ends in a win, or in a drawn game when the wall is empty
		PlayToScoring();
		Assert.True(Gc.scoring.hand.activeSelf || MjGameControl.isPoolEmpty && Gc.scoring.textList.textLabel.text == "流局");
	}
}
