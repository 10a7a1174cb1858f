/*
 * Indexes quest rows from the ComSDataQuest component under a string key made from each quest's
 * Index and QuestLevel, so one quest can have a row per level. Find expects a key built the same
 * way with Util.AppendString. GetQuestsList picks out the level-1 rows of one act.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class SDataQuestMgr
{
    public Dictionary<string, SDataQuest> dataList = new Dictionary<string, SDataQuest>();

    public bool Initialize(GameObject dataPerfabs)
    {
        ComSDataQuest comData = dataPerfabs.GetComponent<ComSDataQuest>();
        if (comData == null)
            return false;

        if (!AddData(comData))
            return false;

        return true;
    }

    public bool AddData(ComSDataQuest comData)
    {
        dataList.Clear();

        int count = comData.dataInfoList.Count;
        for (int i = 0; i < count; i++)
        {
            SDataQuest data = comData.dataInfoList[i];

            // The same Index with a different QuestLevel gives a different key, but a repeated
            // Index and QuestLevel pair makes AddData stop and return false.
            if (dataList.ContainsKey(Util.AppendString(data.Index, data.QuestLevel)))
                return false;

            dataList.Add(Util.AppendString(data.Index, data.QuestLevel), data);
        }

        return true;
    }

    public SDataQuest Find(string quest)
    {
        if (dataList.ContainsKey(quest))
            return dataList[quest];

        return null;
    }

    public List<SDataQuest> GetQuestsList(int act)
    {
        List<SDataQuest> list = new List<SDataQuest>();

        // Only acts 1 to 6 are matched, and any other value returns the empty list created above.
        // For act 3, the result holds every QuestLevel 1 row whose Act is 3, in dictionary
        // enumeration order.
        switch(act)
        {
            case 1:
                list = dataList.Values.Where(quest => quest.QuestLevel == 1 && quest.Act == 1).ToList();
                break;
            case 2:
                list = dataList.Values.Where(quest => quest.QuestLevel == 1 && quest.Act == 2).ToList();
                break;
            case 3:
                list = dataList.Values.Where(quest => quest.QuestLevel == 1 && quest.Act == 3).ToList();
                break;
            case 4:
                list = dataList.Values.Where(quest => quest.QuestLevel == 1 && quest.Act == 4).ToList();
                break;
            case 5:
                list = dataList.Values.Where(quest => quest.QuestLevel == 1 && quest.Act == 5).ToList();
                break;
            case 6:
                list = dataList.Values.Where(quest => quest.QuestLevel == 1 && quest.Act == 6).ToList();
                break;
        }

        return list;
    }
}
