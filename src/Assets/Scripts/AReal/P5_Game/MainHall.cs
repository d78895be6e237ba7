/*
 * Builds the three stage buttons of the main hall from the player's coins and wins, and starts a
 * single-player game when one is clicked. Start points every button's click delegate at
 * OnItemClick. OnEnable picks the first stage of a three-stage window and sets each button active
 * or locked. OnItemClick sets the static stage fields, starts the game and then charges the entry
 * fee.
 */
using ZallaDexLogin;
using UnityEngine;

public class MainHall : MBehaviour
{
    public static int activeStage;
    public static int extraStage;
    public static int eStageDiff;
    public static bool godMode = false;

    public GameObject coinUp;
    public GameObject xpUP;
    public MainHallButton[] m_ItemList;

    public static string cUp;
    public static string xUp;

    /// <summary>
    /// Wins needed for each stage index; OnEnable reads up to index 19, since i is at most 17 after
    /// its step back and j is at most 2.
    /// </summary>
    static private int[] winRequired = new int[] {0, 1, 2, 5, 8, 16, 32, 64, 128, 168, 200, 256, 512, 1028, 2048, 4198, 9888, 14088, 20188, 28888};

    private void Start()
    {
        for (int i_Index = 0; i_Index < m_ItemList.Length; i_Index++)
        {
            m_ItemList[i_Index].d_OnItemClick = OnItemClick;
        }
    }

    private void OnEnable()
    {
        int i = 0;
        // Advances while the player has 50 times the next stage's point value in coins and enough
        // wins; for example, stopping at i = 3 becomes 2 below, so the buttons show stages 2, 3
        // and 4.
        while(i < 18 && MjSave.instance.coin >= (MjConfig.PointValue(i+1) * 50) && winRequired[i] <= MjSave.instance.win) {
            i++;
        }

        if(i > 0)
            i--;


        for (int j = 0; j < 3; j++) {
            int pval = MjConfig.PointValue(i + j);
            // Stage 0 ignores the win table and needs only 3 coins.
            if (i + j == 0)
            {
                m_ItemList[j].Setup(pval, pval*3, null, null, i + j, null, MjSave.instance.coin >= 3);
            }
            else if (MjSave.instance.coin >= (pval * 50) && winRequired[i + j] <= MjSave.instance.win) {
                m_ItemList[j].Setup(pval, pval*3, null, null, i + j, null, true);
            } else {
                // A locked button shows "wins/required" and the coin threshold of 50 times the
                // point value.
                m_ItemList[j].Setup(pval, pval*3, 
                                    MjSave.instance.win.ToString("N0") + '/' + winRequired[i + j].ToString("N0"), 
                                    StringFunction.MjCoinString(pval * 50), i + j, null, false);
            }
        }

        coinUp.SetActive(MjSave.instance.coinUp != null);
        xpUP.SetActive(MjSave.instance.xpUp != null);
    }

    private void OnItemClick(int i_key)
    {
        MainHall.activeStage = i_key;
        MainHall.extraStage = -1;
        MainHall.eStageDiff = -1;
        MainHall.godMode = false;
        MjGameControl.GameMode = GameMode.SinglePlayer;
        OpenPanelButton.Open(null);
        MjHUD.instance.SetActive(false);
        MjGameControl.instance.StartGame();

        // The fee is three times the stage's point value, taken after StartGame; onCoinSpent does
        // nothing with the stats reply.
        ItemCost cost = new ItemCost(InGameCurrency.coin, MjConfig.PointValue(activeStage)*3);
        MjSave.pay(cost);
        GameServer.statsQuery(new StatsQuery(StatsAction.spend, "coin", cost.amount), onCoinSpent);
    }

    void onCoinSpent(string error, string message)
    {
    }
}
