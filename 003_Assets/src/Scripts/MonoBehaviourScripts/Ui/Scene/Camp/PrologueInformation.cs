/*
 * Shows a prologue quest in the camp UI and, when chosen, asks the server to create that quest.
 * The response handler saves the last act, quest and dungeon level to user data. It then hands the
 * quest to GameMgr and switches to the game.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrologueInformation : MonoBehaviour 
{
    public dfLabel  label;

    SDataQuest cur_quest;

    public void SetInformation(SDataQuest quest)
    {
        cur_quest = quest;
        label.Text = Util.LocalizedNameString(cur_quest.Index.ToString());
    }
    
    public void CreateQuest()
    {
        WebController.Instance.CreateQuest(cur_quest.Index, (byte)cur_quest.QuestLevel, OnCreateQuest);
    }

    void OnCreateQuest<T>(T data)
    {
        BMNet.Res_CreateQuest res = data as BMNet.Res_CreateQuest;

        SaveDataMgr.WriteUserData("?tag=LASTACT", cur_quest.Act);
        SaveDataMgr.WriteUserData("?tag=LASTPLAYQUEST", res.quest_index);       

        Dictionary<int, int> questLevelList = null;
        // The per-quest dungeon level map is updated only if it could be loaded. Otherwise nothing
        // is written under that key, though SaveUserData still runs.
        if (SaveDataMgr.LoadUserDictionaryData<int, int>("?tag=LASTPLAYQUESTLEVEL", out questLevelList))
        {
            if (questLevelList.ContainsKey(res.quest_index))
                questLevelList[res.quest_index] = res.dungeon_level;
            else
                questLevelList.Add(res.quest_index, res.dungeon_level);

            SaveDataMgr.WriteUserData("?tag=LASTPLAYQUESTLEVEL", questLevelList);
        }
        SaveDataMgr.SaveUserData();
        
        GameMgr.quest_data = cur_quest;
        GameMgr.quest      = res;

        CampMgr.Instance.GoToGame();
    }
}
