/*
 * Runs a shop screen: it builds a catalog of purchasable entries from the server's exchange rates,
 * the player's save data and the in-app store's products, shows it through a small pool of
 * reusable slot widgets, and carries out purchases. Choosing a tab in the popup list calls
 * ResetDataList to rebuild m_DataList for that category, and ResetItemList copies the window that
 * begins at m_Start into the slots; Update shifts that window as the scroll panel is dragged. A
 * slot click is parsed from its pipe-separated action key into a store purchase, a gem-to-coin
 * exchange or an item purchase, and from, to, pay and cost carry the pending order across the
 * confirmation dialog and the server callback. Init must run before anything that reads
 * m_OptionList, which Start ensures.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ZallaDexLogin;
using SimpleJSON;

public class P5UI_210_Mall : MonoBehaviour
{
    /// <summary>
    /// Widget that is scaled up and raised in depth while this screen is enabled, and restored when
    /// it is disabled.
    /// </summary>
    public UIWidget myButton;
    public GameObject m_LeftArrowButton;
    public GameObject m_RightArrowButton;
    public GameObject m_BannerButton;
    public GameObject m_GoldBoxButton;
    public UIPopupList m_OptionUI;
    private Dictionary<string, MallItemType> m_OptionList;
    /// <summary>
    /// Item IDs treated as wallpapers: an exchange rate whose target is in this list goes to the
    /// Desk tab, and the ID itself is used as the icon name.
    /// </summary>
    public static List<string> wallpaper = new List<string>() { "PICITD01", "PICITD02", "PICITD03", "PICITD04", "PICITD05", "PICITD06", "PICITD07", "PICITD08", "PICITD09", "PICITD10" };
    /// <summary>
    /// Item IDs treated as tile backs: matching exchange rates go to the Flower tab, with the ID
    /// used as the icon name.
    /// </summary>
    public static List<string> tileback = new List<string>() { "PICITP01", "PICITP02", "PICITP03", "PICITP04", "PICITP05", "PICITP06", "PICITP07", "PICITP08", "PICITP09", "PICITP10", "PICITP11", "PICITP12", "PICITP13", "PICITP14", "PICITP15", "PICITP16", "PICITP17", "PICITP18", "PICITP19", "PICITP20" };
    /// <summary>
    /// Coin boost item IDs; matching exchange rates go to the GoldUp tab unless the save already
    /// holds an active coin boost.
    /// </summary>
    public static List<string> coinUp = new List<string>() { "ITC00", "ITC01", "ITC02", "ITC03", "ITC04", "ITC05", "ITC06", "ITC07", "ITC08" };
    /// <summary>
    /// Experience boost item IDs; matching exchange rates go to the ExpUP tab unless the save
    /// already holds an active experience boost.
    /// </summary>
    public static List<string> xpUp = new List<string>() { "ITE00", "ITE01", "ITE02", "ITE03", "ITE04", "ITE05", "ITE06", "ITE07", "ITE08" };
    /// <summary>
    /// Gem amounts of the six store packs, paired by index with skus; OnTransactionCompleted grants
    /// the same amounts, so both places must change together.
    /// </summary>
    int[] amt = new int[] { 100, 600, 1200, 3300, 7200, 12750 };
    /// <summary>
    /// Store product IDs; the slot key "gem|"+sku passes the whole ID to the store, and
    /// OnTransactionCompleted reads the part after the second dot to choose the reward.
    /// </summary>
    string[] skus = new string[] { "mj16.gem.10", "mj16.gem.60", "mj16.gem.120", "mj16.gem.300", "mj16.gem.600", "mj16.gem.850" };

    /// <summary>
    /// from, to, pay and cost hold the order chosen in OnItemClick until the dialog result and the
    /// server reply arrive; a later click overwrites them.
    /// </summary>
    private string from;
    private string to;
    private int pay;
    private ItemCost cost;

    /// <summary>
    /// Fixed pool of slot widgets; slot a shows m_DataList[m_Start + a] or is disabled when that
    /// index is past the end.
    /// </summary>
    public MallItem[] m_ItemList;

    /// <summary>
    /// Index in m_DataList of the entry shown in the first slot; Update and flipRight/flipLeft move
    /// it one step at a time.
    /// </summary>
    public int m_Start;
    public UIPanel m_ScrollPanel;
    public UIScrollView m_ScrollView;
    public int m_NowCenterIndex;

    /// <summary>
    /// Every entry of the current tab, rebuilt by ResetDataList; the slots only ever show a window
    /// of it.
    /// </summary>
    private MallItemData[] m_DataList;
    /// <summary>
    /// Tab most recently built, so ResetDataList() can rebuild the same tab after a purchase.
    /// </summary>
    private MallItemType currentTab;

    /// <summary>
    /// Index 0 is the default banner, 1 is used for "en" and 2 for "jp" by checkBanner, so at least
    /// three textures are needed.
    /// </summary>
    public Texture[] bannerTexture;

    /// <summary>
    /// Scales the button up by 1.25 and adds one to its depth; OnDisable reverses both, so enable
    /// and disable must stay paired for the depth to return to its start value.
    /// </summary>
    void OnEnable(){
        NguiUtil.TweenSize(myButton, 1.25f, 8f, true);
        myButton.depth ++;
    }
    void OnDisable(){
        NguiUtil.TweenSize(myButton, 1f, 8f, true);
        myButton.depth --;
    }

    /// <summary>
    /// Init wires the listeners and builds the first list; assigning onTransactionCompleted
    /// replaces whatever handler was there, while the language subscription is added here and
    /// removed in OnDestroy.
    /// </summary>
    void Start ()
    {
        Init();
        ZalladexIAP.IapController.onTransactionCompleted = OnTransactionCompleted;
        SystemSettings.SettingData.instance.onLanguageUpdate += RefreshList;
             
    }

    void OnDestroy(){
        SystemSettings.SettingData.instance.onLanguageUpdate -= RefreshList;
    }

    /// <summary>
    /// Rebuilds the popup labels in the current language; the dictionary maps each localized label
    /// back to its tab, and Add throws if two labels localize to the same text.
    /// </summary>
    void RefreshList(){
        m_OptionUI.Clear();
        m_OptionList.Clear();

        m_OptionList.Add(TextLocalization.Language.text("21010"), MallItemType.ALL);
        m_OptionList.Add(TextLocalization.Language.text("21004"), MallItemType.Coin);
        m_OptionList.Add(TextLocalization.Language.text("21003"), MallItemType.Stone);
        m_OptionList.Add(TextLocalization.Language.text("21005"), MallItemType.Desk);
        m_OptionList.Add(TextLocalization.Language.text("21006"), MallItemType.Flower);
        m_OptionList.Add(TextLocalization.Language.text("21008"), MallItemType.ExpUP);
        m_OptionList.Add(TextLocalization.Language.text("21009"), MallItemType.GoldUp);

        foreach(KeyValuePair<string, MallItemType> d in m_OptionList)
        {
            m_OptionUI.AddItem(d.Key);
        }
        
        // Puts the popup back on the "all" label after every rebuild, then picks the banner for
        // the new language.
        m_OptionUI.value = TextLocalization.Language.text("21010");
        checkBanner();
    }

    /// <summary>
    /// Any language other than "en" or "jp" falls back to bannerTexture[0].
    /// </summary>
    void checkBanner() {
        if(SystemSettings.SettingData.instance.language == "en") {
            SetBannerTexture(bannerTexture[1]);
        }else if(SystemSettings.SettingData.instance.language == "jp"){
            SetBannerTexture(bannerTexture[2]);
        }else {
            SetBannerTexture(bannerTexture[0]);
        }
    }
	
	/// <summary>
	/// Pages the slot window while the panel is dragged. Example: the panel reaches x = -1010,
	/// flipRight moves it to -760, which lies between the two thresholds, so the next frame does
	/// nothing; dragging back to -690 with m_Start &gt; 0 makes flipLeft move it to -940.
	/// </summary>
	void Update ()
    {
        if(m_ScrollPanel.transform.localPosition.x < -1000f)
        {
            flipRight();
        }
        else if(m_ScrollPanel.transform.localPosition.x > -700f && m_Start > 0)
        {
            flipLeft();
        }
	}

    void flipRight()
    {
        // Stops paging right once the window start plus eight reaches the list end; with 10
        // entries m_Start stops at 2, since 2 + 8 >= 10.
        if(m_Start+8 >= m_DataList.Length)
        {
            return;
        }

        m_Start ++;
        ResetItemList();

        // Moving the position by +250 and the clip offset by -250 keeps their sum, so the visible
        // clip area stays put while the contents jump back by one slot width, hiding the swap of
        // slot contents.
        m_ScrollPanel.transform.localPosition += new Vector3(250, 0, 0);
        m_ScrollPanel.clipOffset -= new Vector2(250,0);
    }

    void flipLeft()
    {
        // Has no lower bound of its own; Update only calls it while m_Start > 0.
        m_Start --;
        ResetItemList();

        m_ScrollPanel.transform.localPosition -= new Vector3(250, 0, 0);
        m_ScrollPanel.clipOffset += new Vector2(250,0);
    }

    /// <summary>
    /// Copies each data entry into its slot by offset from m_Start; slots beyond the end of
    /// m_DataList are disabled, so an empty tab disables every slot.
    /// </summary>
    void ResetItemList()
    {
        for(int a=0; a<m_ItemList.Length; a++)
        {
            int i_index = m_Start + a;
            if(i_index < m_DataList.Length)
            {
                MallItemData t_data = m_DataList[i_index];
                m_ItemList[a].Setup(t_data.m_ItemType, t_data.m_IconName, t_data.m_Count, t_data.m_costType, t_data.m_costValue, t_data.m_saleState, t_data.m_limitState, t_data.m_message, t_data.action);
            }
            else
            {
                m_ItemList[a].Disable(); 
            }
        }
    }
    /// <summary>
    /// Hooks the arrow, banner and every slot's click; the dictionary is created here because
    /// RefreshList clears and refills it, and RefreshList also sets the popup and banner.
    /// </summary>
    public void Init()
    {
        UIEventListener.Get(m_LeftArrowButton).onClick = OnLeftArrowClick;
        UIEventListener.Get(m_RightArrowButton).onClick = OnRightArrowClick;
        UIEventListener.Get(m_BannerButton).onClick = OnBannerClick;
        for(int a=0; a<m_ItemList.Length; a++)
        {
            UIEventListener.Get (m_ItemList [a].gameObject).onClick = OnItemClick;
        }

        m_OptionList = new Dictionary<string, MallItemType>();
        RefreshList();
    }

    /// <summary>
    /// Slot keys take three forms: "gem|sku" starts a store purchase, "coin|gem|pay" a gem-to-coin
    /// exchange, and "id|currency|price" an item purchase. Example: "PICITD03|coin|5000" gives to =
    /// "PICITD03", from = "coin", pay = 5000 and a coin cost of 5000.
    /// </summary>
    void OnItemClick(GameObject i_Go)
    {
        MallItem t_Item = i_Go.GetComponent<MallItem>();
        Debug.Log("Mall Item On Click , Key = " + t_Item.GetKey());
        if(t_Item.GetKey() == null)
        {
            return;
        }
        // Keys without a pipe give a single part and are ignored.
        string[] _keySplit = t_Item.GetKey().Split('|');
        if(_keySplit.Length > 1)
        {
            if(_keySplit[0] == "gem"){
                confirmBuy(_keySplit[1]);
            }else if(_keySplit[0] == "coin") {
                // For a coin pack the second part is "gem", so the exchange runs from gems to
                // coins and the dialog shows a gem cost.
                from = _keySplit[1];
                to = _keySplit[0];
                // TryParse leaves pay at 0 when the third part is not a number.
                int.TryParse(_keySplit[2], out pay);
                ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"), new ItemCost(InGameCurrency.gem, pay), OnBuyDialogue);
            }
            else if(_keySplit.Length == 3) {
                from = _keySplit[1];
                to = _keySplit[0];
                int.TryParse(_keySplit[2], out pay);
                // Only the text "gem" selects a gem cost; any other currency part is charged in
                // coins.
                cost = new ItemCost(from == "gem" ? InGameCurrency.gem : InGameCurrency.coin, pay);
                ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"), cost, OnItemDialogue);
            }
        }
    }

    /// <summary>
    /// Only a confirmed dialog starts the exchange; the loading overlay stays up until
    /// OnExchangeCompleted hides it.
    /// </summary>
    void OnBuyDialogue(bool result) {
        if(result) {
            Loading.Show();
            GameServer.currencyExchange(from, to, pay, OnExchangeCompleted);
        }
    }

    /// <summary>
    /// Buys one unit of the item in to; OnItemBought hides the loading overlay and applies the
    /// result.
    /// </summary>
    void OnItemDialogue(bool result) {
        if(result) {
            Loading.Show();
            GameServer.itemQuery(new ItemQuery(ItemAction.buy, to, 1), OnItemBought);
        }
    }

    /// <summary>
    /// On success the paid gems are deducted locally and message is read as the number of coins
    /// received; text that does not parse grants 0 coins. With an error only the overlay is hidden.
    /// </summary>
    void OnExchangeCompleted(string error,string message) {
        Loading.Hide();

        if(error == null) {
            MjSave.pay(new ItemCost(from == "coin" ? InGameCurrency.coin : InGameCurrency.gem, pay));

            if(to == "coin") {
                int result = 0;

                int.TryParse(message, out result);

                MjSave.earnCurrency(InGameCurrency.coin, result);
                TextEffect.Notice(TextLocalization.Language.text("getCoin") + StringFunction.MjCoinString(result));
            }
        }
    }

    /// <summary>
    /// On success it deducts the stored cost, reloads owned items, then rebuilds the current tab so
    /// the bought entry can show as already bought. m_Start is not reset here, unlike in
    /// OnOptionSelect.
    /// </summary>
    void OnItemBought(string error, string message) {
        Loading.Hide();

        if(error == null) {
            MjSave.pay(cost);
            MjSave.instance.FetchItem();
            TextEffect.Notice(TextLocalization.Language.text(new string[]{"getItem",to}));
            ResetDataList();
            ResetItemList();
            // Position -410 and clip offset 410 sum to zero, the same starting view that
            // OnOptionSelect sets.
            m_ScrollPanel.transform.localPosition = new Vector3(-410f, 0f, 0f);
            m_ScrollPanel.clipOffset = new Vector2(410f, 0);
            // Only purchases paid in coins trigger the achievement refresh.
            if(cost.currency == InGameCurrency.coin) {
                GameServer.achieveQuery(OnAchieveUpdated);
            }
        }
    }

    /// <summary>
    /// After the achievement query, requests collection of each trophy that is achieved but not yet
    /// collected; it is static so the static OnTransactionCompleted can use it too.
    /// </summary>
    static void OnAchieveUpdated(string error, string message) {
        for (int i = 0; i < GameServer.Trophy.Length; i++)
        {
            if(GameServer.Trophy[i].achieved && !GameServer.Trophy[i].collected)
                GameServer.trophyQuery(GameServer.Trophy[i].TrophyName,OnTrophyCollected);
        }
    }

    /// <summary>
    /// Shows the collected reward using the server message as the item name.
    /// </summary>
    static void OnTrophyCollected(string error, string message) {
        TextEffect.Notice(TextLocalization.Language.text(new string[]{"getItem",message}));
    }

    /// <summary>
    /// The arrows only nudge the scroll view; the slot paging itself happens in Update once the
    /// panel crosses its thresholds.
    /// </summary>
    void OnLeftArrowClick(GameObject i_Go)
    {
        m_ScrollView.Scroll(-1f);
    }

    void OnRightArrowClick(GameObject i_Go)
    {
        m_ScrollView.Scroll(1f);
    }

    /// <summary>
    /// Needs a UITexture component on the banner object.
    /// </summary>
    public void SetBannerTexture(Texture i_texture)
    {
        m_BannerButton.GetComponent<UITexture>().mainTexture = i_texture;
    }
    
    /// <summary>
    /// The banner click only writes a log line.
    /// </summary>
    void OnBannerClick(GameObject i_Go)
    {
        Debug.Log("P5UI_210_Mall OnBannerClick");
    }

    /// <summary>
    /// Called by the popup: it turns the shown label back into a key (through Localization when the
    /// popup is localized) and looks up the tab; a label missing from m_OptionList makes the
    /// indexer throw KeyNotFoundException. The window and scroll position restart from the first
    /// entry.
    /// </summary>
    public void OnOptionSelect()
    {
        if (UIPopupList.current != null)
        {
            string key = UIPopupList.current.isLocalized ? Localization.Get(UIPopupList.current.value) : UIPopupList.current.value;
            ResetDataList(m_OptionList[key]);
            m_Start = 0;
            ResetItemList();
            m_ScrollPanel.transform.localPosition = new Vector3(-410f, 0f, 0f);
            m_ScrollPanel.clipOffset = new Vector2(410f, 0);
            
        }
    }

    /// <summary>
    /// Rebuilds whichever tab was built last.
    /// </summary>
    void ResetDataList() {
        ResetDataList(currentTab);
    }

    /// <summary>
    /// Each branch walks GameServer.ExchangeRate in order and keeps the rates that belong to the
    /// tab. ALL combines them: gem-to-coin packs first, then the six store packs, then per rate a
    /// wallpaper, tile back or boost. A type with no branch here leaves m_DataList as it was and
    /// only updates currentTab.
    /// </summary>
    void ResetDataList(MallItemType i_Type)
    {
        currentTab = i_Type;

        if(i_Type == MallItemType.ALL)
        {
            List<MallItemData> drList = new List<MallItemData>();
            //coin
            foreach(ExchangeRate er in GameServer.ExchangeRate){
                if(er.to == "coin" && er.from == "gem") {
                    MallItemData data;
                    data = new MallItemData();
                    data.m_ItemType = MallItemType.Coin;
                    data.m_IconName = "PICSHC01";
                    // The count shows the coins received, the cost the gems paid.
                    data.m_Count = StringFunction.MjCoinString(er.receive);
                    data.m_costType = CostType.Stone;
                    data.m_costValue = er.pay.ToString();
                    data.m_saleState = SaleState.OnSale;
                    data.m_limitState = LimitState.None;
                    data.m_message = er.remarks;
                    // The currency part is always "gem" here, and OnItemClick reads the price from
                    // the third part.
                    data.action = "coin|gem|"+er.pay.ToString();
                    drList.Add(data);
                }
            }

            // The six store packs use amt and skus by index, take their price text from the store,
            // and only the last one is marked Limit10.
            for(int a=0; a<6; a++)
            {
                MallItemData t_data;
                t_data = new MallItemData();
                t_data.m_ItemType = MallItemType.Stone;
                t_data.m_IconName = "PICSHG01";
                t_data.m_Count = amt[a].ToString();
                t_data.m_costType = CostType.NT;
                t_data.m_costValue = ZalladexIAP.IapController.instance.getPriceString(skus[a]);
                t_data.m_saleState = SaleState.OnSale;
                t_data.m_limitState = a == 5 ? LimitState.Limit10 : LimitState.None;
                t_data.m_message = null;
                t_data.action = "gem|"+skus[a];
                drList.Add(t_data);
            }
            foreach(ExchangeRate er in GameServer.ExchangeRate) {
                if(wallpaper.Contains(er.to)) {
                    MallItemData data;
                    data = new MallItemData();
                    data.m_ItemType = MallItemType.Desk;
                    data.m_IconName = er.to;
                    data.m_Count = string.Empty;
                    data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                    data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                    // An item counts as owned unless its entry in GameServer.ItemList is null or
                    // holds 0.
                    data.m_saleState = GameServer.ItemList[er.to] == null || GameServer.ItemList[er.to].AsInt == 0 ?
                        SaleState.OnSale : SaleState.IsBuy;
                    data.m_limitState = LimitState.None;
                    data.m_message = er.remarks;
                    data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                    drList.Add(data);
                }else if(tileback.Contains(er.to)) {
                    MallItemData data;
                    data = new MallItemData();
                    data.m_ItemType = MallItemType.Flower;
                    data.m_IconName = er.to;
                    data.m_Count = string.Empty;
                    data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                    data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                    data.m_saleState = GameServer.ItemList[er.to] == null || GameServer.ItemList[er.to].AsInt == 0 ?
                        SaleState.OnSale : SaleState.IsBuy;
                    data.m_limitState = LimitState.None;
                    data.m_message = er.remarks;
                    data.action = er.to + "|" + er.from + "|" + er.pay.ToString();
                    drList.Add(data);
                }else {
                    // With an active experience boost saved, only the rate whose target equals it
                    // is listed, marked as bought; with none, every rate in xpUp is listed for
                    // sale.
                    if(MjSave.instance.xpUp != null) {
                        if(MjSave.instance.xpUp == er.to) {
                            MallItemData data;
                            data = new MallItemData();
                            data.m_ItemType = MallItemType.ExpUP;
                            data.m_IconName = "PICITE01";
                            data.m_Count = TextLocalization.Language.text(er.to);
                            data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                            data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                            data.m_saleState = SaleState.IsBuy;
                            data.m_limitState = LimitState.None;
                            data.m_message = er.remarks;
                            data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                            drList.Add(data);
                        }
                    }else if(xpUp.Contains(er.to)) {
                        MallItemData data;
                        data = new MallItemData();
                        data.m_ItemType = MallItemType.ExpUP;
                        data.m_IconName = "PICITE01";
                        data.m_Count = TextLocalization.Language.text(er.to);
                        data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                        data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                        data.m_saleState = SaleState.OnSale;
                        data.m_limitState = LimitState.None;
                        data.m_message = er.remarks;
                        data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                        drList.Add(data);
                    }

                    // The coin boost is checked on its own, after the experience boost check for
                    // the same rate, with the same bought-or-for-sale rule.
                    if(MjSave.instance.coinUp != null) {
                        if(MjSave.instance.coinUp == er.to) {
                            MallItemData data;
                            data = new MallItemData();
                            data.m_ItemType = MallItemType.GoldUp;
                            data.m_IconName = "PICITC01";
                            data.m_Count = TextLocalization.Language.text(er.to);
                            data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                            data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                            data.m_saleState = SaleState.IsBuy;
                            data.m_limitState = LimitState.None;
                            data.m_message = er.remarks;
                            data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                            drList.Add(data);
                        }

                    }else if(coinUp.Contains(er.to)) {
                        MallItemData data;
                        data = new MallItemData();
                        data.m_ItemType = MallItemType.GoldUp;
                        data.m_IconName = "PICITC01";
                        data.m_Count = TextLocalization.Language.text(er.to);
                        data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                        data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                        data.m_saleState = SaleState.OnSale;
                        data.m_limitState = LimitState.None;
                        data.m_message = er.remarks;
                        data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                        drList.Add(data);
                    }
                }
            }
            m_DataList = drList.ToArray();
        }else if(i_Type == MallItemType.Coin)
        {
            List<MallItemData> drList = new List<MallItemData>();
            //coin
            foreach(ExchangeRate er in GameServer.ExchangeRate){
                if(er.to == "coin" && er.from == "gem") {
                    MallItemData data;
                    data = new MallItemData();
                    data.m_ItemType = MallItemType.Coin;
                    data.m_IconName = "PICSHC01";
                    data.m_Count = StringFunction.MjCoinString(er.receive);
                    data.m_costType = CostType.Stone;
                    data.m_costValue = er.pay.ToString();
                    data.m_saleState = SaleState.OnSale;
                    data.m_limitState = LimitState.None;
                    data.m_message = er.remarks;
                    data.action = "coin|gem|"+er.pay.ToString();
                    drList.Add(data);
                }
            }
            m_DataList = drList.ToArray();
        }else if(i_Type == MallItemType.Stone)
        {
            // Fills the six store-pack elements in place, with the same values as the store packs
            // in the ALL tab.
            m_DataList = new MallItemData[6];
            for(int a=0; a<6; a++)
            {
                m_DataList[a].m_ItemType = MallItemType.Stone;
                m_DataList[a].m_IconName = "PICSHG01";
                m_DataList[a].m_Count = amt[a].ToString();
                m_DataList[a].m_costType = CostType.NT;
                //Get Price From IAP 
                m_DataList[a].m_costValue = ZalladexIAP.IapController.instance.getPriceString(skus[a]);
                m_DataList[a].m_saleState = SaleState.OnSale;
                m_DataList[a].m_limitState = a == 5 ? LimitState.Limit10 : LimitState.None;
                m_DataList[a].m_message = null;
                m_DataList[a].action = "gem|"+skus[a];
            }
        }else if(i_Type == MallItemType.Desk)
        {
            List<MallItemData> drList = new List<MallItemData>();
            //wallpaper
            foreach(ExchangeRate er in GameServer.ExchangeRate) {
                if(wallpaper.Contains(er.to)) {
                    MallItemData data;
                    data = new MallItemData();
                    data.m_ItemType = MallItemType.Desk;
                    data.m_IconName = er.to;
                    data.m_Count = string.Empty;
                    data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                    data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                    data.m_saleState = GameServer.ItemList[er.to] == null || GameServer.ItemList[er.to].AsInt == 0 ?
                        SaleState.OnSale : SaleState.IsBuy;
                    data.m_limitState = LimitState.None;
                    data.m_message = er.remarks;
                    data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                    drList.Add(data);
                }
            }
            m_DataList = drList.ToArray();
        }else if(i_Type == MallItemType.Flower)
        {
            List<MallItemData> drList = new List<MallItemData>();
            foreach(ExchangeRate er in GameServer.ExchangeRate) {
                if(tileback.Contains(er.to)) {
                    MallItemData data;
                    data = new MallItemData();
                    data.m_ItemType = MallItemType.Flower;
                    data.m_IconName = er.to;
                    data.m_Count = string.Empty;
                    data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                    data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                    data.m_saleState = GameServer.ItemList[er.to] == null || GameServer.ItemList[er.to].AsInt == 0 ?
                        SaleState.OnSale : SaleState.IsBuy;
                    data.m_limitState = LimitState.None;
                    data.m_message = er.remarks;
                    data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                    drList.Add(data);
                }
            }
            m_DataList = drList.ToArray();
        }else if(i_Type == MallItemType.Title)
        {
            // Fifty identical entries priced at 100 stones with the same coin-pack icon.
            m_DataList = new MallItemData[50];
            for(int a=0; a<50; a++)
            {
                m_DataList[a].m_ItemType = MallItemType.Title;
                m_DataList[a].m_IconName = "PICSHC01";
                m_DataList[a].m_Count = string.Empty;
                m_DataList[a].m_costType = CostType.Stone;
                m_DataList[a].m_costValue = "100";
                m_DataList[a].m_saleState = SaleState.OnSale;
                m_DataList[a].m_limitState = LimitState.None;
                m_DataList[a].m_message = null;
            }
        }else if(i_Type == MallItemType.ExpUP)
        {
            List<MallItemData> drList = new List<MallItemData>();
            foreach(ExchangeRate er in GameServer.ExchangeRate) {
                if(MjSave.instance.xpUp != null) {
                    if(MjSave.instance.xpUp == er.to) {
                        MallItemData data;
                        data = new MallItemData();
                        data.m_ItemType = MallItemType.ExpUP;
                        data.m_IconName = "PICITE01";
                        data.m_Count = TextLocalization.Language.text(er.to);
                        data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                        data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                        data.m_saleState = SaleState.IsBuy;
                        data.m_limitState = LimitState.None;
                        data.m_message = er.remarks;
                        data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                        drList.Add(data);
                        // Stops scanning at the first match, whereas the ALL branch keeps going
                        // through every rate.
                        break;
                    }
                }else if(xpUp.Contains(er.to)) {
                    MallItemData data;
                    data = new MallItemData();
                    data.m_ItemType = MallItemType.ExpUP;
                    data.m_IconName = "PICITE01";
                    data.m_Count = TextLocalization.Language.text(er.to);
                    data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                    data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                    data.m_saleState = SaleState.OnSale;
                    data.m_limitState = LimitState.None;
                    data.m_message = er.remarks;
                    data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                    drList.Add(data);
                }
            }
            m_DataList = drList.ToArray();
        }else if(i_Type == MallItemType.GoldUp)
        {
            List<MallItemData> drList = new List<MallItemData>();
            foreach(ExchangeRate er in GameServer.ExchangeRate) {
                if(MjSave.instance.coinUp != null) {
                    if(MjSave.instance.coinUp == er.to) {
                        MallItemData data;
                        data = new MallItemData();
                        data.m_ItemType = MallItemType.GoldUp;
                        data.m_IconName = "PICITC01";
                        data.m_Count = TextLocalization.Language.text(er.to);
                        data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                        data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                        data.m_saleState = SaleState.IsBuy;
                        data.m_limitState = LimitState.None;
                        data.m_message = er.remarks;
                        data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                        drList.Add(data);
                        break;
                    }
                }else if(coinUp.Contains(er.to)) {
                    MallItemData data;
                    data = new MallItemData();
                    data.m_ItemType = MallItemType.GoldUp;
                    data.m_IconName = "PICITC01";
                    data.m_Count = TextLocalization.Language.text(er.to);
                    data.m_costType = er.from == "gem" ? CostType.Stone : CostType.Coin;
                    data.m_costValue = data.m_costType == CostType.Stone ? er.pay.ToString() : StringFunction.MjCoinString(er.pay);
                    data.m_saleState = SaleState.OnSale;
                    data.m_limitState = LimitState.None;
                    data.m_message = er.remarks;
                    data.action = er.to + "|" + er.from + "|" +er.pay.ToString();
                    drList.Add(data);
                }
            }
            m_DataList = drList.ToArray();
        }
    }

    /// <summary>
    /// Applies a finished store purchase. Example: "mj16.gem.850" splits into three parts, args[2]
    /// is "850", so 12750 gems are granted. A message with two parts or fewer is compared whole; an
    /// unknown value grants nothing and shows no notice.
    /// </summary>
    public static void OnTransactionCompleted(string error, string message) {
        if(error == null) {
            bool success = false;
            //E.MJ15.GEM.850
            string[] args = message.Split('.');

            if(args.Length > 2) {
                message = args[2];
            }

            if(message == "10") {
                success = true;
                MjSave.earnCurrency(InGameCurrency.gem, 100);
            }else if(message == "60") {
                success = true;
                MjSave.earnCurrency(InGameCurrency.gem, 600);
            }else if(message == "120") {
                success = true;
                MjSave.earnCurrency(InGameCurrency.gem, 1200);
            }else if(message == "300") {
                success = true;
                MjSave.earnCurrency(InGameCurrency.gem, 3300);
            }else if(message == "600") {
                success = true;
                MjSave.earnCurrency(InGameCurrency.gem, 7200);
            }else if(message == "850") {
                success = true;
                MjSave.earnCurrency(InGameCurrency.gem, 12750);
            }

            if(success) {
                TextEffect.Notice( "Gem Purchased");
                GameServer.achieveQuery(OnAchieveUpdated);
            }
            
        }
    }

    /// <summary>
    /// Shows a notice and hands the SKU to the store; the result arrives later through
    /// OnTransactionCompleted, set up in Start.
    /// </summary>
    public void confirmBuy(string sku) {
        TextEffect.Notice("Preparing to Purchase");
        ZalladexIAP.IapController.instance.buy(sku);
    }
}
