/*
 * Groups skill rows from the ComSDataSkill component into one list per SkillType, with each row
 * wrapped in SecureSDataSkill. Lookups go by type, by type and grade, or by a point total.
 * FindByPoint converts the point total into a grade before calling the type-and-grade Find.
 */
using UnityEngine;
using System.Collections.Generic;

public class SDataSkillMgr
{
    public Dictionary<SkillType, List<SecureSDataSkill>> dataList = new Dictionary<SkillType, List<SecureSDataSkill>>();

    public bool Initialize(GameObject dataPerfabs)
    {
        ComSDataSkill comData = dataPerfabs.GetComponent<ComSDataSkill>();
        if (comData == null)
            return false;

        if (!AddData(comData))
            return false;

        return true;
    }

    public bool AddData(ComSDataSkill comData)
    {
        dataList.Clear();

        int count = comData.dataInfoList.Count;
        for (int i = 0; i < count; i++)
        {
            SDataSkill data = comData.dataInfoList[i];

            List<SecureSDataSkill> list = null;
            // Within a type, each Grade may appear only once, and a second row with the same type
            // and grade ends loading with false.
            if (dataList.ContainsKey(data.Type))
            {
                list = dataList[data.Type];

                int lCount = list.Count;
                for (int l = 0; l < lCount; l++)
                {
                    SecureSDataSkill secureData = list[l];
                    if (secureData.Type == data.Type && secureData.Grade == data.Grade)
                        return false;
                }

                list.Add(new SecureSDataSkill(data));
            }
            else
            {
                list = new List<SecureSDataSkill>();
                list.Add(new SecureSDataSkill(data));

                dataList.Add(data.Type, list);
            }
        }

        return true;
    }

    public List<SecureSDataSkill> Find(SkillType type)
    {
        if (dataList.ContainsKey(type))
            return dataList[type];

        return null;
    }

    public SecureSDataSkill Find(SkillType type, int grade)
    {
        // Returns the first entry in the type's list with the given grade, or null if the type or
        // grade is absent.
        List<SecureSDataSkill> list = Find(type);
        if (list != null)
        {
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
                SecureSDataSkill data = list[i];
                if (data.Grade == grade)
                    return data;
            }
        }

        return null;
    }

    public SecureSDataSkill FindByPoint(SkillType type, int point)
    {
        int grade = 0;
        // Thresholds map points to grades: 100 or more gives 3, 60 to 99 gives 2, and 30 to 59
        // gives 1. For example, 75 points looks up grade 2, while 29 or fewer returns null without
        // a lookup.
        if (point >= 100)
            grade = 3;
        else if (point >= 60)
            grade = 2;
        else if (point >= 30)
            grade = 1;

        if (grade > 0)
            return Find(type, grade);

        return null;
    }
}
