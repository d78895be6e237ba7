/*
 * Drives the lobby by taps on the shared scene and checks the text each screen shows against the
 * account and the server's stats. Each test starts from Fresh.Scene, and a screen reported as "not
 * shown" marks a tap that opened nothing or moved play elsewhere.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

[Collection("Scene")]
public class LobbyTests
{
	// Runs until the notice shows that text (at most 10 s)
	static bool NoticeShows(string text)
	{
		// Polls in 0.1 s steps at most 100 times, then checks once more, so a timeout returns
		// false for the caller to assert.
		for (int i = 0; i < 100 && !Screen.Show("Notice").Contains(text); i++)
			EngineHost.Run(0.1f);
		return Screen.Show("Notice").Contains(text);
	}

	[Fact]
	public void SignInShowsTheAccountChecksInOpensMailAndSchedulesComeBack()
	{
		Fresh.Scene();
		// No engine time has run yet, so the fresh account is shown before the check-in reward is
		// added.
		Assert.Contains("Name=\"Player\"  Level=\"5\"  TitleBack=TLB00001  Title=TLE00001  Coin=\"50,000\"  Gem=\"30\"", Screen.Show("Lobby"));
		Assert.Contains("每日簽到", Screen.Show("Notice"));
		Assert.True(NoticeShows("獲得金幣"));
		int reward = GameServer.playerInfo.checkinRewardO;
		Assert.Contains("獲得金幣 " + reward.ToString("N0"), Screen.Show("Notice"));
		// The reward is added to the 50,000 start: a reward of 1,000 would show Coin="51,000",
		// with the separator that "N0" gives.
		Assert.Contains("Coin=\"" + (50000 + reward).ToString("N0") + "\"", Screen.Show("Lobby"));
		Assert.Contains("Mail: Window=mailWindow", Screen.Show("Mail"));
		Assert.Contains("Lobby/Menu/Hall", Screen.Show("Lobby"));
		var scheduled = Assert.Single(UM_NotificationController.instance.scheduled);
		Assert.Equal(("麻將大街", "金庫的金幣滿了，快回來領取吧！"), (scheduled.title, scheduled.message));
		// 10,800 s is three hours; the range leaves 10 s of slack below it.
		Assert.InRange(scheduled.seconds, 10790, 10800);
	}

	[Fact]
	public void HallOpensStagesByCoinsAndWinsAndAnOpenOneStartsAPaidGame()
	{
		Fresh.Scene();
		EngineHost.Run(6f);
		int coin = MjSave.instance.coin;
		Screen.Tap("Lobby/Menu/Hall");
		string hall = Screen.Show("Hall");
		// 19 wins: stage 6 (16 wins) is the highest open, stage 7 needs 32 and stage 8 64
		Assert.Contains("Hall/Stage0 (tap): stageButton  Point=\"6\"  Base=\"18\"\n", hall.Replace("\r", ""));
		Assert.Contains("Hall/Stage0/Word: W0=PICCmn09a  W2=PICCmn08f  W3=PICCmn09b", hall);
		Assert.Contains("Hall/Stage1 (tap): stageButton(grey)  Point=\"8\"  Base=\"24\"  Wins=\"19/32\"  NeedCoin=\"400\"", hall);
		Assert.Contains("Hall/Stage2 (tap): stageButton(grey)  Point=\"10\"  Base=\"30\"  Wins=\"19/64\"  NeedCoin=\"500\"", hall);
		// A greyed stage takes no coins and opens no table; the open one charges its Base of 18 to
		// the account and to the server alike.
		Screen.Tap("Hall/Stage1");
		Assert.Equal(coin, MjSave.instance.coin);
		Assert.StartsWith("not shown", Screen.Show("Table"));
		Screen.Tap("Hall/Stage0");
		Assert.Equal(5, MainHall.activeStage);
		Assert.Equal(coin - 18, MjSave.instance.coin);
		Assert.Equal(coin - 18, GameServer.playerStats["coin"].AsInt);
		Assert.StartsWith("not shown", Screen.Show("Lobby"));
		Assert.DoesNotContain("not shown", Screen.Show("Table"));
	}

	[Fact]
	public void NormalGameListStartsAGameFromAnActiveItemOnly()
	{
		Fresh.Scene();
		EngineHost.Run(6f);
		Screen.Tap("Lobby/Menu/NormalGame");
		string list = Screen.Show("NormalGame");
		Assert.Contains("Item0 (tap): normalStage  Point=\"1,111\"  Base=\"2,222\"  Condition=\"Condition A\"  NeedCoin=\"3,333\"  Stage=\"1\"", list);
		Assert.Contains("Item1 (tap): normalStage  Point=\"4,444\"", list);
		Assert.Contains("Item2 (tap): normalStage(grey)  Point=\"7,777\"", list);
		// The greyed Item2 does nothing; the active Item1 closes the list and starts a
		// single-player game.
		Screen.Tap("NormalGame/Item2");
		Assert.StartsWith("not shown", Screen.Show("Table"));
		Screen.Tap("NormalGame/Item1");
		Assert.StartsWith("not shown", Screen.Show("NormalGame"));
		Assert.Equal(GameMode.SinglePlayer, MjGameControl.GameMode);
		EngineHost.Run(6f);
		Assert.Contains("Table/Hand0/stand", Screen.Show("Table"));
	}

	[Fact]
	public void LogoutAsksByLinkAndResumeRestartsAfterFifteenMinutes()
	{
		Fresh.Scene();
		EngineHost.Run(6f);
		MjHUD hud = MjHUD.instance;
		Screen.Tap("Lobby/Menu/Logout");
		// With no googleID, logout only warns, and Cancel keeps the same HUD instance.
		Assert.Contains("帳號尚未綁定", Screen.Show("Confirm"));
		Screen.Tap("Confirm/Window/Cancel");
		Assert.Same(hud, MjHUD.instance);
		GameServer.playerInfo.googleID = "g.1";
		PlayerPrefs.SetString("log", "g.1");
		MjSave.instance.wallpaper = "PICITD03";
		MjSave.save();
		Screen.Tap("Lobby/Menu/Logout");
		Assert.Contains("Message=\"確定要登出嗎？\"", Screen.Show("Confirm"));
		Screen.Tap("Confirm/Window/OK");
		// OK rebuilds the HUD, drops the saved sign-in key and returns the wallpaper to PICITD01.
		Assert.NotSame(hud, MjHUD.instance);
		Assert.False(PlayerPrefs.HasKey("log"));
		Assert.Equal("PICITD01", MjSave.instance.wallpaper);
		Assert.Contains("Name=\"Player\"", Screen.Show("Lobby"));

		hud = MjHUD.instance;
		FieldInfo suspend = typeof(MjHUD).GetField("suspendTime", BindingFlags.Instance | BindingFlags.NonPublic);
		// suspendTime is written after Focus(false), so regaining focus reads the test's value: 14
		// minutes away keeps the HUD, 16 minutes rebuilds it.
		EngineHost.Focus(false);
		suspend.SetValue(hud, DateTime.Now.AddMinutes(-14));
		EngineHost.Focus(true);
		Assert.Same(hud, MjHUD.instance);
		EngineHost.Focus(false);
		suspend.SetValue(hud, DateTime.Now.AddMinutes(-16));
		EngineHost.Focus(true);
		Assert.NotSame(hud, MjHUD.instance);
	}

	[Fact]
	public void OfferwallGemsAreAddedAndClosingItPollsTheMail()
	{
		Fresh.Scene();
		EngineHost.Run(6f);
		// The gems are added to the fresh account's 30: 30 + 5 = 35.
		OfferwallButton.gemCallback(5);
		Assert.Contains("Text=\"獲得 5 寶石\"", Screen.Show("Notice"));
		Assert.Contains("Gem=\"35\"", Screen.Show("Lobby"));
		EngineHost.Run(2f);
		int preloads = OfferwallButton.preloads;
		// With every mail read, closing the offerwall preloads it again and leaves no notice after
		// 7 s; one unread mail then brings a notice.
		Array.ForEach(GameServer.Mail, m => m.isRead = true);
		OfferwallButton.tapjoyCallback();
		Assert.Equal(preloads + 1, OfferwallButton.preloads);
		EngineHost.Run(7f);
		Assert.StartsWith("not shown", Screen.Show("Notice/Window"));
		GameServer.Mail[0].isRead = false;
		Assert.True(NoticeShows("任務獎勵已送到信箱"));
	}
}
