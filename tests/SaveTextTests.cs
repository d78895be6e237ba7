using System.Collections.Generic;
using TextLocalization;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

[Collection("Scene")]
public class SaveTextTests
{
	[Fact]
	public void PayEarnAndAffordEachCurrency()
	{
		Fresh.Scene();
		MjHUD hud = MjHUD.instance;
		MjSave save = MjSave.instance;
		int coin = save.coin, gem = save.gem;
		Assert.Equal(GameServer.playerStats["coin"].AsInt, coin);
		Assert.True(MjSave.canAfford(new ItemCost(InGameCurrency.coin, coin)));
		Assert.False(MjSave.canAfford(new ItemCost(InGameCurrency.coin, coin + 1)));
		Assert.True(MjSave.canAfford(new ItemCost(InGameCurrency.gem, gem)));
		Assert.False(MjSave.canAfford(new ItemCost(InGameCurrency.gem, gem + 1)));

		MjSave.pay(new ItemCost(InGameCurrency.coin, 1500));
		MjSave.earnCurrency(InGameCurrency.gem, 7);
		Assert.Equal(coin - 1500, save.coin);
		Assert.Equal(gem + 7, save.gem);
		Assert.Equal(StringFunction.MjCoinString(coin - 1500), hud.m_CoinValue.text);
		Assert.Equal((gem + 7).ToString(), hud.m_StoneValue.text);

		MjSave.pay(new ItemCost(InGameCurrency.gem, gem + 7));
		MjSave.earnCurrency(InGameCurrency.coin, 200);
		Assert.Equal(0, save.gem);
		Assert.Equal(coin - 1300, save.coin);
		Assert.Equal("0", hud.m_StoneValue2.text);
		Assert.False(MjSave.canAfford(new ItemCost(InGameCurrency.gem, 1)));
	}

	[Fact]
	public void FetchItemPicksOwnedBoostersAndDropsUsedUp()
	{
		Fresh.Scene();
		string error = "none";
		GameServer.itemQuery(new ItemQuery(ItemAction.buy, "ITE01", 1), (e, m) => error = e);
		Assert.Null(error);
		foreach (string id in P5UI_210_Mall.coinUp)
			GameServer.ItemList[id].AsInt = id == "ITC04" ? 1 : 0;
		MjSave.instance.FetchItem();
		Assert.Equal("ITC04", MjSave.instance.coinUp);
		Assert.Equal("ITE01", MjSave.instance.xpUp);

		GameServer.itemQuery(new ItemQuery(ItemAction.use, "ITC04", 1), (e, m) => error = e);
		MjSave.instance.FetchItem();
		Assert.Null(MjSave.instance.coinUp);
		Assert.Equal("ITE01", MjSave.instance.xpUp);
	}

	[Fact]
	public void LanguageTextFallsBackAndFormats()
	{
		PlayerPrefs.DeleteAll();
		Assert.Equal("自摸", Language.text("RESULT06"));
		Assert.Equal("RESULT99", Language.text("RESULT99"));
		Assert.Equal("獲得 金幣加成 x1.2", Language.text(new string[] { "getItem", "ITC01" }));
		Assert.Equal("獲得 TRO001", Language.text(new string[] { "getItem", "TRO001" }));
		Assert.Equal("01:02:05", Language.timer(3725));

		bool updated = false;
		System.Action onUpdate = () => updated = true;
		SystemSettings.SettingData.instance.onLanguageUpdate += onUpdate;
		SystemSettings.SettingData.instance.language = "en";
		SystemSettings.SettingData.instance.onLanguageUpdate -= onUpdate;
		Assert.True(updated);
		Assert.Equal("Self-drawn", Language.text("RESULT06"));
		Assert.Equal("0.25", Language.text("ad1"));
		PlayerPrefs.DeleteAll();
	}

	[Fact]
	public void ScoringAndHallStrings()
	{
		Assert.Equal("1,234,567", StringFunction.MjCoinString(1234567));
		Assert.Equal("+1,500", StringFunction.MjStringChange(1500));
		Assert.Equal("-300", StringFunction.MjStringChange(-300));
		Assert.Equal("0", StringFunction.ChangeString(0));
		Assert.Equal("１６台", StringFunction.toFullWidthString(16) + "台");
	}

	[Fact]
	public void ConfirmationCallsBackOnceWithTheAnswer()
	{
		Fresh.Scene();
		List<bool> answers = new List<bool>();
		ConfirmationWindow.Create("buy?", new ItemCost(InGameCurrency.gem, 20), answers.Add);
		Assert.Contains("Message=\"buy?\"  Cost=\"20 寶石\"", Screen.Show("Confirm"));
		Assert.True(Screen.Tap("Confirm/Window/OK"));
		Assert.False(Screen.Tap("Confirm/Window/OK"));
		Assert.Equal(new List<bool> { true }, answers);

		ConfirmationWindow.Create("quit?", answers.Add);
		Assert.DoesNotContain("Cost=", Screen.Show("Confirm"));
		Assert.True(Screen.Tap("Confirm/Window/Cancel"));
		Assert.Equal(new List<bool> { true, false }, answers);
	}
}
