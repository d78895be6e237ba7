/*
 * Shows one stage card and reports clicks on it. Setup stores the stage and active flag, fills the
 * value labels, greys out everything when inactive and draws the one-based stage number with digit
 * sprites. Setup must run before any press, since OnPress and the click delegate use what it
 * stored. The number uses the "en" sprite set or the other set, with its own layout for each, and
 * 20 has fixed sprites. A release without a drag on an active card plays a click and passes the
 * stage to d_OnItemClick.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;

public class MainHallButton : MBehaviour
{
    public GameObject m_CoinUp;
    public GameObject m_ExpUp;
    public UITexture buttonTexture;
    public UILabel m_TaiValue;
    /// <summary>
    /// In the non-"en" layout, slots 0 and 3 hold fixed sprites on either side and slots 1 and 2
    /// hold the tens and units digits.
    /// </summary>
    public UISprite[] tw_word = new UISprite[4];
    /// <summary>
    /// In the "en" layout, slot 0 holds a fixed sprite and slots 1 and 2 hold the tens and units
    /// digits.
    /// </summary>
    public UISprite[] en_word = new UISprite[3];
    public UILabel m_DeValue;
    public UILabel m_Condition;
    public UILabel m_needCoin;
    public GameObject grey;
    public Action<int> d_OnItemClick;

    private string m_Key;
    private bool active;
    private bool isDragged;
    private int stage;
    /// <summary>
    /// Indexed by a decimal digit from 0 to 9.
    /// </summary>
    static string[] numSprite = new string[] {"PICCmn08j", "PICCmn08a", "PICCmn08b", "PICCmn08c", "PICCmn08d", "PICCmn08e", "PICCmn08f", "PICCmn08g", "PICCmn08h", "PICCmn08i"};

    /// <summary>
    /// Replaced by tw_word or en_word in UpdateLocalized, so its length is 4 or 3 after Setup.
    /// </summary>
    private UISprite[] m_word = new UISprite[4];

    void UpdateLocalized()
    {
        // Shows the parent object of the chosen set and hides the other, so only one layout is
        // visible.
        m_word = SystemSettings.SettingData.instance.language == "en" ? en_word : tw_word;
        tw_word[0].transform.parent.gameObject.SetActive(SystemSettings.SettingData.instance.language != "en");
        en_word[0].transform.parent.gameObject.SetActive(SystemSettings.SettingData.instance.language == "en");
    }

    public void Setup(int i_Tai, int i_De, string i_Condition, string i_needCoin, int i_Stage, string i_key, bool _active)
    {
        active = _active;
        m_Key = i_key;
        stage = i_Stage;

        UpdateLocalized();

        // grey is always hidden here; inactive cards are marked by tinting instead.
        grey.SetActive(false);
        buttonTexture.color = active ? Color.white : Color.grey;

        m_TaiValue.text = StringFunction.MjCoinString(i_Tai);
        m_DeValue.text = StringFunction.MjCoinString(i_De);
        // A null condition hides both the condition label and the coin label; MainHall passes null
        // for playable stages.
        if (i_Condition != null) {
            m_Condition.text = i_Condition;
            m_needCoin.text = i_needCoin;
            m_Condition.SetActive(true);
            m_needCoin.SetActive(true);
        } else {
            m_Condition.SetActive(false);
            m_needCoin.SetActive(false);
        }

        // The stage is zero-based but shown one-based: stage 14 is drawn as 15.
        SetStageWord(i_Stage + 1);
        for(int i = 0; i < m_word.Length; i++) {
            m_word[i].color = active ? Color.white : Color.grey;
        }
    }

    private void SetStageWord(int i_num)
    {
        // For example, 15 gives w1 = 1 and w2 = 5.
        int w1 = i_num / 10;
        int w2 = i_num % 10;

        if(SystemSettings.SettingData.instance.language == "en") {
            SetStageWordEn(i_num, w1, w2);
            return;
        }

        // 20 gets four fixed sprites at x = -96, -32, 32 and 96 instead of digits.
        if (i_num == 20) {
            m_word[1].gameObject.SetActive(true);
            m_word[0].transform.localPosition = Vector3.right * -96;
            m_word[3].transform.localPosition = Vector3.right * 96;
            m_word[1].transform.localPosition = new Vector3(-32, 0, 0);
            m_word[2].transform.localPosition = new Vector3(32, 0, 0);
            m_word[0].spriteName = "PICCmn09e";
            m_word[1].spriteName = "PICCmn09f";
            m_word[2].spriteName = SystemSettings.SettingData.instance.language == "jp" ? "PICCmn09c" : "PICCmn09b";
            m_word[3].spriteName = "PICCmn09g";
            for(int i = 0; i < m_word.Length; i++) 
                m_word[i].MakePixelPerfect();
            return;
        }

        m_word[0].spriteName = "PICCmn09a";
        m_word[3].spriteName = "PICCmn09b";

        // Above 10, the tens slot is shown and the digits sit at -32 and 32. At 10 or below, the
        // tens slot is hidden and the units digit is centred.
        if (i_num > 10) {
            m_word[1].gameObject.SetActive(true);
            m_word[0].transform.localPosition = Vector3.right * -96;
            m_word[3].transform.localPosition = Vector3.right * 96;
            m_word[1].transform.localPosition = new Vector3(-32, 0, 0);
            m_word[2].transform.localPosition = new Vector3(32, 0, 0);
        } else {
            m_word[1].gameObject.SetActive(false);
            m_word[0].transform.localPosition = Vector3.right * -68;
            m_word[3].transform.localPosition = Vector3.right * 68;
            m_word[2].transform.localPosition = Vector3.zero;
        }

        m_word[1].spriteName = numSprite[w1];
        // A tens digit of 1 uses numSprite[0] instead: 15 draws numSprite[0] then numSprite[5].
        // For 10, the tens slot is hidden and the units slot shows numSprite[0].
        if (w1 == 1)
            m_word[1].spriteName = numSprite[0];

        m_word[2].spriteName = numSprite[w2];

        for(int i = 0; i < m_word.Length; i++) 
            m_word[i].MakePixelPerfect();
    }

    void SetStageWordEn(int i_num, int _w1, int _w2) {
        // Only slot 1 is shown, centred; slots 0 and 2 are hidden.
        if (i_num == 20) {
            m_word[0].gameObject.SetActive(false);
            m_word[1].gameObject.SetActive(true);
            m_word[2].gameObject.SetActive(false);
            m_word[1].spriteName = "PICCmn09f";
            m_word[1].transform.localPosition = Vector3.zero;
            for(int i = 0; i < m_word.Length; i++) 
                m_word[i].MakePixelPerfect();
            return;
        }
        
        // Slots 0 and 2 are re-enabled because a card reused after showing 20 would still have
        // them hidden.
        m_word[0].gameObject.SetActive(true);
        m_word[0].spriteName = "PICCmn09b";
        m_word[2].gameObject.SetActive(true);

        if (i_num > 10) {
            m_word[1].gameObject.SetActive(true);
            m_word[0].transform.localPosition = Vector3.right * -51;
            m_word[1].transform.localPosition = new Vector3(70, 0, 0);
            m_word[2].transform.localPosition = new Vector3(117, 0, 0);
        } else {
            m_word[1].gameObject.SetActive(false);
            m_word[0].transform.localPosition = Vector3.right * -51;
            m_word[2].transform.localPosition = new Vector3(94, 0, 0);
        }
        
        // Unlike the other layout, no substitution happens for a tens digit of 1: 15 draws
        // numSprite[1] then numSprite[5].
        m_word[1].spriteName = numSprite[_w1];
        m_word[2].spriteName = numSprite[_w2];
        for(int i = 0; i < m_word.Length; i++) 
            m_word[i].MakePixelPerfect();
    }

    /// <summary>
    /// NGUI sends this while the pointer drags, so the next release is not treated as a click.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        isDragged = true;
    }

    private void OnPress(bool pressed)
    {
        // An inactive card ignores both press and release.
        if(active != true)
            return;

        if (pressed == true)
        {
            // Each new press clears the drag flag left by an earlier gesture.
            isDragged = false;
        }
        else if (isDragged == false)
        {
            MasterAudio.PlaySoundAndForget("Click");
            if (d_OnItemClick != null)
            {
                d_OnItemClick(stage);
            }
        }
    }
}
