/*
 * Builds the monster table keyed by Index from a prefab's ComSDataMonster component, copying each
 * row into a SecureSDataMonster. Find returns one monster or null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using UnityEngine;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SDataMonsterMgr
{
    public Dictionary<int, SecureSDataMonster> dataList = new Dictionary<int, SecureSDataMonster>();

	public bool Initialize(GameObject dataPerfabs )
    {
		#region 2014.09.29
		// 스크립트가 붙어 있는 오브젝트에서 가져오는 방식으로 변경
		ComSDataMonster comData = dataPerfabs.GetComponent<ComSDataMonster>();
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

	public bool AddData(ComSDataMonster comData)
	{

		// Clearing first makes a second Initialize replace the table. A repeated Index returns
		// false and keeps the monsters added before it.
		dataList.Clear();

		for (int i = 0, size = comData.dataInfoList.Count; i < size; ++i)
		{
			var data = comData.dataInfoList[i];
			 
			if( dataList.ContainsKey( data.Index ) )
			{
				return false;
			}

			dataList.Add( data.Index, new SecureSDataMonster(data) );
		}

		return true;
	}

	public SecureSDataMonster Find(int index)
    {
        if (dataList.ContainsKey(index))
            return dataList[ index];
		
		return null; 
    }
}
