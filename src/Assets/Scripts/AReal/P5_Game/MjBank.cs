/*
 * Runs the coin-producing building panel; every method reads GameServer.BuildList[0] and the
 * BuildReq table. OnEnable shows the level, the filled slots and the current and next production
 * rates, and starts a 21600-second countdown from the building's cooldown, which Update then
 * refreshes. Upgrade either completes directly or confirms a cost and then sends an upgrade query
 * followed by a complete query. Collect credits the reward from the server reply. A successful
 * upgrade or collect re-runs OnEnable to redraw the panel.
 */
using ZallaDexLogin;
using UnityEngine;
using SimpleJSON;
using System.Text;

public class MjBank : MonoBehaviour {
    public UILabel lvLabel;
    public UILabel des;
    public UILabel timerLabel;
    public GameObject upgradeButton;

    public UISprite[] coinSprites = new UISprite[10];

    /// <summary>
    /// Set by Upgrade and read later by OnUpgradeConfirm and onUpgradeBought, so those rely on
    /// Upgrade having run first.
    /// </summary>
    private ItemCost cost;
    bool countingDown;

    private void OnEnable() {
        Debug.Log("if build list is null?" + GameServer.BuildList.Length);
        lvLabel.text = "Lv" + GameServer.BuildList[0].rank;
        SetCoinSprite(FullSlots());

        StringBuilder sb = new StringBuilder();
        sb.Append(TextLocalization.Language.text("prodRate")).Append("\n");
        sb.Append(StringFunction.MjCoinString(productionAt(GameServer.BuildList[0].rank))).Append("\n");
        sb.Append(TextLocalization.Language.text("prodRateNext")).Append("\n");
        sb.Append(StringFunction.MjCoinString(productionAt(GameServer.BuildList[0].rank+1)));

        des.text = sb.ToString();

        // The upgrade button is hidden from rank 200 on.
        if(GameServer.BuildList[0].rank > 199){
            upgradeButton.SetActive(false);
        }

        // Example: a cooldown 7200 s ago leaves 21600 - 7200 = 14400 s to show.
        double countdown = 21600 - (GameServer.ServerTime - GameServer.BuildList[0].cooldown).TotalSeconds;
        if(countdown <= 0) {
            timerLabel.text = "";
            countingDown = false;
        }else{
            timerLabel.text = TextLocalization.Language.timer((int)countdown);
            countingDown = true;
        }
    }

    void Update() {
        if (!countingDown) {
            return;
        }
        // The label refreshes on one frame in four.
        if (Time.frameCount % 4 > 0) {
            return;
        }

        double countdown = 21600 - (GameServer.ServerTime - GameServer.BuildList[0].cooldown).TotalSeconds;
        if(countdown <= 0) {
            timerLabel.text = "";
            countingDown = false;
        }else{
            timerLabel.text = TextLocalization.Language.timer((int)countdown);
        }
    }

    /// <summary>
    /// The first i_num coin sprites show as filled: 4 fills slots 0 to 3 and leaves 4 to 9 empty.
    /// </summary>
    public void SetCoinSprite(int i_num) {
        for(int i = 0; i < coinSprites.Length; i++) {
            if (i < i_num) {
                coinSprites[i].spriteName = "PIC21104";
            } else {
                coinSprites[i].spriteName = "PIC21103";
            }
        }
    }

    /// <summary>
    /// Linear search for the entry whose type is "coinProd" at the given rank; returns -1 when
    /// there is none.
    /// </summary>
    private static int GetBrIDX(int rank)
    {
        for (int i = 0; i < GameServer.BuildReq["array"].Count; i++)
        {
            if ((string)GameServer.BuildReq["array"][i]["type"] == "coinProd" && GameServer.BuildReq["array"][i]["rank"].AsInt == rank) {
                return i;
            }
        }
        return -1;
    }

    private ItemCost Cost()
    {
        // Looks up the entry for the next rank. A currency of "gem" charges gems and any other
        // value charges coins.
        int idx = GetBrIDX(GameServer.BuildList[0].rank + 1);
        return new ItemCost(((string)GameServer.BuildReq["array"][idx]["currency"] == "gem" ? InGameCurrency.gem : InGameCurrency.coin), GameServer.BuildReq["array"][idx]["price"].AsInt);
    }

    // The slots filled since the last collect: one every 2160 s, at most 10
    public static int FullSlots() {
        // Example: 5000 s since the cooldown gives 5000 / 2160 = 2 slots; 30000 s gives 13, capped
        // at 10.
        return System.Math.Min(10, (int)((GameServer.ServerTime - GameServer.BuildList[0].cooldown).TotalSeconds / 2160));
    }

    public static int productionAt(int rank) {
        // Ranks below 2 produce 20. Higher ranks produce a tenth of that rank's price, so a price
        // of 500 gives 50.
        if(rank < 2) {
            return 20;
        }
        int idx = GetBrIDX(rank);

        return GameServer.BuildReq["array"][idx]["price"].AsInt/10;
    }

    public void Upgrade() {
        // A positive upgrade field skips the confirmation and the cost, and sends a complete query
        // at once.
        if(GameServer.BuildList[0].upgrade > 0) {
            GameServer.buildQuery(new BuildQuery(BuildAction.complete, GameServer.BuildList[0].id, 0), onUpgradeComplete);
        } else {
            cost = Cost();
            ConfirmationWindow.Create(TextLocalization.Language.text("21202"), cost, OnUpgradeConfirm);
        }
    }

    private void OnUpgradeConfirm(bool confirm)
    {
        if (confirm == false)
            return;
        
        // Affordability is checked locally before any server call.
        if (!MjSave.canAfford(cost)) {
            TextEffect.Notice(TextLocalization.Language.text("cannotAfford"));
            return;
        }
        Loading.Show();
        GameServer.buildQuery(new BuildQuery(BuildAction.upgrade, GameServer.BuildList[0].id, GameServer.BuildList[0].type, 0), onUpgradeBought);
    }

    void onUpgradeBought(string error, string message) {
        if (error != null) {
            Loading.Hide();
            return;
        }
        // The complete query is sent as soon as the upgrade succeeds, and the cost is paid locally
        // only on that path. An upgrade error just hides the loading screen.
        GameServer.buildQuery(new BuildQuery(BuildAction.complete, GameServer.BuildList[0].id, 0), onUpgradeComplete);
        MjSave.pay(cost);
    }

    void onUpgradeComplete(string error, string message) {
        Loading.Hide();
        if (error != null) {
            return;
        }
        // Redraws the panel from the new rank.
        OnEnable();
        TextEffect.Notice(TextLocalization.Language.text("21110") + " Lv" + GameServer.BuildList[0].rank);
    }

    public void Collect() {
        Loading.Show();
        GameServer.buildQuery(new BuildQuery(BuildAction.collect, GameServer.BuildList[0].id, 0), onCollect);
    }

    void onCollect(string error, string message) {
        Loading.Hide();
        if (error != null) {
            return;
        }
        OnEnable();
        // The coin amount comes from the "reward" field of the reply JSON.
        int reward = JSONNode.Parse(message)["reward"].AsInt;
        MjSave.earnCurrency(InGameCurrency.coin, reward);
        TextEffect.Notice(TextLocalization.Language.text("getCoin") + StringFunction.MjCoinString(reward));
        // Recomputes the scheduled notice from the building's current cooldown.
        MjHUD.instance.UpdateLocalNotifications();
    }
}
