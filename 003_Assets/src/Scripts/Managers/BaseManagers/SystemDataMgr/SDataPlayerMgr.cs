/*
 * Loads the player level table from a prefab component into a dictionary keyed by level, wrapping
 * each row in SecureSDataPlayer. Initialize must run before Find or FindByExp. It rebuilds the
 * table and returns false if the component is missing or a level repeats. While loading, it also
 * raises Define.MaxPlayerLv to the highest level seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class SDataPlayerMgr
{
    public Dictionary<int, SecureSDataPlayer> dataList = new Dictionary<int, SecureSDataPlayer>();

    public bool Initialize(GameObject dataPerfabs)
    {
        ComSDataPlayer comData = dataPerfabs.GetComponent<ComSDataPlayer>();
        if (comData == null)
            return false;

        if (!AddData(comData))
            return false;

        return true;
    }

    bool AddData(ComSDataPlayer comData)
    {
        dataList.Clear();

        int count = comData.dataInfoList.Count;
        for (int i = 0; i < count; i++)
        {
            SDataPlayer data = comData.dataInfoList[i];

            if (dataList.ContainsKey(data.Level))
                return false;

            // Define.MaxPlayerLv is only ever raised here, never lowered, so after levels 1 to 50
            // load it holds at least 50.
            Define.MaxPlayerLv = Define.MaxPlayerLv >= data.Level ? Define.MaxPlayerLv : data.Level;

            dataList.Add(data.Level, new SecureSDataPlayer(data));
        }

        return true;
    }

    public SecureSDataPlayer Find(int level)
    {
        if (dataList.ContainsKey(level))
            return dataList[level];

        return null;
    }

    public SecureSDataPlayer FindByExp(long exp)
    {
        foreach (SecureSDataPlayer info in dataList.Values)
        {
            if (info.Start_Exp <= exp && info.End_Exp >= exp)
                return info;
        }

        return null;
    }
}
