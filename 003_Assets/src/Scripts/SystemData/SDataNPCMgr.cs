/*
 * Keeps NPC definitions keyed by Index, loaded from a prefab's ComSDataNPC component with each row
 * copied into a SecureSDataNPC. Find returns one NPC or null. GetNPCItems joins an NPC to the item
 * table through SystemDataMgr.Instance.ItemMgr, so the item manager must already be loaded when it
 * is called.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using UnityEngine;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SDataNPCMgr
{
    public Dictionary<int, SecureSDataNPC> dataList = new Dictionary<int, SecureSDataNPC>();

	public bool Initialize(GameObject dataPerfabs )
    {
		#region 2014.09.29
		// 스크립트가 붙어 있는 오브젝트에서 가져오는 방식으로 변경
		ComSDataNPC comData = dataPerfabs.GetComponent<ComSDataNPC>();
		if( comData == null )
		{
			return false;
		}
		#endregion
		
		if( !AddData(comData))
		{
			return false;
		}

		return true;
    }

	public bool AddData(ComSDataNPC comData)
    {

        dataList.Clear();

        for (int i = 0, size = comData.dataInfoList.Count; i < size; ++i)
        {
            var data = comData.dataInfoList[i];
             
            // A duplicate Index aborts the load with false, and the NPCs added before it remain.
            if( dataList.ContainsKey( data.Index ) )
            {
                return false;
            }

			dataList.Add( data.Index, new SecureSDataNPC(data) );
        }
        
        return true;
    }

	public SecureSDataNPC Find(int index)
    {
        if (dataList.ContainsKey(index))
            return dataList[ index];
		
		return null; 
    }
	
	#region 2014.04.21
	#region 2014.02.06
	/// <summary>
	/// Returns nine entries in a fixed slot order: weapon at 0, then head, upper, lower, gloves,
	/// boots, ring and necklace, with bracelet at 8. An equipment index that has no matching item
	/// yields a null entry instead of being skipped, so the positions never shift.
	/// </summary>
	public List<SecureSDataItem> GetNPCItems(int index)
	{
		var data = Find(index);
		var objList = new List<SecureSDataItem>();
		
		objList.Add(SystemDataMgr.Instance.ItemMgr.Find(data.Weapon));
		objList.Add(SystemDataMgr.Instance.ItemMgr.Find(data.Head));
		objList.Add(SystemDataMgr.Instance.ItemMgr.Find(data.Upper));
		objList.Add(SystemDataMgr.Instance.ItemMgr.Find(data.Lower));
		objList.Add(SystemDataMgr.Instance.ItemMgr.Find(data.Gloves));
		objList.Add(SystemDataMgr.Instance.ItemMgr.Find(data.Boots));
		objList.Add(SystemDataMgr.Instance.ItemMgr.Find(data.Ring));
		objList.Add(SystemDataMgr.Instance.ItemMgr.Find(data.Necklace));
		objList.Add(SystemDataMgr.Instance.ItemMgr.Find(data.Bracelet));
		
		return objList;
	}
	#endregion
	#endregion
}
