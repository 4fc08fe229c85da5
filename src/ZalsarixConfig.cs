namespace ZalsaRix.Config
{
    /// <summary>
    /// One ZalsaRix pay point, set in ZalsaRixSDK's inspector list: the channel's goods id, its price
    /// text (e.g. "6元") and the game's product id it stands for.
    /// </summary>
    [System.Serializable]
    public class ZalsarixConfig
    {
        public string m_goodId;
        public string m_price;
        public string m_productId;
    }
}
