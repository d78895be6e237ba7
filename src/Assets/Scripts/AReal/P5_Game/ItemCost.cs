public enum InGameCurrency { coin, gem }

// A price in one of the game's currencies
public struct ItemCost
{
    public InGameCurrency currency;
    public int amount;

    public ItemCost(InGameCurrency currency, int amount)
    {
        this.currency = currency;
        this.amount = amount;
    }
}
