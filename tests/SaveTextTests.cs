/*
 * Checks that MjSave picks its boosters from the server's item counts and that Language looks up,
 * falls back and formats texts. Item queries update GameServer.ItemList, and FetchItem reads the
 * new counts.
 */
using TextLocalization;
using UnityEngine;
using Xunit;
using ZallaDexLogin;

[Collection("Scene")]
public class SaveTextTests
{
	[Fact]
	public void FetchItemPicksOwnedBoostersAndDropsUsedUp()
	{
		Fresh.Scene();
		// A non-null start value, so the Null check proves the callback ran and reported no error.
		string error = "none";
		GameServer.itemQuery(new ItemQuery(ItemAction.buy, "ITE01", 1), (e, m) => error = e);
		Assert.Null(error);
		foreach (string id in P5UI_210_Mall.coinUp)
			GameServer.ItemList[id].AsInt = id == "ITC04" ? 1 : 0;
		MjSave.instance.FetchItem();
		Assert.Equal("ITC04", MjSave.instance.coinUp);
		Assert.Equal("ITE01", MjSave.instance.xpUp);

		// Using the only ITC04 brings its count to 0, so FetchItem clears coinUp.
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
		// An unknown key comes back as itself.
		Assert.Equal("RESULT99", Language.text("RESULT99"));
		Assert.Equal("獲得 金幣加成 x1.2", Language.text(new string[] { "getItem", "ITC01" }));
		Assert.Equal("獲得 TRO001", Language.text(new string[] { "getItem", "TRO001" }));
		// 3725 seconds is 1 hour, 2 minutes and 5 seconds.
		Assert.Equal("01:02:05", Language.timer(3725));
	}
}
