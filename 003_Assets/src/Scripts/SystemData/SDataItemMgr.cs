/*
 * Holds item definitions keyed by Index, built from a prefab's ComSDataItem component. Initialize
 * fetches the component, AddData copies each SDataItem into a SecureSDataItem, and the lookups
 * read the result. Find returns one item or null. The FindBy methods scan every stored item and
 * return a new list.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using UnityEngine;
using BMNet;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SDataItemMgr
{
    public Dictionary<int, SecureSDataItem> dataList = new Dictionary<int, SecureSDataItem>();

	public bool Initialize(GameObject dataPerfabs )
    {
		#region 2014.09.29
		// 스크립트가 붙어 있는 오브젝트에서 가져오는 방식으로 변경
		ComSDataItem comData = dataPerfabs.GetComponent<ComSDataItem>();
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

	public bool AddData(ComSDataItem comData)
    {

        dataList.Clear();

        for (int i = 0, size = comData.dataInfoList.Count; i < size; ++i)
        {
            var data = comData.dataInfoList[i];
             
            // A repeated Index ends the load with false, and the items already added stay.
            if( dataList.ContainsKey( data.Index ) )
            {
                return false;
            }

			dataList.Add( data.Index, new SecureSDataItem(data) );
        }
        
        return true;
    }

	public SecureSDataItem Find(int index)
    {
        if (dataList.ContainsKey(index))
            return dataList[ index];
		
		return null; 
    }

	/// <summary>
	/// Always returns a new list, empty when no item has that type. Its order follows the
	/// dictionary's enumeration.
	/// </summary>
	public List<SecureSDataItem> FindByType(ItemType type)
    {
		var objList = new List<SecureSDataItem>();
        
        foreach( var data in dataList.Values )
		{
			if( data.Type == type )
			{
				objList.Add( data );
			}
		}
		
		return objList;
    }

	#region 2014.08.06
	public List<SecureSDataItem> FindByGroup(string group, ItemCategory category)
    {
		var objList = new List<SecureSDataItem>();
        
        foreach( var data in dataList.Values )
		{
			// Group is compared with string equality, so the match is exact and case-sensitive.
			if( data.Category == category && data.Group == group )
			{
				objList.Add( data );
			}
		}
		
		return objList;
    }

	/// <summary>
	/// Runs the same scan as the overload above but filters on Type instead of Category.
	/// </summary>
	public List<SecureSDataItem> FindByGroup(string group, ItemType type)
    {
		var objList = new List<SecureSDataItem>();
        
        foreach( var data in dataList.Values )
		{
			if( data.Type == type && data.Group == group )
			{
				objList.Add( data );
			}
		}
		
		return objList;
    }
	#endregion
}
