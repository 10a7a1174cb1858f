/*
 * Keeps crafting recipes keyed by Index, loaded from the ComSDataRecipe component, and answers
 * lookups by index or by result item. GetRecipiesByLevel filters by the current Player level.
 * FindNewOpenRecipe builds on that list, using saved user data and finished achievements to find
 * recipes that are now available but not yet recorded as opened.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SDataRecipeMgr
{
    public Dictionary<int, SDataRecipe> dataList = new Dictionary<int, SDataRecipe>();

    public bool Initialize(GameObject dataPerfabs)
    {
        ComSDataRecipe comData = dataPerfabs.GetComponent<ComSDataRecipe>();
        if (comData == null)
            return false;

        if (!AddData(comData))
            return false;

        return true;
    }

    public bool AddData(ComSDataRecipe comData)
    {
        dataList.Clear();

        int count = comData.dataInfoList.Count;
        for (int i = 0; i < count; i++)
        {
            SDataRecipe data = comData.dataInfoList[i];

            if (dataList.ContainsKey(data.Index))
                return false;

            dataList.Add(data.Index, data);
        }

        return true;
    }

    public SDataRecipe Find(int index)
    {
        if (dataList.ContainsKey(index))
            return dataList[index];

        return null;
    }

    public List<SDataRecipe> GetRecipiesByLevel()
    {
        List<SDataRecipe> list = new List<SDataRecipe>();
            
        foreach(SDataRecipe sData in dataList.Values)
        {
            // A recipe qualifies when its MakeNeedLevel is at or below the player's level, so at
            // player level 10 a recipe needing 10 is included and one needing 11 is not.
            if (sData.MakeNeedLevel <= Player.Instance.Level)
                list.Add(sData);
        }

        return list;
    }

    public SDataRecipe FindByItemIndex(int index)
    {
        // Returns the first recipe whose ResultIndex matches. If several recipes make the same
        // item, which one comes first depends on dictionary enumeration order.
        foreach (SDataRecipe sData in dataList.Values)
        {
            if (sData.ResultIndex == index)
                return sData;
        }

        return null;
    }

    public List<SDataRecipe> FindNewOpenRecipe()
    {        
        List<SDataRecipe> list = new List<SDataRecipe>();

        List<int> openRecipe = null;
        // If no OPENRECIPE list is saved, every recipe that passes the level filter counts as not
        // yet opened.
        if (!SaveDataMgr.LoadUserListData<int>("?tag=OPENRECIPE", out openRecipe))
            openRecipe = new List<int>();

        Dictionary<int, int> questList = null;
        // The load result is ignored here. A null questList is handled below by treating any quest
        // requirement as unmet.
        SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=CLEARQUEST", out questList);

        List<SDataRecipe> dataRecipeList = SystemDataMgr.Instance.RecipeMgr.GetRecipiesByLevel();

        int count = dataRecipeList.Count;
        for (int i = 0; i < count;i++)
        {
            SDataRecipe recipeData = dataRecipeList[i];
            // 새로 오픈된 레시피일 때
            if (!openRecipe.Contains(recipeData.Index))
            {
                bool isNew = true;

                // 퀘스트 조건 판단
                if (recipeData.QuestIndex != 0)
                {
                    // QuestIndex 0 means there is no quest requirement. Otherwise the saved level
                    // for that quest must reach QuestLevel: a requirement of 2 passes with a saved
                    // 3 and fails with a saved 1, and a quest missing from the save fails.
                    int questLevel;
                    if (questList != null && questList.TryGetValue(recipeData.QuestIndex, out questLevel))
                    {
                        isNew = recipeData.QuestLevel <= questLevel;
                    }
                    else
                        isNew = false;
                }
                
                // 업적
                if (isNew && recipeData.AchievementIndex != 0)
                {
                    // Starts false, so the recipe is new only if a finished achievement with the
                    // same Index and a Grade at or above AchievementGrade is found. A null
                    // AchievementMgr leaves it false.
                    isNew = false;
                    AchievementMgr mgr = Player.Instance.AchievementMgr;
                    if (mgr != null)
                    {
                        List<Achievement> endMissions = mgr.GetEndAchievements();
                        int missionCount = endMissions.Count;
                        for (int m = 0; m < missionCount; m++)
                        {
                            Achievement data = endMissions[m];
                            if (recipeData.AchievementIndex == data.Index)
                            {
                                isNew = recipeData.AchievementGrade <= data.Grade;
                                break;
                            }
                        }
                    }
                
                }
                
                if (isNew)
                    list.Add(recipeData);
            }
        }
        return list;
    }
}
