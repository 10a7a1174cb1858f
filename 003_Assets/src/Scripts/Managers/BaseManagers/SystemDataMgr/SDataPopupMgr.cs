/*
 * Builds a lookup of popup definitions keyed by PopupType from the ComSDataPopup component on a
 * data prefab. AddData clears the table first and stops with false at the first repeated type,
 * keeping only the rows before it. Find returns null for an unknown type.
 */
using UnityEngine;
using System.Collections.Generic;

public class SDataPopupMgr
{
    public Dictionary<PopupType, SDataPopup> dataList = new Dictionary<PopupType, SDataPopup>();

    public bool Initialize(GameObject dataPerfabs)
    {
        ComSDataPopup comData = dataPerfabs.GetComponent<ComSDataPopup>();
        if (comData == null)
            return false;

        if (!AddData(comData))
            return false;

        return true;
    }

    public bool AddData(ComSDataPopup comData)
    {
        dataList.Clear();

        int count = comData.dataInfoList.Count;
        for (int i = 0; i < count; i++)
        {
            SDataPopup data = comData.dataInfoList[i];

            if (dataList.ContainsKey(data.Type))
                return false;

            dataList.Add(data.Type, data);
        }

        return true;
    }

    public SDataPopup Find(PopupType type)
    {
        if (dataList.ContainsKey(type))
            return dataList[type];

        return null;
    }
}
