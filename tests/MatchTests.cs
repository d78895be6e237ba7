/*
 * Plays the in-time list's entries: the special stage, the god-mode tile swap paid in gems, and a
 * single match driven only by server events. The match feeds JSON through MultiplayerNetwork.Feed
 * and checks what the client queued in sent, so each step pairs an event fed in with the message
 * expected back.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZallaDexLogin;
using ZalladexConnection;

[Collection("Scene")]
public class MatchTests
{
	/// <summary>
	/// Each event gets 0.1 s of engine time before the next one is fed.
	/// </summary>
	static void Server(string json)
	{
		MultiplayerNetwork.Feed(json);
		EngineHost.Run(0.1f);
	}

	static string LastSent()
	{
		// The newest message; sent keeps every one in order since it was last cleared.
		return MultiplayerNetwork.instance.sent.Last();
	}

	[Fact]
	public void SpecialStageAndGodModeSwapMarkedTilesForDoublingGems()
	{
		Fresh.Scene();
		EngineHost.Run(6f);
		Screen.Tap("Lobby/Menu/InTime");
		// 19 wins: the special stage is 7, the first needing 32 wins; it plays at difficulty 19
		Assert.Contains("Item0 (tap): Card=inTimeCard  Info=\"限時開放\"  Title=\"特別關卡\"  Banner=stageBanner  Point=\"10\"  Base=\"30\"", Screen.Show("InTime"));
		Screen.Tap("InTime/List/Item0");
		// Item0 sets the extra and play stages without god mode.
		Assert.Equal((7, 19, false), (MainHall.extraStage, MainHall.activeStage, MainHall.godMode));
		Assert.DoesNotContain("not shown", Screen.Show("Table"));

		Fresh.Scene();
		EngineHost.Run(6f);
		Screen.Tap("Lobby/Menu/InTime");
		Screen.Tap("InTime/List/Item1");
		MjGameControl gc = MjGameControl.instance;
		// Waits in 0.05 s steps for the god-mode panel, then 1.5 s more.
		for (int i = 0; i < 300 && !gc.godModePanel.activeSelf; i++)
			EngineHost.Run(0.05f);
		EngineHost.Run(1.5f);
		Assert.Contains("GodMode: godModePanel  GemCost=\"0\"", Screen.Show("Table/GodMode"));
		// With no tile marked, Change opens no confirm window.
		Screen.Tap("Table/GodMode/Change");
		Assert.StartsWith("not shown", Screen.Show("Confirm/Window"));
		Screen.Tap("Table/Hand0/stand#1");
		Screen.Tap("Table/Hand0/stand#2");
		Assert.Contains("stand#2 (tap): face=", Screen.Show("Table/Hand0"));
		Assert.Equal(2, Screen.Show("Table/Hand0").Split('\n').Count(l => l.Contains("(tinted)")));
		Screen.Tap("Table/GodMode/Change");
		// The first round costs a gem a tile: two marked tiles take the fresh account's 30 gems to
		// 28, in the save and the server's stats alike.
		Assert.Contains("Message=\"確定要換牌嗎？\"  Cost=\"2 寶石\"", Screen.Show("Confirm"));
		Screen.Tap("Confirm/Window/OK");
		Assert.Equal((28, 28), (MjSave.instance.gem, GameServer.playerStats["gem"].AsInt));
		Assert.DoesNotContain("(tinted)", Screen.Show("Table/Hand0"));
		Assert.Contains("GemCost=\"0\"", Screen.Show("Table/GodMode"));
		// the second round costs 2 gems a tile: 16 tiles are more than the 28 gems
		for (int i = 1; i <= 16; i++)
			Screen.Tap("Table/Hand0/stand#" + i);
		Assert.Contains("GemCost=\"32\"", Screen.Show("Table/GodMode"));
		// 16 × 2 = 32 exceeds the 28 held, so only the notice shows and no gem is spent.
		Screen.Tap("Table/GodMode/Change");
		Assert.Contains("寶石不足", Screen.Show("Notice"));
		Assert.StartsWith("not shown", Screen.Show("Confirm/Window"));
		Assert.Equal(28, MjSave.instance.gem);
		Screen.Tap("Table/GodMode/Start");
		EngineHost.Run(1f);
		Assert.StartsWith("not shown", Screen.Show("Table/GodMode"));
		Assert.True(gc.players[0].started);
		Assert.DoesNotContain("(tinted)", Screen.Show("Table/Hand0"));
	}

	[Fact]
	public void SingleMatchPlaysFromServerEventsAndSendsThePlayersMoves()
	{
		Fresh.Scene();
		EngineHost.Run(6f);
		// Cleared so the list holds only this match: join with mode 0, then our nick.
		MultiplayerNetwork.instance.sent.Clear();
		Screen.Tap("Lobby/Menu/InTime");
		Screen.Tap("InTime/List/Item2");
		Assert.Equal(new[] { "{\"evnt\":\"join\",\"mode\":0}", "{\"evnt\":\"nick\",\"msg\":\"Player\"}" }, MultiplayerNetwork.instance.sent);
		Server("{\"evnt\":\"nick\",\"nick\":\"Amy\",\"pid\":2}");
		Server("{\"evnt\":\"nick\",\"nick\":\"Ben\",\"pid\":3}");
		Server("{\"evnt\":\"nick\",\"nick\":\"Cat\",\"pid\":4}");
		Server("{\"evnt\":\"order\",\"pid\":[1234,2,3,4],\"round\":0,\"game\":0}");
		Assert.Contains("NameTag1: Name=\"Amy\"  Wind=PICmaj59", Screen.Show("Table"));
		EngineHost.Run(5f);
		// the player is east: 1萬×3 2-3-4萬 1筒×2 2-3-4筒 1條×2 2-3-4條 東
		Server("{\"evnt\":\"startHand\",\"hand\":[[1,2,3,5,9,13,37,38,41,45,49,73,74,77,81,85,109],[4,6,7,8,10,11,12,14,15,16,17,18,19,20,21,22],[23,24,25,26,27,28,29,30,31,32,33,34,35,36,39,40],[42,43,44,46,47,48,50,51,52,53,54,55,56,57,58,59]]}");
		EngineHost.Run(3f);
		Screen.Tap("Table/Hand0/stand#17");
		// A tap before giveDiscard sends nothing; after it, tile 109 is thrown.
		Assert.Equal(2, MultiplayerNetwork.instance.sent.Count);
		Server("{\"evnt\":\"giveDiscard\"}");
		Screen.Tap("Table/Hand0/stand#17");
		Assert.Equal("{\"evnt\":\"throw\",\"tile\":109}", LastSent());
		// The test echoes each sent move back as the server's event.
		Server("{\"evnt\":\"throw\",\"player\":0,\"tile\":109}");
		Server("{\"evnt\":\"draw\",\"player\":1,\"tile\":[75]}");
		Server("{\"evnt\":\"throw\",\"player\":1,\"tile\":75}");
		EngineHost.Run(1.5f);
		// giveMeld offers the pong of tile 75; tapping it sends meld 2.
		Server("{\"evnt\":\"giveMeld\",\"tile\":75,\"meld\":2}");
		Assert.Contains("Table/Pong (tap): pong  Face0=1條", Screen.Show("Table"));
		Screen.Tap("Table/Pong");
		Assert.Equal("{\"evnt\":\"meld\",\"meld\":2}", LastSent());
		Server("{\"evnt\":\"meld\",\"player\":0,\"tile\":75,\"meld\":2}");
		EngineHost.Run(1f);
		Server("{\"evnt\":\"giveDiscard\"}");
		// With no tap, 9 s of play send a throw of 85 on their own.
		EngineHost.Run(9f);
		Assert.Equal("{\"evnt\":\"throw\",\"tile\":85}", LastSent());
		Server("{\"evnt\":\"throw\",\"player\":0,\"tile\":85}");
		Server("{\"evnt\":\"draw\",\"player\":0,\"tile\":[86]}");
		Server("{\"evnt\":\"giveReach\",\"reach\":1,\"kong\":[]}");
		EngineHost.Run(2f);
		Screen.Tap("Table/SelfWin");
		Assert.Equal("{\"evnt\":\"reach\",\"meld\":6}", LastSent());
		Server("{\"evnt\":\"win\",\"player\":0}");
		// 524,288 is 1 << 19, the bit GameTests names selfDrawn.
		Server("{\"evnt\":\"points\",\"player\":0,\"chain\":0,\"points\":[524288,0,0,0,0,0]}");
		int coin = MjSave.instance.coin;
		EngineHost.Run(12f);
		// stage 25 (1,000 a point): dealer and self-drawn, 2 points and 3,000 base from each of three, coin-up ITC00 ×1.1
		string scoring = Screen.Show("Table/Scoring");
		// 2 points × 1,000 plus 3,000 base is 5,000 from each of three seats; 15,000 × 1.1 =
		// 16,500.
		Assert.Contains("Patterns=\"莊家 / 自摸\"  Points=\"１台 / １台\"  Score=\"2,000 / 3,000 / 5,000\"", scoring);
		Assert.Contains("Seat0: Name=\"Player\"  Wind=PICmaj58  Score=\"+16,500\"", scoring);
		Assert.Contains("Seat1: Name=\"Amy\"  Wind=PICmaj59  Score=\"-5,000\"", scoring);
		Assert.Equal(coin + 16500, MjSave.instance.coin);
		Assert.Contains("Scoring/Quit", scoring);
	}
}
