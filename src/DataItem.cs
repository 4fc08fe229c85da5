/// <summary>
/// An item of the item table: a usable item, a moon pack (m_number moon coins, bought with gold)
/// or a gold pack of the store (m_productId; m_coinPriceSafe is the gold it gives).
/// </summary>
public class DataItem
{
    public string m_id;
    public string m_name;
    public string m_des;
    public string m_texture;
    public string m_productId;
    public PurchasedItem m_purchaseEnum = PurchasedItem.None;
    public int m_number;
    public AntiCheat m_coinPriceSafe = new AntiCheat(0);
    // Above 0, the item costs moon coins instead of gold.
    public AntiCheat m_moonPriceSafe = new AntiCheat(0);
}
