/*
 * Loads action rows from the ComSDataAction component on a prefab object and groups them by Key,
 * wrapping each row in a SecureSDataAction. Initialize fetches the component and calls AddData.
 * Find returns the list for a key, or null when the key is absent. Within one key every Name must
 * be unique.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using UnityEngine;


[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SDataActionMgr
{
    public Dictionary<string, List<SecureSDataAction>> dataList = new Dictionary<string,List<SecureSDataAction>>();

	public bool Initialize(GameObject dataPerfabs)
    {
		#region 2014.09.29
		// 스크립트가 붙어 있는 오브젝트에서 가져오는 방식으로 변경
		ComSDataAction comData = dataPerfabs.GetComponent<ComSDataAction>();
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

	public bool AddData(ComSDataAction comData)
    {

        // Clearing first means each load replaces the earlier contents instead of adding to them.
        dataList.Clear();

        for (int i = 0, size = comData.dataInfoList.Count; i < size; ++i)
        {
            var data = comData.dataInfoList[i];

            List<SecureSDataAction> objList = null;
            
            if ( dataList.ContainsKey( data.Key ) )
            {
                objList = dataList[data.Key];

                // Scans this key's list for a row with the same Name. For example, two rows with
                // Key "Run" and Name "A" make AddData return false at the second row, and the rows
                // already added stay.
                for( int j = 0, temp = objList.Count; j < temp; ++j )
                {
                    var data2 = objList[j];
                    
                    if( data2.Name == data.Name )
                    {
                        return false;
                    }

                }
				objList.Add(new SecureSDataAction(data));
            }
            else
            {
                objList = new List<SecureSDataAction>();
				objList.Add(new SecureSDataAction(data));
				dataList.Add(data.Key, objList);
            }
        }
        
        return true;
    }

	public List<SecureSDataAction> Find( string key )
    {
		if( dataList.ContainsKey( key ) )
			return dataList[ key ];
		
		return null; 
    }

}
