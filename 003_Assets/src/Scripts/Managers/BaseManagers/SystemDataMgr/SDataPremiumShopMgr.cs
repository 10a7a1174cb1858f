/*
 * Holds premium shop entries keyed by Index, filled from the ComSDataPremiumShop component on a
 * data prefab. After Initialize, entries can be fetched by index or gathered into new lists by
 * reward item type or by trade type. A repeated Index makes loading fail.
 */
using UnityEngine;
using System.Collections.Generic;
using BMNet;

public class SDataPremiumShopMgr
{
    public Dictionary<int, SDataPremiumShop> dataList = new Dictionary<int, SDataPremiumShop>();

    public bool Initialize(GameObject dataPerfabs)
    {
        ComSDataPremiumShop comData = dataPerfabs.GetComponent<ComSDataPremiumShop>();
        if (comData == null)
            return false;

        if (!AddData(comData))
            return false;

        return true;
    }

    public bool AddData(ComSDataPremiumShop comData)
    {
        dataList.Clear();

        int count = comData.dataInfoList.Count;
        for (int i = 0; i < count; i++)
        {
            SDataPremiumShop data = comData.dataInfoList[i];

            if (dataList.ContainsKey(data.Index))
                return false;

            dataList.Add(data.Index, data);
        }

        return true;
    }

    public SDataPremiumShop Find(int index)
    {
        if (dataList.ContainsKey(index))
            return dataList[index];

        return null;
    }

    public SDataPremiumShop Find(string index)
    {
        // Convert.ToInt32 returns 0 for a null string and throws FormatException for text that is
        // not a number, so only numeric strings reach the int lookup.
        return Find(System.Convert.ToInt32(index));
    }

    public List<SDataPremiumShop> GetPremiumsByType(ItemType type)
    {
        // Each call builds a fresh list, empty when nothing matches, so adding to or removing from
        // it leaves dataList unchanged.
        List<SDataPremiumShop> list = new List<SDataPremiumShop>();

        foreach (SDataPremiumShop value in dataList.Values)
        {
            if (value.RewardType == type)
                list.Add(value);
        }

        return list;
    }

    public List<SDataPremiumShop> GetPremiumsByTradeType(TradeType type)
    {
        List<SDataPremiumShop> list = new List<SDataPremiumShop>();

        foreach (SDataPremiumShop value in dataList.Values)
        {
            if (value.BuyType == type)
                list.Add(value);
        }

        return list;
    }
}
