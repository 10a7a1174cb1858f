/*
 * Quest clear records and spawn descriptors, where each spawn type pairs a uid and SpawnerType
 * with drop items or, for comrades, a full CharacterData.
 */
using System.Collections.Generic;

namespace BMNet {
    public class MyQuestData {
        public int quest_index;
        /// <summary>
        /// Each entry pairs a quest_level with its clear_Rank.
        /// </summary>
        public List<QuestRankData> clear_rank_info = new List<QuestRankData>();
    }

    public class QuestRankData {
        public byte quest_level;
        public byte clear_Rank;
    }

    public class SpawnItemBoxData {
        public int uid;
        public SpawnerType spawner_type;
        public List<ItemData> drop_items = new List<ItemData>();
    }

    public class SpawnMonsterData {
        public int uid;
        public SpawnerType spawner_type;
        public List<ItemData> drop_items = new List<ItemData>();
    }

    public class SpawnBossData {
        public int uid;
        public SpawnerType spawner_type;
        public List<ItemData> drop_items = new List<ItemData>();
        /// <summary>
        /// Three fixed part-item slots besides the general drops list, each null unless set.
        /// </summary>
        public ItemData parts1_item;
        public ItemData parts2_item;
        public ItemData parts3_item;
    }

    public class SpawnComradeData {
        public int uid;
        public SpawnerType spawner_type;
        public CharacterData comrade_data;
    }
}
