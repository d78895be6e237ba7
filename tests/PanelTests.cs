using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

// The lobby's panels as the player opens and taps them: mall, coin bank, ranking, mission, desk, small panels
[Collection("Scene")]
public class PanelTests
{
	// The lobby after the check-in dice and their notices
	static void Lobby()
	{
		Fresh.Scene();
		// Four seconds let the check-in dice and their notices finish.
		EngineHost.Run(4f);
	}

	static string Text(string path)
	{
		return Screen.Find(path).GetComponent<UILabel>().text;
	}

	static string Pic(string path)
	{
		return Screen.Find(path).GetComponent<UISprite>().spriteName;
	}

	static bool Shown(string path)
	{
		GameObject go = Screen.Find(path);
		// A missing path counts as not shown rather than throwing.
		return go != null && go.activeInHierarchy;
	}

	static int FullCoins(string parent)
	{
		// Each of the ten bank coins shows PIC21104 when full.
		return Enumerable.Range(0, 10).Count(i => Pic(parent + "/Coin" + i) == "PIC21104");
	}

	static void Confirm(string path, string cost)
	{
		// Both taps must hit a live button, and the cost label is checked before paying.
		Assert.True(Screen.Tap(path));
		Assert.Equal(cost, Text("Confirm/Window/Cost"));
		Assert.True(Screen.Tap("Confirm/Window/OK"));
	}

	[Fact]
	public void MallTabsFillFromRatesAndBuy()
	{
		Lobby();
		MjSave save = MjSave.instance;
		Screen.Tap("Lobby/Menu/Mall");
		// each tab: its first item and how many items the server's rates give it
		string[] first = { "PICSHC01", "PICSHC01", "PICSHG01", "PICITD02", "PICITP02", "PICITE01", "PICITC01" };
		int[] count = { 8, 3, 6, 2, 1, 1, 1 };
		// The tabs run from last to first, so tab 0 is open for the Remark check that follows.
		for (int i = 6; i >= 0; i--)
		{
			Screen.Tap("Mall/Options/Option" + i);
			Assert.Equal(first[i], Pic("Mall/List/Item0/Icon"));
			// The list has eight slots; the count of visible slots must equal the items the rates
			// give that tab.
			Assert.Equal(count[i], Enumerable.Range(0, 8).Count(k => Shown("Mall/List/Item" + k)));
		}
		Assert.True(Shown("Mall/List/Item1/Remark") && Text("Mall/List/Item1/Remark") == "+10%");
		// the arrows scroll: the third step right flips the list by one item
		for (int i = 0; i < 3; i++)
			Screen.Tap("Mall/Right");
		Assert.Equal("33,000", Text("Mall/List/Item0/Count"));

		// 100 gems for coins with 30 gems: the server refuses, nothing paid
		int coin = save.coin, gem = save.gem;
		Screen.Tap("Mall/Options/Option1");
		// 100 gems against 30 is refused by the server.
		Confirm("Mall/List/Item2", "100 寶石");
		Assert.Equal((coin, gem), (save.coin, save.gem));
		// 10 gems for 10,000 coins
		Confirm("Mall/List/Item0", "10 寶石");
		Assert.Equal((coin + 10000, gem - 10), (save.coin, save.gem));
		Assert.Equal("獲得金幣 10,000", Text("Notice/Window/Text"));
		Assert.Equal((coin + 10000).ToString("N0"), Text("Lobby/Coin"));

		// a wallpaper for 5,000 coins: owned and shown bought, not for sale again
		Screen.Tap("Mall/Options/Option3");
		Assert.False(Shown("Mall/List/Item0/Bought"));
		Confirm("Mall/List/Item0", "5,000 金幣");
		// The earlier +10,000 less the 5,000 price gives coin + 5,000.
		Assert.Equal(coin + 5000, save.coin);
		Assert.Equal(1, GameServer.ItemList["PICITD02"].AsInt);
		Assert.True(Shown("Mall/List/Item0/Bought"));
		Screen.Tap("Mall/List/Item0");
		// A bought wallpaper opens no confirm, so it cannot be paid for twice.
		Assert.False(Shown("Confirm/Window"));

		// gems go to billing: unpaid adds nothing, paid adds the pack
		Screen.Tap("Mall/Options/Option2");
		Screen.Tap("Mall/List/Item1");
		Assert.Equal(gem - 10, save.gem);
		ZalladexIAP.IapController.instance.answerPaid = true;
		try
		{
			Screen.Tap("Mall/List/Item1");
		}
		finally
		{
			// Billing is reset even if the tap throws, so later tests see unpaid answers.
			ZalladexIAP.IapController.instance.answerPaid = false;
		}
		Assert.Equal(gem - 10 + 600, save.gem);
	}

