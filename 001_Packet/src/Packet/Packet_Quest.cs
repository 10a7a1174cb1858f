/*
 * Quest and pact-match messages. Creating a quest returns the spawn layout of item boxes,
 * monsters, bosses and comrades with their drop items, and then start, success or fail requests
 * report on the run. Success and fail requests send achievement progress and per-comrade combat
 * counters, and the success response returns new totals alongside the get_ and reward_ amounts.
 * The BloodPact messages register, hide, list, start and end matches and fetch rankings, with
 * match end reusing PvpComradeData for combat results. List fields start empty except
 * rank_list_data, which stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace BMNet {
    public class Req_CreateQuest {
        public int quest_index;
        public byte quest_level;
        public byte quest_type;
    }

    /// <summary>
    /// Four separate spawn lists, each entry keyed by a uid and a SpawnerType; boss entries also
    /// hold three single part items.
    /// </summary>
    public class Res_CreateQuest : ResponseBase {
        public int quest_index;
        public int dungeon_level;
        public int revive_count;
        public int recovery_count;
        public List<SpawnItemBoxData> item_data = new List<SpawnItemBoxData>();
        public List<SpawnMonsterData> monster_data = new List<SpawnMonsterData>();
        public List<SpawnBossData> boss_data = new List<SpawnBossData>();
        public List<SpawnComradeData> comrade_data = new List<SpawnComradeData>();
    }

    public class Req_StartQuest {
        public long character_sn;
    }

    public class Res_StartQuest : ResponseBase {
    }

    public class Req_SuccessQuest {
        public List<AchievementUpdateData> achieve_update_datas = new List<AchievementUpdateData>();
        public List<ItemData> items_drop = new List<ItemData>();
        public bool isdamage;
        public List<long> killedCorrupts = new List<long>();
        public List<long> summonedCompanions = new List<long>();
        public List<ComradeCombatData> comrade_combat_datas = new List<ComradeCombatData>();
    }

    public class Res_SuccessQuest : ResponseBase {
        public int remain_gold;
        public long remain_character_exp;
        public int remain_character_bone;
        public bool is_new_friend_request;
        public bool is_new_post;
        public List<MyAchievementData> achieve_update_datas = new List<MyAchievementData>();
        /// <summary>
        /// A byte, the same type as QuestRankData.clear_Rank.
        /// </summary>
        public byte clear_rank;
        /// <summary>
        /// Gold, exp and bone each come as separate get_ and reward_ values next to the remain_
        /// totals.
        /// </summary>
        public int get_gold;
        public int reward_gold;
        public long get_exp;
        public long reward_exp;
        public int get_bone;
        public int reward_bone;
        /// <summary>
        /// Returned as PvpComradeData, while Req_SuccessQuest sends ComradeCombatData.
        /// </summary>
        public List<PvpComradeData> companions = new List<PvpComradeData>();
        public List<PvpComradeData> corrupts = new List<PvpComradeData>();
        public List<ItemData> get_items_drop = new List<ItemData>();
        public List<ItemData> get_quest_Items = new List<ItemData>();
        public List<ItemData> get_reward_quest_Items = new List<ItemData>();
    }

    public class Req_FailQuest {
        public List<AchievementUpdateData> achieve_update_datas = new List<AchievementUpdateData>();
        public List<ComradeCombatData> comrade_combat_datas = new List<ComradeCombatData>();
    }

    /// <summary>
    /// Unlike the success response, it holds no currency or item fields, only the two is_new_ flags
    /// and achievement results.
    /// </summary>
    public class Res_FailQuest : ResponseBase {
        public bool is_new_friend_request;
        public bool is_new_post;
        public List<MyAchievementData> achieve_update_datas = new List<MyAchievementData>();
    }

    public class Req_GetMyQuestList {
    }

    public class Res_GetMyQuestList : ResponseBase {
        public List<MyQuestData> quest_info = new List<MyQuestData>();
    }

    public class Req_BloodPactReg {
        public long character_sn;
    }

    public class Res_BloodPactReg : ResponseBase {
    }

    public class Req_BloodPactHide {
        public long character_sn;
    }

    public class Res_BloodPactHide : ResponseBase {
        public int remaind_cash;
        public DateTime reg_date;
    }

    public class Req_BloodPactMatchList {
        public long character_sn;
    }

    public class Res_BloodPactMatchList : ResponseBase {
        public List<BloodPactMatchData> list = new List<BloodPactMatchData>();
    }

    public class Req_BloodPactMatchStart {
        public int quest_index;
        public byte quest_level;
        public byte match_type;
        /// <summary>
        /// Several identifying fields at once: a match_sn, a post_sn and a target character,
        /// alongside quest index and level.
        /// </summary>
        public long match_sn;
        public long post_sn;
        public long target_character_sn;
    }

    public class Res_BloodPactMatchStart : ResponseBase {
        public int remain_bone;
        public DateTime bp_hide_end_date;
        public List<SpawnComradeData> corrupt_data = new List<SpawnComradeData>();
    }

    public class Req_BloodPactMatchEnd {
        public bool is_win;
        public List<AchievementUpdateData> achieve_update_datas = new List<AchievementUpdateData>();
        /// <summary>
        /// Uses PvpComradeData here, while the quest success and fail requests send
        /// ComradeCombatData.
        /// </summary>
        public List<PvpComradeData> comrade_combat_datas = new List<PvpComradeData>();
    }

    public class Res_BloodPactMatchEnd : ResponseBase {
        public bool is_win;
        public long total_exp;
        public long total_fame;
        public long prev_fame;
        public long reward_fame;
        public bool is_new_friend_request;
        public List<MyAchievementData> achieve_update_datas = new List<MyAchievementData>();
        public List<PvpComradeData> comrade_datas = new List<PvpComradeData>();
    }

    public class Req_BloodPactRankList {
    }

    public class Res_BloodPactRankList : ResponseBase {
        public RankData my_rank_data;
        /// <summary>
        /// Not initialized, so unlike the other list fields in this file it is null on a new
        /// object.
        /// </summary>
        public List<Top100RankData> rank_list_data;
    }
}
