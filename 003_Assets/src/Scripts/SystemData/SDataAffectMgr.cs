/*
 * Loads affect rows from a prefab's ComSDataAffect component into a dictionary keyed by Name,
 * wrapping each row in a SecureSDataAffect. Find looks one up by name or returns null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using UnityEngine;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SDataAffectMgr
{
    public Dictionary<string, SecureSDataAffect> dataList = new Dictionary<string, SecureSDataAffect>();

	public bool Initialize( GameObject dataPerfabs )
    {
		#region 2014.09.29
		// 스크립트가 붙어 있는 오브젝트에서 가져오는 방식으로 변경
		ComSDataAffect comData = dataPerfabs.GetComponent<ComSDataAffect>();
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

	public bool AddData(ComSDataAffect comData)
    {

        dataList.Clear();

        for (int i = 0, size = comData.dataInfoList.Count; i < size; ++i)
        {
            var data = comData.dataInfoList[i];
             
            // Names must be unique. A repeat stops the load with false, and entries added before
            // it remain because the dictionary was cleared at the start.
            if( dataList.ContainsKey( data.Name ) )
            {
                return false;
            }

			dataList.Add( data.Name, new SecureSDataAffect(data) );
        }
        
        return true;
    }

    public SecureSDataAffect Find( string name)
    {
        if (dataList.ContainsKey(name))
			return dataList[ name];
		
		return null; 
    }

}
