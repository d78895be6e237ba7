/*
 * Holds the player's figures as one instance, created on first access. That first access copies
 * name, title, level, coin, gem and the win and top stats from GameServer's player data. It reads
 * the wallpaper and tile back choices from PlayerPrefs, with fixed defaults, and looks up the
 * owned coin and xp boosters. Reset drops the instance and the two saved choices, so the next
 * access reloads everything; save writes only those two choices back. Spending and earning change
 * the in-memory coin or gem count and refresh the HUD when one exists.
 */
using ZallaDexLogin;
using UnityEngine;

// The player's save: the signed-in account plus the device's choices
public class MjSave
{
    static MjSave _instance;
    public static MjSave instance { get { return _instance ?? (_instance = new MjSave()); } }

    public string playerName;
    public string playerTitle;
    public int level;
    public int coin;
    public int topCoin;
    public int gem;
    public int win;
    public int topPoint;
    public string coinUp;
    public string xpUp;
    public string wallpaper;
    public string tileback;

    MjSave()
    {
        playerName = GameServer.playerInfo.nick;
        // An empty or missing title becomes null.
        playerTitle = string.IsNullOrEmpty(GameServer.playerInfo.title) ? null : GameServer.playerInfo.title;
        level = Stat("playerLvl");
        coin = Stat("coin");
        gem = Stat("gem");
        win = Stat("win");
        topCoin = Stat("topCoin");
        topPoint = Stat("topPoint");
        wallpaper = PlayerPrefs.HasKey("wallpaper") ? PlayerPrefs.GetString("wallpaper") : "PICITD01";
        tileback = PlayerPrefs.HasKey("tileback") ? PlayerPrefs.GetString("tileback") : "PICITP01";
        FetchItem();
    }

    static int Stat(string key)
    {
        // A stat missing from the player data reads as 0.
        return GameServer.playerStats[key] == null ? 0 : GameServer.playerStats[key].AsInt;
    }

    static string Owned(System.Collections.Generic.List<string> ids)
    {
        foreach (string id in ids)
        {
            // The first listed id with a positive count wins, so list order decides which booster
            // is used when several are owned.
            if (GameServer.ItemList[id] != null && GameServer.ItemList[id].AsInt > 0)
                return id;
        }
        return null;
    }

    public void FetchItem()
    {
        coinUp = Owned(P5UI_210_Mall.coinUp);
        xpUp = Owned(P5UI_210_Mall.xpUp);
    }

    public static void save()
    {
        PlayerPrefs.SetString("wallpaper", instance.wallpaper);
        PlayerPrefs.SetString("tileback", instance.tileback);
    }

    public static void Reset()
    {
        _instance = null;
        PlayerPrefs.DeleteKey("wallpaper");
        PlayerPrefs.DeleteKey("tileback");
    }

    // Game speed 1..5, 3 is real time
    public static void SetGameSpeed(int speed)
    {
        // Maps 1..5 to scales 0.5, 0.75, 1, 1.25 and 1.5. Other speeds are clamped first, e.g. 9
        // gives 1.5 and 0 gives 0.5.
        Time.timeScale = 0.5f + (System.Math.Clamp(speed, 1, 5) - 1) * 0.25f;
    }

    public static bool canAfford(ItemCost cost)
    {
        return (cost.currency == InGameCurrency.coin ? instance.coin : instance.gem) >= cost.amount;
    }

    public static void pay(ItemCost cost)
    {
        earnCurrency(cost.currency, -cost.amount);
    }

    public static void earnCurrency(InGameCurrency currency, int amount)
    {
        if (currency == InGameCurrency.coin)
            instance.coin += amount;
        else
            instance.gem += amount;
        if (MjHUD.instance != null)
            MjHUD.instance.updateHUD();
    }
}
