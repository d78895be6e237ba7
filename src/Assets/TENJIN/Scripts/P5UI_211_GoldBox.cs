/*
 * Shows a coin bank's current and next-rank production, refreshing the labels and a row of coin
 * icons each time the panel is enabled. OnEnable derives the figures from the first
 * GameServer.BuildList entry and MjBank, and SetNowInfo also fills the coins through
 * SetCoinSprite. The three button handlers only log.
 */
using UnityEngine;
using ZallaDexLogin;

public class P5UI_211_GoldBox : MonoBehaviour
{
    public UILabel m_NowGold;
    public UILabel m_NowLevel;
    public UILabel m_NowDes;
    public UILabel m_NextGold;
    public UILabel m_NextLevel;
    public UILabel m_NextDes;

    public GameObject m_VipButton;
    public GameObject m_CollectButton;
    public GameObject m_UpgradeButton;

    public UISprite[] m_CoinList;
	// Use this for initialization
	void Start ()
    {
        Init();
	}

    public void Init()
    {
        UIEventListener.Get(m_VipButton).onClick = OnVipClick;
        UIEventListener.Get(m_CollectButton).onClick = OnCollectClick;
        UIEventListener.Get(m_UpgradeButton).onClick = OnUpgradeClick;
        SetVipButtonText(false);
    }

    // The coin bank as it is now, each time the box opens
    void OnEnable()
    {
        BuildInfo t_bank = GameServer.BuildList[0];
        int t_gold = MjBank.productionAt(t_bank.rank);
        // The cap is ten times the rate, so the coin fill equals the full-slot count: rate 5 with
        // 3 full slots gives 15/50, then 150/50 = 3 coins.
        SetNowInfo(t_gold * MjBank.FullSlots(), t_gold * 10, t_bank.rank, TextLocalization.Language.text("prodRate"));
        // The second value is the gain at the next rank, so the label reads e.g. 5+2 when the next
        // rank yields 7.
        SetNextInfo(t_gold, MjBank.productionAt(t_bank.rank + 1) - t_gold, t_bank.rank + 1, TextLocalization.Language.text("prodRateNext"));
    }

    public void SetVipButtonText(bool i_IsBuy)
    {
        UILabel t_title = m_VipButton.GetComponentInChildren<UILabel>();
        if(i_IsBuy)
        {
            t_title.text = TextLocalization.Language.text("21119");
        }
        else
        {
            t_title.text = TextLocalization.Language.text("21102");
        }
        
    }

    public void SetNowInfo(int i_NowGold, int i_MaxGold, int i_level, string i_Des)
    {
        m_NowGold.text = i_NowGold.ToString() + "/" + i_MaxGold.ToString();
        m_NowLevel.text = "Lv" + i_level.ToString();
        m_NowDes.text = i_Des;

        // Integer division into tenths of the cap truncates, so 19 of 50 still gives 3.
        int t_percent = (i_NowGold*10) / i_MaxGold;
        SetCoinSprite(t_percent);
    }

    public void SetNextInfo(int i_NowGold, int i_UpGold, int i_level, string i_Des)
    {
        m_NextGold.text = i_NowGold.ToString() + "+" + i_UpGold.ToString();
        m_NextLevel.text = "Lv" + i_level.ToString();
        m_NextDes.text = i_Des;
    }

    public void SetCoinSprite(int i_num)
    {
        // Coins below index i_num get the first sprite and the rest the second; zero or less marks
        // none, and the array length or more marks all.
        for (int a=0; a<m_CoinList.Length; a++)
        {
            if(a < i_num)
            {
                m_CoinList[a].spriteName = "PIC21104";
            }
            else
            {
                m_CoinList[a].spriteName = "PIC21103";
            }
        }
    }

    void OnVipClick(GameObject i_Go)
    {
        Debug.Log("P5UI_211 OnVipClick");
    }
    void OnCollectClick(GameObject i_Go)
    {
        Debug.Log("P5UI_211 OnCollectClick");
    }
    void OnUpgradeClick(GameObject i_Go)
    {
        Debug.Log("P5UI_211 OnUpgradeClick");
    }
}
