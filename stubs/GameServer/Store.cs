// Stand-in for the game's web server (in-memory store): users, characters and what the requests put there.
using System;
using System.Collections.Generic;
using BMNet;

namespace GameServer
{
    public class Fail : Exception
    {
        public SERVER_ERROR code;

        public Fail(SERVER_ERROR code) : base(code.ToString())
        {
            this.code = code;
        }
    }

    // Values by the names the client reads, where 001 has them (TRADE_TYPE, INVALID_USER_SESSION, VERSION_OLD).
    public static class Names
    {
        public static int Of(string type, string name, int fallback)
        {
            Type t = typeof(ResponseBase).Assembly.GetType("BMNet." + type);
            object v;
            return t != null && Enum.TryParse(t, name, out v) ? Convert.ToInt32(v) : fallback;
        }

        public static SERVER_ERROR Error(string name, SERVER_ERROR fallback)
        {
            return (SERVER_ERROR)Of("SERVER_ERROR", name, (int)fallback);
        }

        public static int Trade(string name, TradeType fallback)
        {
            return Of("TRADE_TYPE", name, (int)fallback);
        }
    }

    public class User
    {
        public long user_sn, character_sn;
        public string user_id = string.Empty, sns_sn = string.Empty, sns_user_name = string.Empty, reg_id = string.Empty;
        public byte sns_type;
        public int cash;
        public List<string> devices = new List<string>();
    }

    public class Play
    {
        public int quest_index, revive, recovery;
        public byte quest_level, match_type;
        public bool started;
        public long match_sn;
        public List<long> corrupts = new List<long>();
    }

    public class Character
    {
        public long character_sn, user_sn, exp, rank_point;
        public string name;
        public int gold, bone, win_count, lose_count;
        public bool bloodpact;
        public DateTime hide_end = DateTime.UtcNow;
        public DateTime last_login = DateTime.MinValue;
        public SortedDictionary<long, InventoryData> inven = new SortedDictionary<long, InventoryData>();
        public SortedDictionary<int, SortedDictionary<byte, byte>> quests = new SortedDictionary<int, SortedDictionary<byte, byte>>();
        public SortedDictionary<int, MyAchievementData> achieves = new SortedDictionary<int, MyAchievementData>();
        public HashSet<long> friends = new HashSet<long>();
        public Dictionary<long, DateTime> summon_dates = new Dictionary<long, DateTime>();
        public List<PostData> posts = new List<PostData>();
        public List<BloodPactMatchData> matches = new List<BloodPactMatchData>();
        public Play play;
    }

    public class FriendRequest
    {
        public long request_sn, from, to;
    }

    public class Store
    {
        public readonly object sync = new object();
        public Dictionary<long, User> users = new Dictionary<long, User>();
        public Dictionary<long, Character> chars = new Dictionary<long, Character>();
        public Dictionary<string, long> sessions = new Dictionary<string, long>();
        public Dictionary<string, long> cert_codes = new Dictionary<string, long>();
        public List<FriendRequest> requests = new List<FriendRequest>();
        // What the server keeps of each quest's map, by quest index (the scenes' export; none ships, as the scenes are not written): its item boxes and bosses with their drops.
        public Dictionary<int, Res_CreateQuest> maps = new Dictionary<int, Res_CreateQuest>();
        long next_sn = 1000;
        Random random = new Random();

        public long NextSn()
        {
            return ++next_sn;
        }

        public int Random(int max)
        {
            return random.Next(max);
        }

        public Character Named(string name)
        {
            foreach (Character c in chars.Values)
                if (string.Equals(c.name, name, StringComparison.OrdinalIgnoreCase))
                    return c;
            return null;
        }

        public Character Char(long sn)
        {
            Character c;
            if (!chars.TryGetValue(sn, out c))
                throw new Fail(SERVER_ERROR.NOT_FIND_CHARACTER);
            return c;
        }

        public string NewSession(long user_sn)
        {
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = user_sn;
            return token;
        }

        public bool IsOnline(long user_sn)
        {
            return sessions.ContainsValue(user_sn);
        }

        // Items
        public static InventoryData Copy(InventoryData i)
        {
            return (InventoryData)i.GetType().GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(i, null);
        }

        public static int TypeOf(int item_index)
        {
            Row r = Tables.Item(item_index);
            return r == null ? (int)ItemType.None : (int)r.E<ItemType>("Type", ItemType.None);
        }

        public static bool IsWeapon(int type)
        {
            return type >= (int)ItemType.Gauntlet && type <= (int)ItemType.Shackle;
        }

