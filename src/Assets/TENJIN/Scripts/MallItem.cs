/*
 * Fills one Mall card from the given values and reports its purchase key. Setup shows the card and
 * keeps the key only for an unbought item. Disable hides the card and forgets its key, so GetKey
 * gives null for a hidden or already bought card.
 */
using UnityEngine;

// One card of the Mall: icon, amount, price, bought and limit marks, remark
public class MallItem : MonoBehaviour
{
    public UISprite m_Icon;
    public UILabel m_Count;
    public UISprite m_CostIcon;
    public UILabel m_CostValue;
    public GameObject m_Bought;
    public GameObject m_Limit;
    public UILabel m_Message;

    string key;

    public void Setup(MallItemType i_type, string icon, string count, CostType costType, string costValue, SaleState sale, LimitState limit, string message, string i_key)
    {
        // a bought item is not bought again
        key = sale == SaleState.IsBuy ? null : i_key;
        m_Icon.spriteName = icon;
        m_Count.text = count;
        m_CostIcon.gameObject.SetActive(costType != CostType.NT);
        // Coin and stone costs each show their own icon; for NT the icon is hidden, so the sprite
        // chosen then is not seen.
        m_CostIcon.spriteName = costType == CostType.Coin ? "ICNIT000" : "ICNIT001";
        m_CostValue.text = costValue;
        m_Bought.SetActive(sale == SaleState.IsBuy);
        m_Limit.SetActive(limit == LimitState.Limit10);
        m_Message.text = message ?? string.Empty;
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        key = null;
        gameObject.SetActive(false);
    }

    public string GetKey()
    {
        return key;
    }
}
