/*
 * Achievement list, progress update and reward messages: updates go out as AchievementUpdateData,
 * and results come back as MyAchievementData, which adds the completed flag.
 */
using System.Collections.Generic;

namespace BMNet {
    public class Res_GetAchieveList : ResponseBase {
        public List<MyAchievementData> achieves = new List<MyAchievementData>();
    }

    public class Req_UpdateAchieve {
        public List<AchievementUpdateData> update_datas = new List<AchievementUpdateData>();
    }

    public class Res_UpdateAchieve : ResponseBase {
        public List<MyAchievementData> achieves = new List<MyAchievementData>();
    }

    public class Req_GetAchieveReward {
        /// <summary>
        /// Pre-created, so index, grade and count can be set directly on a new request.
        /// </summary>
        public AchievementUpdateData achieve_data = new AchievementUpdateData();
    }

    public class Res_GetAchieveReward : ResponseBase {
        public int gold;
        public int cash;
        public int bone;
        public ItemData item;
        public MyAchievementData achieve_data;
    }
}
