using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Money, items, the store, achievements and item unlocks. The tables come from the texts "Items"
/// and "AchiveDataList"; amounts live in SaveDataInJson as anti-cheat values: "gold" (the balance
/// the server last confirmed plus local gains), "localGold" (gold gained here since the last sync),
/// "moonCoin", and "item_&lt;id&gt;" (item stock at the last sync; use since then is
/// "itemChange_&lt;id&gt;").
/// </summary>
public class DataManager
{
    static DataManager m_instance = null;
    public static DataManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new DataManager();
            }
            return m_instance;
        }
    }

    public DataItemList m_allItems = new DataItemList();
    public DataItem[] m_storeItems;
    // The items whose stock the server keeps, in the server's order.
    public string[] m_useItems;
    public ToturialDB m_toturialDB = new ToturialDB();
    public AchiveDataList m_achives;
    public Dictionary<AchievementType, AchiveState> m_achiveTarget = new Dictionary<AchievementType, AchiveState>();
    public FogSettings m_fogSettings = new FogSettings();

    DataManager()
    {
        SaveDataInJson save = SaveDataInJson.Instance;
        // A new player starts with 150 gold, as after a cleared account.
        if (save.getAntiCheatValue("gold", -1) < 0)
        {
            save.saveAntiCheat("gold", new AntiCheat(150));
        }
        LoadItems();
        LoadAchives();
        LoadFog();
    }

    void LoadItems()
    {
        Hashtable root = (Hashtable)JSON.JsonDecode(ResourceManager.Singleton.LoadTextFile("Items"));
        foreach (Hashtable h in (ArrayList)root["items"])
        {
            DataItem item = new DataItem();
            item.m_id = (string)h["m_id"];
            // Localization keys: the id, and the id + "_des".
            item.m_name = item.m_id;
            item.m_des = item.m_id + "_des";
            item.m_texture = h.ContainsKey("m_texture") ? (string)h["m_texture"] : item.m_id;
            item.m_productId = h.ContainsKey("m_productId") ? (string)h["m_productId"] : string.Empty;
            // An item named after a PurchasedItem is that item.
            if (Enum.IsDefined(typeof(PurchasedItem), item.m_id))
            {
                item.m_purchaseEnum = (PurchasedItem)Enum.Parse(typeof(PurchasedItem), item.m_id);
            }
            item.m_number = h.ContainsKey("m_number") ? (int)h["m_number"] : 0;
            item.m_coinPriceSafe.RealValue = h.ContainsKey("m_coinPrice") ? (int)h["m_coinPrice"] : 0;
            item.m_moonPriceSafe.RealValue = h.ContainsKey("m_moonPrice") ? (int)h["m_moonPrice"] : 0;
            m_allItems.m_items.Add(item);
        }
        foreach (string id in (ArrayList)root["moon"])
        {
            m_allItems.m_moonItems.Add(getItemById(id));
        }
        ArrayList store = (ArrayList)root["store"];
        m_storeItems = new DataItem[store.Count];
        for (int i = 0; i < store.Count; i++)
        {
            m_storeItems[i] = getItemById((string)store[i]);
        }
        m_useItems = (string[])((ArrayList)root["use"]).ToArray(typeof(string));
        foreach (Hashtable h in (ArrayList)root["unlock"])
        {
            UnlockInGameFtue ftue = new UnlockInGameFtue();
            ftue.m_id = (string)h["m_id"];
            ftue.m_stage = (int)h["m_stage"];
            ftue.m_text = (string)h["m_text"];
            m_toturialDB.m_unlocks[ftue.m_id] = ftue;
        }
    }

    // The map's fog points along the camera path, from the text "FogSettings".
    void LoadFog()
    {
        foreach (Hashtable h in (ArrayList)JSON.JsonDecode(ResourceManager.Singleton.LoadTextFile("FogSettings")))
        {
            FogSettingData data = new FogSettingData();
            data.m_z = Convert.ToSingle(h["m_z"]);
            data.fog_start = Convert.ToSingle(h["fog_start"]);
            data.fog_end = Convert.ToSingle(h["fog_end"]);
            m_fogSettings.mDatas.Add(data);
        }
    }

    void LoadAchives()
    {
        ArrayList groups = (ArrayList)JSON.JsonDecode(ResourceManager.Singleton.LoadTextFile("AchiveDataList"));
        m_achives = new AchiveDataList();
        m_achives.m_groups = new AchiveGroup[groups.Count];
        for (int i = 0; i < groups.Count; i++)
        {
            Hashtable h = (Hashtable)groups[i];
            AchiveGroup group = new AchiveGroup();
            group.m_type = (AchievementType)Enum.Parse(typeof(AchievementType), (string)h["m_type"]);
            group.m_order = (int)h["m_order"];
            group.m_isActive = (bool)h["m_isActive"];
            group.m_showProcess = (bool)h["m_showProcess"];
            ArrayList datas = (ArrayList)h["m_datas"];
            group.m_datas = new AchiveData[datas.Count];
            for (int j = 0; j < datas.Count; j++)
            {
                Hashtable d = (Hashtable)datas[j];
                AchiveData data = new AchiveData();
                data.m_title = (string)d["m_title"];
                data.m_des = (string)d["m_des"];
                data.m_rewardId = (string)d["m_rewardId"];
                data.m_rewardNum = (int)d["m_rewardNum"];
                data.m_targetNum = (int)d["m_targetNum"];
                group.m_datas[j] = data;
            }
            m_achives.m_groups[i] = group;
            m_achiveTarget[group.m_type] = new AchiveState(group);
        }
        m_achives.init();

        // Counts kept locally; the daily ones (Login, weichat) are set after a sync.
        m_achiveTarget[AchievementType.CloudChaser].m_target = GlobalVars.CloudCollectNum;
        m_achiveTarget[AchievementType.WindMill].m_target = GlobalVars.WindMillRotaion;
        m_achiveTarget[AchievementType.FaceBook].m_target = SaveDataInJson.Instance.GetInt("socialSuccess");
        refreshAllAchive(false);
    }

    public int Gold
    {
        get { return SaveDataInJson.Instance.getAntiCheatValue("gold", 0); }
    }

    // Gold bought with real money that the player model has not yet counted against heart buys.
    public int PaidCoins
    {
        get { return SaveDataInJson.Instance.GetInt("paidCoins"); }
        set { SaveDataInJson.Instance.SetInt("paidCoins", value); }
    }

    void addAntiCheat(string key, int num)
    {
        AntiCheat c = new AntiCheat(0);
        SaveDataInJson.Instance.readAntiCheat(key, c);
        c.RealValue += num;
        SaveDataInJson.Instance.saveAntiCheat(key, c);
    }

    public void addGold(int num)
    {
        addAntiCheat("gold", num);
    }

    public void subGold(int num)
    {
        addAntiCheat("gold", -Mathf.Min(num, Gold));
    }

    // Gold gained here that the next sync reports to the server.
    public void addLocalGold(int num)
    {
        addAntiCheat("localGold", num);
    }

    // Moon coins granted here (a publisher's purchase); "localMoon" keeps them until the sync.
    public void localGiveMoon(int num)
    {
        addAntiCheat("moonCoin", num);
        addAntiCheat("localMoon", num);
    }

    public DataItem getItemById(string id)
    {
        foreach (DataItem item in m_allItems.m_items)
        {
            if (item.m_id == id)
            {
                return item;
            }
        }
        return null;
    }

    public DataItem getItemFromPurchase(PurchasedItem p)
    {
        foreach (DataItem item in m_allItems.m_items)
        {
            if (p != PurchasedItem.None && item.m_purchaseEnum == p)
            {
                return item;
            }
        }
        return null;
    }

    public DataItem getStoreItem(int index)
    {
        return m_storeItems[index];
    }

    // Price of num items, in moon coins if the item costs moon, else in gold.
    public int getItemPrice(DataItem item, int num)
    {
        int price = item.m_moonPriceSafe.RealValue > 0 ? item.m_moonPriceSafe.RealValue : item.m_coinPriceSafe.RealValue;
        return price * num;
    }

    public int getItemNumber(string id)
    {
        return getItemOldNumber(id) + getItemChange(id);
    }

    public int getItemOldNumber(string id)
    {
        return SaveDataInJson.Instance.getAntiCheatValue("item_" + id, 0);
    }

    public int getItemChange(string id)
    {
        return SaveDataInJson.Instance.GetInt("itemChange_" + id);
    }

    public void clearItemChange(string id)
    {
        SaveDataInJson.Instance.DeleteKey("itemChange_" + id);
    }

    public void clearAllItemChange()
    {
        for (int i = 0; i < m_useItems.Length; i++)
        {
            clearItemChange(m_useItems[i]);
        }
    }

    // Remembers that tip number tip is not to be shown again.
    public void addBanTip(int tip)
    {
        SaveDataInJson.Instance.SetInt("banTip", SaveDataInJson.Instance.GetInt("banTip") | (1 << tip));
    }

    public AchiveState getAchivementState(AchievementType type)
    {
        return m_achiveTarget[type];
    }

    public void refreshAllAchive(bool showTip)
    {
        foreach (AchiveState state in m_achiveTarget.Values)
        {
            state.refreshState(showTip);
        }
    }

    // Achievements shown in the list with a level waiting to be claimed.
    public int getReadyAchiveCount()
    {
        int num = 0;
        foreach (AchiveState state in m_achiveTarget.Values)
        {
            if (state.m_state == AchiveState.Ready && m_achives.m_dict[state.m_type].m_isActive)
            {
                num++;
            }
        }
        return num;
    }
}
