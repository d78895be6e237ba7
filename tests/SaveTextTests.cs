using System.Collections.Generic;
using TextLocalization;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

[Collection("Scene")]
public class SaveTextTests
{
	static T Make<T>(string name, GameObject parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	// A fresh account and save; a HUD showing coins and gems when withHud
	static MjHUD Fresh(bool withHud)
	{
		EngineHost.Reset();
		PlayerPrefs.DeleteAll();
		GameServer.SignIn();
		MjSave.Reset();
		MjHUD.instance = null;
		if (!withHud)
			return null;
		GameObject go = new GameObject("hud");
		go.SetActive(false);
		MjHUD hud = go.AddComponent<MjHUD>();
		hud.background = new GameObject("bg");
		hud.m_CoinValue = Make<UILabel>("coin", go);
		hud.m_StoneValue = Make<UILabel>("gem", go);
		hud.m_StoneValue2 = Make<UILabel>("gem2", go);
		go.SetActive(true);
		return hud;
	}

	[Fact]
	public void PayEarnAndAffordEachCurrency()
	{
		MjHUD hud = Fresh(true);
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
		Fresh(false);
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
		Fresh(false);
		GameObject root = new GameObject("confirm");
		root.SetActive(false);
		ConfirmationWindow cw = root.AddComponent<ConfirmationWindow>();
		cw.window = new GameObject("window");
		cw.window.transform.parent = root.transform;
		cw.message = Make<UILabel>("message", cw.window);
		cw.cost = Make<UILabel>("cost", cw.window);
		cw.okButton = new GameObject("ok");
		cw.cancelButton = new GameObject("cancel");
		cw.okButton.transform.parent = cw.cancelButton.transform.parent = cw.window.transform;
		root.SetActive(true);

		List<bool> answers = new List<bool>();
		ConfirmationWindow.Create("buy?", new ItemCost(InGameCurrency.gem, 20), answers.Add);
		Assert.True(cw.window.activeSelf && cw.cost.gameObject.activeSelf);
		Assert.Equal("buy?", cw.message.text);
		Assert.Equal("20 寶石", cw.cost.text);
		cw.okButton.SendMessage("OnClick");
		cw.okButton.SendMessage("OnClick");
		Assert.Equal(new List<bool> { true }, answers);
		Assert.False(cw.window.activeSelf);

		ConfirmationWindow.Create("quit?", answers.Add);
		Assert.False(cw.cost.gameObject.activeSelf);
		cw.cancelButton.SendMessage("OnClick");
		cw.okButton.SendMessage("OnClick");
		Assert.Equal(new List<bool> { true, false }, answers);
	}
}