        // Adds count of an item: onto a stack of the same index when the item stacks, else as a new entry.
        public InventoryData AddItem(Character c, int item_index, int count)
        {
            Row r = ItemRow(item_index);
            int max = r.I("MaxCount");
            if (max > 1)
                foreach (InventoryData i in c.inven.Values)
                    if (i.item_index == item_index)
                    {
                        if (i.item_count + count > max)
                            throw new Fail(SERVER_ERROR.EXCESS_ITEM_MAXCOUNT);
                        i.item_count += count;
                        return Copy(i);
                    }
            if (max > 1 && count > max)
                throw new Fail(SERVER_ERROR.EXCESS_ITEM_MAXCOUNT);
            InventoryData item = new InventoryData { inven_sn = NextSn(), item_index = item_index, item_type = (int)r.E<ItemType>("Type", ItemType.None), item_count = max > 1 ? count : 1 };
            c.inven[item.inven_sn] = item;
            for (int n = 1; max <= 1 && n < count; n++)
                AddItem(c, item_index, 1);
            return Copy(item);
        }

        public InventoryData Own(Character c, long inven_sn, int item_index)
        {
            InventoryData i;
            if (!c.inven.TryGetValue(inven_sn, out i) || (item_index != 0 && i.item_index != item_index))
                throw new Fail(SERVER_ERROR.NOT_MATCH_INVENTORY_ITEM);
            return i;
        }

        // Takes count away from a stack; the copy returned has count 0 when the stack is gone.
        public InventoryData Take(Character c, InventoryData i, int count)
        {
            if (count <= 0 || i.item_count < count)
                throw new Fail(SERVER_ERROR.NOT_ENOUHG_ITEM_COUNT);
            i.item_count -= count;
            if (i.item_count <= 0)
                c.inven.Remove(i.inven_sn);
            return Copy(i);
        }

        // Currencies: a price of TradeType Gold/Gem/Bone.
        public void Pay(Character c, TradeType type, int price)
        {
            User u = users[c.user_sn];
            if (price <= 0)
                return;
            if (type == TradeType.Gold && c.gold < price)
                throw new Fail(SERVER_ERROR.SHORTAGE_GOLD);
            if (type == TradeType.Gem && u.cash < price)
                throw new Fail(SERVER_ERROR.SHORTAGE_GEM);
            if (type == TradeType.Bone && c.bone < price)
                throw new Fail(SERVER_ERROR.SHORTAGE_BONE);
            if (type == TradeType.Gold) c.gold -= price;
            else if (type == TradeType.Gem) u.cash -= price;
            else if (type == TradeType.Bone) c.bone -= price;
            else throw new Fail(SERVER_ERROR.INVALID_REQUEST);
        }

        public void Give(Character c, TradeType type, int amount)
        {
            if (type == TradeType.Gold) c.gold += amount;
            else if (type == TradeType.Gem) users[c.user_sn].cash += amount;
            else if (type == TradeType.Bone) c.bone += amount;
        }

        public int PriceOf(int item_index)
        {
            return ItemRow(item_index).I("BuyPrice");
        }

        public static Row ItemRow(int item_index)
        {
            Row r = Tables.Item(item_index);
            if (r == null)
                throw new Fail(SERVER_ERROR.NOT_FIND_SYSTEMDATA_ITEM);
            return r;
        }

        // Views
        public CharacterData Data(Character c)
        {
            return new CharacterData { character_sn = c.character_sn, character_name = c.name, character_exp = c.exp, character_gold = c.gold,
                character_bone = c.bone, bloodpact = c.bloodpact, bp_hide_end_date = c.hide_end, wear_item = Worn(c) };
        }

        public List<WearItemData> Worn(Character c)
        {
            List<WearItemData> list = new List<WearItemData>();
            foreach (InventoryData i in c.inven.Values)
                if (i.item_state == InventoryData.ITEM_STATE.EQUIP)
                    list.Add(new WearItemData { inven_sn = i.inven_sn, item_index = i.item_index, item_type = i.item_type,
                        item_socket1 = i.item_socket1, item_socket2 = i.item_socket2, item_socket3 = i.item_socket3 });
            return list;
        }

        public FriendsData Friend(Character c, Character me)
        {
            DateTime summon;
            if (me == null || !me.summon_dates.TryGetValue(c.character_sn, out summon))
                summon = DateTime.MinValue;
            return new FriendsData { character_sn = c.character_sn, character_name = c.name, character_exp = c.exp, last_login_date = c.last_login,
                summon_date = summon, sns_sn = users[c.user_sn].sns_sn, sns_type = users[c.user_sn].sns_type };
        }

        public PvpComradeData Comrade(long sn, bool is_key)
        {
            Character c;
            chars.TryGetValue(sn, out c);
            return new PvpComradeData { character_sn = sn, is_key = is_key, character_name = c == null ? null : c.name, character_exp = c == null ? 0 : c.exp };
        }

