/*
 * Builds the scrolling quest list for one act and refreshes each slot's state whenever the tab is
 * selected. Wake calls SetList once to add one slot prefab per quest and to work out the scroll
 * offset of the last played quest. Select calls SetData to fill slots with lock state, player
 * records and background textures, then applies that offset. Slot i in control.Controls is read as
 * the slot for all_quests[i], so both must keep the same order. Textures loaded in SetData are
 * cached by key and released in Unselect.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestTabControl : TabControl
{
    /// <summary>
    /// Passed to QuestMgr.GetQuestsList to pick which quests the tab lists.
    /// </summary>
    public byte act;

    private List<SDataQuest> all_quests;
    private dfScrollPanel scroll;
    private Vector2 scroll_pos = Vector2.zero;

    /// <summary>
    /// Cache of loaded backgrounds; each key is also the path suffix used to unload it.
    /// </summary>
    private Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D> ();

    public override void Wake ()
    {
        base.Wake ();

        SetList ();
    }

    public override void Init ()
    {
        // use_step is cleared before the base Init runs.
        use_step = false;

        base.Init ();
    }

    private void SetList ()
    {
        GameObject quest_slot = ResourcesMgr.LoadResource ("UI/Camp/Quest") as GameObject;
        GameObject episode_slot = ResourcesMgr.LoadResource ("UI/Camp/Episode") as GameObject;
        GameObject prologue_slot = ResourcesMgr.LoadResource ("UI/Camp/Prologue") as GameObject;

        all_quests = SystemDataMgr.Instance.QuestMgr.GetQuestsList (act);

        int last_scroll_index = 0;
        SaveDataMgr.LoadUserData ("?tag=LASTPLAYQUEST", out last_scroll_index);

        scroll = control as dfScrollPanel;
        for (int i = 0, max = all_quests.Count; i < max; ++i) {
            SDataQuest squest = all_quests[i];

            dfControl instance = null;

            // The prefab matches the quest type, so each slot later carries the matching
            // information component.
            switch (squest.QuestType) {
            case BMNet.QuestType.Quest:
                instance = control.AddPrefab (quest_slot);
                break;
            case BMNet.QuestType.Episode:
                instance = control.AddPrefab (episode_slot);
                break;
            case BMNet.QuestType.Prologue:
                instance = control.AddPrefab (prologue_slot);
                break;
            }

            // Until the last played quest is reached, each slot adds its height plus top and
            // bottom padding; on reaching it the index becomes -1 and adding stops. E.g. three
            // 100-high slots with padding 5 and 5 before it give 330, minus the top padding gives
            // 325. If the quest is never found, or the saved index is 0, the offset ends at 0.
            if(last_scroll_index == squest.Index) {
                last_scroll_index = -1;
            } else if(last_scroll_index > 0) {
                scroll_pos.y += instance.Height + scroll.FlowPadding.top + scroll.FlowPadding.bottom;
            }
        }

        if(last_scroll_index == -1) {
            scroll_pos.y -= scroll.FlowPadding.top;
        } else {
            scroll_pos.y = 0.0f;
        }
    }

    private void SetData ()
    {
        List<BMNet.MyQuestData> my_quests = Player.Instance.Quests;
        int player_lev = Player.Instance.Level;

        for (int i = 0, max = all_quests.Count; i < max; ++i) {
            SDataQuest squest = all_quests[i];
            Texture2D texture = null;
            
            // Scenes whose names contain one of these three names share one texture per name; any
            // other scene loads a texture under its own name.
            if(squest.Scene.Contains("RuinVillage")) {
                if(!textures.TryGetValue("RuinVillage", out texture)) {
                    texture = ResourcesMgr.LoadResource("UI/Quest/RuinVillage") as Texture2D;
                    textures.Add("RuinVillage", texture);
                }
            } else if (squest.Scene.Contains("GrassLand")) {
                if(!textures.TryGetValue("GrassLand", out texture)) {
                    texture = ResourcesMgr.LoadResource("UI/Quest/GrassLand") as Texture2D;
                    textures.Add("GrassLand", texture);
                }
            } else if(squest.Scene.Contains("CliffDay")) {
                if(!textures.TryGetValue("CliffDay", out texture)) {
                    texture = ResourcesMgr.LoadResource("UI/Quest/CliffDay") as Texture2D;
                    textures.Add("CliffDay", texture);
                }
            } else {
                if(!textures.TryGetValue(squest.Scene, out texture)) {
                    texture = ResourcesMgr.LoadResource("UI/Quest/" + squest.Scene) as Texture2D;
                    textures.Add(squest.Scene, texture);
                }
            }

            // locked is set true for a first quest (PrevIndex 0) whose PlayLevel the player meets,
            // for a Quest-type entry the player has a record of, or when the quest before it has
            // any nonzero clear rank and the level is met.
            bool locked = false;

            BMNet.MyQuestData myquest = null;

            if (squest.PrevIndex == 0 && squest.PlayLevel <= player_lev) {
                locked = true;
            }
            // The search stops at the first record of the quest itself; a record matching only the
            // previous quest does not end the loop.
            for (int j = 0, mMax = my_quests.Count; j < mMax; ++j) {
                BMNet.MyQuestData my_quest = my_quests[j];

                if(squest.QuestType == BMNet.QuestType.Quest && squest.Index == my_quest.quest_index) {
                    locked = true;
                    myquest = my_quest;
                    break;
                } else if (squest.PrevIndex != 0 && squest.PrevIndex == my_quest.quest_index) {
                    for (int k = 0, kMax = my_quest.clear_rank_info.Count; k < kMax; ++k) {
                        BMNet.QuestRankData quest_rank = my_quest.clear_rank_info[k];
                        if (quest_rank.clear_Rank != 0 && squest.PlayLevel <= player_lev) {
                            locked = true;
                            break;
                        }
                    }
                }
            }

            switch (squest.QuestType) {
            case BMNet.QuestType.Quest:
                // Only Quest-type slots receive the player's record and the texture cache.
                QuestInformation quest_info = control.Controls[i].GetComponent<QuestInformation> ();
                quest_info.SetInformation (squest, myquest, locked);
                quest_info.SetTexture(textures);
                break;
            case BMNet.QuestType.Episode:
                EpisodeInformation episode_info = control.Controls[i].GetComponent<EpisodeInformation> ();
                episode_info.SetInformation (squest, locked);
                break;
            case BMNet.QuestType.Prologue:
                PrologueInformation prologue_info = control.Controls[i].GetComponent<PrologueInformation> ();
                prologue_info.SetInformation (squest);
                break;
            default:
                continue;
            }
        }

        // User data is saved after every refresh.
        SaveDataMgr.SaveUserData ();
    }

    public override void Select ()
    {
        SetData ();

        scroll.IsVisible = true;
        scroll.AutoReset = false;
        // The offset computed once in SetList is applied on each selection.
        scroll.ScrollPosition = scroll_pos;
    }

    public override void Unselect ()
    {
        // Each cached texture is unloaded by its path and the cache emptied, so the next Select
        // loads them again.
        foreach(string name in textures.Keys) {
            ResourcesMgr.UnLoadResource("UI/Quest/" + name);
        }
        textures.Clear ();
    }
}
