/*
 * Plain data records for characters, ranking, pact matches, comrades, friends and posts, with
 * public fields only and no behavior. List fields start as empty lists, so a freshly built record
 * never holds a null list, while string and DateTime fields keep their language defaults until
 * assigned. CharacterData and OtherCharacterData both carry WearItemData lists, and RankData and
 * Top100RankData share the pair of a byte rank and a long rank_point.
 */
using System;
using System.Collections.Generic;

namespace BMNet {
    public class CharacterData {
        public long character_sn;
        public string character_name;
        public long character_exp;
        public int character_gold;
        public int character_bone;
        public bool bloodpact;
        public DateTime bp_hide_end_date;
        /// <summary>
        /// Initialized to an empty list, so worn items can be appended without a null check.
        /// </summary>
        public List<WearItemData> wear_item = new List<WearItemData>();
    }

    public class OtherCharacterData {
        public long character_sn;
        public string character_name;
        public long character_exp;
        public byte rank;
        public long rank_point;
        public List<WearItemData> wear_item = new List<WearItemData>();
    }

    public class RankData {
        public byte rank;
        public long rank_point;
        public int win_count;
        public int lose_count;
    }

    public class Top100RankData {
        public long character_sn;
        public string character_name;
        public byte rank;
        public long rank_point;
    }

    public class BloodPactMatchData {
        public long match_sn;
        public long character_sn;
        public string character_name;
        public byte play_type;
        public bool match_result;
        public bool iscomplete;
        public long rewardfame;
        public DateTime reg_date;
    }

    public class PvpComradeData {
        public long character_sn;
        public string character_name;
        public long character_exp;
        public bool is_key;
    }

    public class ComradeCombatData {
        public long character_sn;
        public bool is_key;
        public int damageByCorrupt;
        public int killByCorrupts;
    }

    public class FriendsData {
        public long character_sn;
        public string character_name;
        public long character_exp;
        public DateTime last_login_date;
        public DateTime summon_date;
        public string sns_sn;
        public byte sns_type;
        /// <summary>
        /// Req_FriendAccept sends back a long field with this same name.
        /// </summary>
        public long request_sn;
    }

    public class PostData {
        public long post_sn;
        public int post_type;
        public int attach_type;
        public int attach_item_count;
        public long target_character_sn;
        public string target_character_name;
        public DateTime reg_date;
    }
}
