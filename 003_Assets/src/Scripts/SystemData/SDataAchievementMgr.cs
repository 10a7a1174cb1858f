/*
 * Builds an index of achievement rows. Initialize reads the ComSDataAchievement component from a
 * prefab object and hands it to AddData. AddData groups the component's dataInfoList rows into
 * lists keyed by each row's Index. Find returns the whole list for one index. Rows are stored as
 * given, without a secure copy.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using UnityEngine;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SDataAchievementMgr
{
    public Dictionary<int, List<SDataAchievement>> dataDic = new Dictionary<int, List<SDataAchievement>>();   

	public bool Initialize(GameObject dataPerfabs )
    {
		#region 2014.09.29
		// 스크립트가 붙어 있는 오브젝트에서 가져오는 방식으로 변경
		ComSDataAchievement comData = dataPerfabs.GetComponent<ComSDataAchievement>();
		// If the object lacks the component, Initialize returns false before AddData runs, so the
		// dictionary keeps its earlier contents.
		if( comData == null )
		{
			return false;
		}
		#endregion
		
        if( !AddData( comData ) )
		{
			return false;
		}

		return true;
    }

    public bool AddData( ComSDataAchievement comData)
    {

        // Clearing first makes a reload replace the data rather than merge it. If a later row
        // fails, the rows added before it stay in the dictionary.
        dataDic.Clear();
         
        for (int i = 0, size = comData.dataInfoList.Count; i < size; ++i)
        {
            var data = comData.dataInfoList[i];
            List<SDataAchievement> objList = null;

            if (dataDic.ContainsKey(data.Index))
            {
                objList = dataDic[data.Index];
                // Several rows may share one Index. Only a repeat of a row already in that list,
                // as List.Contains compares them, makes AddData return false.
                if (!objList.Contains(data))
                {
                    objList.Add(data);
                }

                else
                {
                    return false;
                }
            }
            else
            {
                objList = new List<SDataAchievement>();
                objList.Add(data);
                dataDic.Add(data.Index, objList);
            }
        }
        
        return true;
    }

    public List<SDataAchievement> Find(int index)
    {
        if (dataDic.ContainsKey(index))
            return dataDic[index];

        return null; 
    }

}
