/// <summary>
/// Describes one Mall entry as plain data: category, icon, amount and price as text, cost currency,
/// bought and limit states, remark and an action string.
/// </summary>
public enum MallItemType { ALL, Coin, Stone, Desk, Flower, Title, ExpUP, GoldUp }
public enum CostType { Coin, Stone, NT }
public enum SaleState { OnSale, IsBuy }
public enum LimitState { None, Limit10 }

// One entry of the Mall's list
public struct MallItemData
{
    public MallItemType m_ItemType;
    public string m_IconName;
    public string m_Count;
    public CostType m_costType;
    public string m_costValue;
    public SaleState m_saleState;
    public LimitState m_limitState;
    public string m_message;
    public string action;
}