	[Fact]
	public void BankCollectsAndUpgrades()
	{
		Lobby();
		MjSave save = MjSave.instance;
		Screen.Tap("Lobby/Menu/Bank");
		// three hours since the last collect: five of ten coins, three hours to go
		Assert.Equal("Lv1", Text("Bank/Level"));
		// At Lv1 each full coin is worth 20: 5 × 20 = 100 now, 10 × 20 = 200 when full.
		Assert.Equal("目前產量\n20\n下一級產量\n200", Text("Bank/Production"));
		Assert.StartsWith("02:59:", Text("Bank/Timer"));
		Assert.Equal(5, FullCoins("Bank"));

		int coin = save.coin;
		Screen.Tap("Bank/Collect");
		Assert.Equal(coin + 100, save.coin);
		Assert.Equal(0, FullCoins("Bank"));
		// After a collect, the timer restarts at the full six hours.
		Assert.Equal("06:00:00", Text("Bank/Timer"));
		Assert.Equal("獲得金幣 100", Text("Notice/Window/Text"));
		// The notice is allowed to close, so the next notice text is fresh.
		EngineHost.Run(1.6f);

		Confirm("Bank/Upgrade", "2,000 金幣");
		// The 100 collected less the 2,000 upgrade.
		Assert.Equal(coin + 100 - 2000, save.coin);
		Assert.Equal("Lv2", Text("Bank/Level"));
		Assert.Equal("目前產量\n200\n下一級產量\n500", Text("Bank/Production"));
		Assert.Equal("金庫升級 Lv2", Text("Notice/Window/Text"));
		EngineHost.Run(1.6f);

		// without the coins: a notice, nothing paid, the level kept
		save.coin = 4000;
		Confirm("Bank/Upgrade", "5,000 金幣");
		Assert.Equal("金幣不足", Text("Notice/Window/Text"));
		Assert.Equal(4000, save.coin);
		Assert.Equal(2, GameServer.BuildList[0].rank);
		Assert.Equal("Lv2", Text("Bank/Level"));
	}

	[Fact]
	public void RankSwitchesBoardAndScopeAndFlips()
	{
		Lobby();
		Screen.Tap("Lobby/Menu/Rank");
		// the coin board, world: 12 others and the player (8th), ten rows
		Assert.Equal(("1", "Lin", "420,000"), (Text("Rank/List/Row0/Rank"), Text("Rank/List/Row0/Name"), Text("Rank/List/Row0/Value")));
		// Row7 is zero-based, which is the 8th place.
		Assert.Equal("Player", Text("Rank/List/Row7/Name"));
		Assert.Equal("8", Text("Rank/MyRank"));
		Assert.Equal(MjSave.instance.coin.ToString("N0"), Text("Rank/CompareValue"));

		// friends, then the level board among friends
		Screen.Tap("Rank/Tabs/Friends");
		Assert.Equal(new[] { "Chen", "Mei", "Player" }, Enumerable.Range(0, 10).Where(i => Shown("Rank/List/Row" + i)).Select(i => Text("Rank/List/Row" + i + "/Name")));
		Screen.Tap("Rank/Tabs/Level");
		Assert.Equal(("Chen", "9"), (Text("Rank/List/Row0/Name"), Text("Rank/List/Row0/Value")));
		Assert.Equal(("5", "3"), (Text("Rank/CompareValue"), Text("Rank/MyRank")));
		Assert.Equal("我的成績", Text("Rank/CompareTitle"));
		Screen.Tap("Rank/Tabs/Weekly");
		Assert.Equal(("Chen", "26,000", "8,000"), (Text("Rank/List/Row0/Name"), Text("Rank/List/Row0/Value"), Text("Rank/CompareValue")));

		// around me on the coin board: five places either side of the 8th
		Screen.Tap("Rank/Tabs/Coin");
		Screen.Tap("Rank/Tabs/AroundMe");
		// Five places above the 8th is rank 3, and ten rows are filled.
		Assert.Equal("3", Text("Rank/List/Row0/Rank"));
		Assert.Equal(10, Enumerable.Range(0, 10).Count(i => Shown("Rank/List/Row" + i)));

		// the world list flips one row down after scrolling past it, and back
		Screen.Tap("Rank/Tabs/World");
		UIScrollView list = Screen.Find("Rank/List").GetComponent<UIScrollView>();
		for (int i = 0; i < 4; i++)
		{
			// Four scroll steps move the list one row on; two steps back return it to rank 1.
			list.Scroll(1f);
			EngineHost.Step(0.05f);
		}
		Assert.Equal("2", Text("Rank/List/Row0/Rank"));
		for (int i = 0; i < 2; i++)
		{
			list.Scroll(-1f);
			EngineHost.Step(0.05f);
		}
		Assert.Equal("1", Text("Rank/List/Row0/Rank"));
	}

