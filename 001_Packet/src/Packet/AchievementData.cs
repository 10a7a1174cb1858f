/*
 * Achievement progress records: a full form with a completed flag, and a lighter update form
 * without it.
 */
namespace BMNet {
    public class MyAchievementData {
        public int index;
        public int grade;
        public int count;
        public bool completed;
    }

    public class AchievementUpdateData {
        public int index;
        public int grade;
        public int count;
    }
}