        public List<Character> Ranking()
        {
            List<Character> list = new List<Character>();
            foreach (Character c in chars.Values)
                if (c.bloodpact)
                    list.Add(c);
            list.Sort((a, b) => a.rank_point != b.rank_point ? b.rank_point.CompareTo(a.rank_point) : a.character_sn.CompareTo(b.character_sn));
            return list;
        }

        public RankData Rank(Character c)
        {
            return new RankData { rank = (byte)Math.Min(255, Ranking().IndexOf(c) + 1), rank_point = c.rank_point, win_count = c.win_count, lose_count = c.lose_count };
        }

        public void Post(Character to, PostSendType type, PostAttachType attach, int count, Character from)
        {
            to.posts.Add(new PostData { post_sn = NextSn(), post_type = (int)type, attach_type = (int)attach, attach_item_count = count,
                target_character_sn = from == null ? 0 : from.character_sn, target_character_name = from == null ? string.Empty : from.name, reg_date = DateTime.UtcNow });
        }

        public bool HasRequest(Character c)
        {
            foreach (FriendRequest r in requests)
                if (r.to == c.character_sn)
                    return true;
            return false;
        }

        // Achievements: one entry per index of the table, at its lowest grade.
        public void InitAchieves(Character c)
        {
            foreach (Row r in Tables.Get("Achievement"))
            {
                MyAchievementData a;
                int index = r.I("Index");
                if (!c.achieves.TryGetValue(index, out a))
                    c.achieves[index] = new MyAchievementData { index = index, grade = r.I("Grade") };
                else if (r.I("Grade") < a.grade && a.count == 0 && !a.completed)
                    a.grade = r.I("Grade");
            }
        }

        public List<MyAchievementData> Achieves(Character c)
        {
            InitAchieves(c);
            List<MyAchievementData> list = new List<MyAchievementData>();
            foreach (MyAchievementData a in c.achieves.Values)
                list.Add(CopyAchieve(a));
            return list;
        }

        public static MyAchievementData CopyAchieve(MyAchievementData a)
        {
            return new MyAchievementData { index = a.index, grade = a.grade, count = a.count, completed = a.completed };
        }

        // Rows of what the client never reports: logins (once a day, when the Daily rows start over), the level and cleared quests.
        public List<MyAchievementData> ServerAchieves(Character c, bool new_day)
        {
            foreach (Row r in Tables.Get("Achievement"))
                if (new_day && r.E<AchievementType>("Type", AchievementType.None) == AchievementType.Daily)
                    c.achieves.Remove(r.I("Index"));
            InitAchieves(c);
            List<AchievementUpdateData> updates = new List<AchievementUpdateData>();
            foreach (Row r in Tables.Get("Achievement"))
            {
                MyAchievementData a = c.achieves[r.I("Index")];
                if (r.I("Grade") != a.grade)
                    continue;
                AchievementSubject subject = r.E<AchievementSubject>("Subject", AchievementSubject.None);
                SortedDictionary<byte, byte> ranks;
                int count = a.count;
                if (subject == AchievementSubject.Login && new_day)
                    count++;
                else if (subject == AchievementSubject.LevelUp)
                    count = Tables.Level(c.exp);
                else if (subject == AchievementSubject.ClearQuest && c.quests.TryGetValue(r.I("SubjectIndex"), out ranks))
                    foreach (KeyValuePair<byte, byte> rank in ranks)
                        if (rank.Key >= r.I("SubjectGrade") && rank.Value != 0)
                            count = Math.Max(count, 1);
                if (count > a.count)
                    updates.Add(new AchievementUpdateData { index = a.index, grade = a.grade, count = count });
            }
            return UpdateAchieves(c, updates);
        }

        public List<MyAchievementData> UpdateAchieves(Character c, List<AchievementUpdateData> updates)
        {
            InitAchieves(c);
            List<MyAchievementData> list = new List<MyAchievementData>();
            if (updates == null)
                return list;
            foreach (AchievementUpdateData u in updates)
                if (!c.achieves.ContainsKey(u.index))
                    throw new Fail(SERVER_ERROR.NOT_FOUND_ACHIEVEMENT);
            foreach (AchievementUpdateData u in updates)
            {
                MyAchievementData a = c.achieves[u.index];
                if (u.count > a.count)
                    a.count = u.count;
                // reaching the current grade's count is reported as completed (the client's banner); the reward request moves the grade on
                MyAchievementData done = CopyAchieve(a);
                foreach (Row r in Tables.Get("Achievement"))
                    if (r.I("Index") == a.index && r.I("Grade") == a.grade && a.count >= r.I("SubjectCount"))
                        done.completed = true;
                list.Add(done);
            }
            return list;
        }
    }
}