	[Fact]
	public void MissionCollectsWhenComplete()
	{
		Lobby();
		MjSave save = MjSave.instance;
		Screen.Tap("Lobby/Menu/Mission");
		Assert.Equal("Play 1 game\n(0/1)", Text("Mission/Info"));
		Assert.Equal(("2,000", "100"), (Text("Mission/Coin"), Text("Mission/Exp")));
		Assert.False(Screen.Tap("Mission/Collect"));

		// a game played completes it
		GameServer.LastMission.complete = 1;
		Screen.Tap("Mission/Close");
		Screen.Tap("Lobby/Menu/Mission");
		int coin = save.coin, xp = GameServer.playerStats["xp"].AsInt;
		Assert.True(Screen.Tap("Mission/Collect"));
		Assert.Equal(coin + 2000, save.coin);
		Assert.Equal(xp + 100, GameServer.playerStats["xp"].AsInt);
		// The XP notice comes first; the coin notice follows 1.6 s later.
		Assert.Equal("獲得[0000D4]100 [FF0000]XP", Text("Notice/Window/Text"));
		EngineHost.Run(1.6f);
		Assert.Equal("獲得[0000D4]2,000[-] 金幣", Text("Notice/Window/Text"));
		Assert.Equal("Play 3 games\n(0/3)", Text("Mission/Info"));
		Assert.False(Shown("Mission/Collect"));
	}

	[Fact]
	public void DeskAppliesWallpaperAndTileBack()
	{
		Lobby();
		Screen.Tap("Lobby/Menu/DeskTab");
		EngineHost.Run(0.5f);
		// the default and the owned wallpaper; the first centred and selected
		Assert.Equal(("PICITD01", "PICITD03"), (Pic("DeskTab/List/Item#1/Icon"), Pic("DeskTab/List/Item#2/Icon")));
		Assert.True(Shown("DeskTab/List/Item#1/Selected") && Shown("DeskTab/List/Item#1/InUse"));
		Screen.Tap("DeskTab/List/Item#2");
		Assert.True(Shown("DeskTab/List/Item#2/Selected") && !Shown("DeskTab/List/Item#1/Selected"));
		Screen.Tap("DeskTab/Apply");
		Assert.Equal("PICITD03", Screen.Find("Desk/Wallpaper").GetComponent<SpriteRenderer>().sprite.name);
		Assert.Equal("PICITD03", PlayerPrefs.GetString("wallpaper"));

		// a tile back on every pooled tile of each kind
		MjTextureController.instance.SetTile("PICITP05");
		Assert.Equal("PICITP05", MjSave.instance.tileback);
		Assert.All(ObjectPool.instance.GetList("stand"), o => Assert.Equal("PICITP05-stand", ((SpriteSet)o).sprite[1].sprite.name));
		Assert.All(ObjectPool.instance.GetList("facedownLR"), o => Assert.Equal("PICITP05-faceDownH", ((SpriteSet)o).sprite[1].sprite.name));

		// the next start applies both
		MjSave.save();
		global::Scene.Load();
		// A zero step runs the reloaded scene's start, which applies the saved wallpaper and tile
		// back.
		EngineHost.Step(0f);
		Assert.Equal("PICITD03", Screen.Find("Desk/Wallpaper").GetComponent<SpriteRenderer>().sprite.name);
		Assert.All(ObjectPool.instance.GetList("faceup"), o => Assert.Equal("PICITP05-faceUp", ((SpriteSet)o).sprite[1].sprite.name));
	}

