/*
 * Loads localization rows from a prefab's ComSDataLocalize component into a dictionary keyed by
 * Keyword. Find returns a row, or null when the keyword is absent.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using UnityEngine;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SDataLocalizeMgr 
{
	public Dictionary<string, SDataLocalize>	dataList = new Dictionary<string, SDataLocalize>();
	
	public bool Initialize(GameObject dataPerfabs )
    {
		#region 2014.09.29
		// 스크립트가 붙어 있는 오브젝트에서 가져오는 방식으로 변경
		ComSDataLocalize comData = dataPerfabs.GetComponent<ComSDataLocalize>();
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

	public bool AddData(ComSDataLocalize comData)
    {
        dataList.Clear();

        for (int i = 0, size = comData.dataInfoList.Count; i < size; ++i)
        {
            var data = comData.dataInfoList[i];
             
            if( dataList.ContainsKey( data.Keyword ) )
            {
                return false;
            }

			// Rows are stored as the same objects held in the component's list, not as copies, so
			// changes made through Find also show in the component. A repeated Keyword stops the
			// load with false.
			dataList.Add( data.Keyword, data );
        }
        
        return true;
    }

	public SDataLocalize Find(string Keyword)
    {
        if (dataList.ContainsKey(Keyword))
            return dataList[ Keyword];
		
		return null; 
    }
}
