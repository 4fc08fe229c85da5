using System.Collections.Generic;

// All items of the item table, and the moon packs among them.
public class DataItemList
{
    public List<DataItem> m_items = new List<DataItem>();
    public List<DataItem> m_moonItems = new List<DataItem>();
}