	[Fact]
	public void SmallPanelsShowWhatTheirCodeFills()
	{
		Lobby();
		TextWriter err = Console.Error;
		StringWriter log = new StringWriter();
		// Console.Error is swapped to capture the log lines these panels print; it is restored in
		// finally for later tests.
		Console.SetError(log);
		try
		{
			// the gold box: the coin bank's gold now and next, its coins, the VIP button
			Screen.Tap("Lobby/Menu/GoldBox");
			// At Lv1 the bank holds 100 of 200; the next level's 200 shows as 20+180.
			Assert.Equal(("100/200", "Lv1", "20+180", "Lv2"), (Text("GoldBox/NowGold"), Text("GoldBox/NowLevel"), Text("GoldBox/NextGold"), Text("GoldBox/NextLevel")));
			Assert.Equal(5, FullCoins("GoldBox"));
			Assert.Equal("開通VIP", Text("GoldBox/Vip/Label"));
			// reopened after the bank's collect and upgrade: the bank as it is now
			Screen.Tap("GoldBox/Close");
			Screen.Tap("Lobby/Menu/Bank");
			Screen.Tap("Bank/Collect");
			Confirm("Bank/Upgrade", "2,000 金幣");
			Screen.Tap("Bank/Close");
			Screen.Tap("Lobby/Menu/GoldBox");
			// After collect and upgrade, the bank holds 0 of Lv2's 2,000, and Lv3's 500 shows as
			// 200+300.
			Assert.Equal(("0/2000", "Lv2", "200+300", "Lv3"), (Text("GoldBox/NowGold"), Text("GoldBox/NowLevel"), Text("GoldBox/NextGold"), Text("GoldBox/NextLevel")));
			Assert.Equal(0, FullCoins("GoldBox"));
			Screen.Tap("GoldBox/Collect");
			Screen.Tap("Lobby/Menu/Upgrade");
			Assert.Equal(("ICNIT001", "數量：10"), (Pic("Upgrade/Icon"), Text("Upgrade/Message")));
			Screen.Tap("Upgrade/Upgrade");
			Screen.Tap("Lobby/Menu/Vip");
			Assert.Equal(("ICNIT001", "數量：10"), (Pic("Vip/Icon"), Text("Vip/Message")));
			Screen.Tap("Vip/Confirm");
			Screen.Tap("Lobby/Menu/Act");
			Assert.Equal("Go To Studio", Text("Act/Title"));
			Screen.Tap("Act/Banner");
		}
		finally
		{
			Console.SetError(err);
		}
		Assert.Contains("P5UI_211 OnCollectClick", log.ToString());
		Assert.Contains("P5UI_212 OnUpgradeClick , type = stone , 10", log.ToString());
		Assert.Contains("P5UI_213 OnConfirmClick , type = stone , 10", log.ToString());
		Assert.Contains("P5UI_Act OnBannerClick , key = http://www.studio.example/", log.ToString());

		// the friend panel grows its lobby button while open
		Transform button = Screen.Find("Lobby/Menu/Friend").transform;
		Screen.Tap("Lobby/Menu/Friend");
		EngineHost.Run(1f);
		// The lobby button grows to 1.25 while the panel is open and returns to 1 after closing,
		// compared to three decimals.
		Assert.Equal(1.25f, button.localScale.x, 3);
		Screen.Tap("Friend/Close");
		EngineHost.Run(1f);
		Assert.Equal(1f, button.localScale.x, 3);
	}
}
