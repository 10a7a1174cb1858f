// Stand-in for the game's web server (quest, blood pact, friend and post requests): answers from the store and the tables.
using System;
using System.Collections.Generic;
using BMNet;

namespace GameServer
{
    public partial class Api
    {
        public static int hide_hours = 24, win_fame = 10, lose_fame = 5, attend_gold = 100, free_revives = 1;

        Row QuestRow(int index, int level)
        {
            Row q = Tables.Quest(index, level);
            if (q == null)
                throw new Fail(SERVER_ERROR.NOT_FIND_SYSTEMDATA_QUEST);
            return q;
        }

        Play NewPlay(Row q, byte match_type)
        {
            return new Play { quest_index = q.I("Index"), quest_level = (byte)q.I("QuestLevel"), match_type = match_type, revive = Math.Min(free_revives, q.I("ReviveLimit")), recovery = q.I("RecoveryPotion") };
        }

        SpawnComradeData Spawn(int uid, SpawnerType type, Character c)
        {
            return new SpawnComradeData { uid = uid, spawner_type = type, comrade_data = s.Data(c) };
        }

        public Res_CreateQuest Req_CreateQuest(Req_CreateQuest req)
        {
            Character c = My();
            Row q = QuestRow(req.quest_index, req.quest_level);
            c.play = NewPlay(q, req.quest_type);
            // the prologue ends with the player's death, without a success request: playing it opens the next quest
            if (q.E<QuestType>("QuestType", QuestType.Quest) == QuestType.Prologue && !c.quests.ContainsKey(req.quest_index))
                c.quests[req.quest_index] = new SortedDictionary<byte, byte> { { req.quest_level, (byte)ClearRankType.D } };
            Res_CreateQuest res = new Res_CreateQuest();
            res.quest_index = req.quest_index;
            res.dungeon_level = req.quest_level;
            res.revive_count = c.play.revive;
            res.recovery_count = c.play.recovery;
            Res_CreateQuest map;
            if (s.maps.TryGetValue(req.quest_index, out map))
            {
                res.item_data.AddRange(map.item_data);
                res.boss_data.AddRange(map.boss_data);
            }
            foreach (long sn in c.friends)
                if (res.comrade_data.Count < 3)
                    res.comrade_data.Add(Spawn(res.comrade_data.Count + 1, SpawnerType.Companion, s.Char(sn)));
            return res;
        }

        Play Playing(Character c, bool salvation)
        {
            if (c.play == null || (c.play.match_type >= (byte)QuestType.SalvationJudge) != salvation)
                throw new Fail(SERVER_ERROR.NOT_FOUND_COMBAT_START_INFO);
            return c.play;
        }

        public Res_StartQuest Req_StartQuest(Req_StartQuest req)
        {
            Playing(My(), false).started = true;
            return new Res_StartQuest();
        }

        public Res_SuccessQuest Req_SuccessQuest(Req_SuccessQuest req)
        {
            Character c = My();
            Play p = Playing(c, false);
            Row q = QuestRow(p.quest_index, p.quest_level);
            Res_SuccessQuest res = new Res_SuccessQuest();
            res.achieve_update_datas = s.UpdateAchieves(c, req.achieve_update_datas);
            foreach (ItemData drop in req.items_drop ?? new List<ItemData>())
            {
                Row r = Tables.Item(drop.item_index);
                int count = Math.Max(1, drop.item_count);
                ItemType type = r == null ? ItemType.None : r.E<ItemType>("Type", ItemType.None);
                if (r == null)
                    Console.WriteLine("  unknown dropped item " + drop.item_index);
                else if (type == ItemType.Gold)
                    res.get_gold += count;
                else if (type == ItemType.Bone)
                    res.get_bone += count;
                else if (type == ItemType.Gem)
                    s.Give(c, TradeType.Gem, count);
                else
                {
                    InventoryData got = s.AddItem(c, drop.item_index, count);
                    res.get_items_drop.Add(new ItemData { inven_sn = got.inven_sn, item_index = got.item_index, item_count = count });
                }
            }
            res.reward_gold = q.I("Gold");
            res.reward_exp = q.I("EXP");
            c.gold += res.get_gold + res.reward_gold;
            c.bone += res.get_bone + res.reward_bone;
            c.exp += res.get_exp + res.reward_exp;
            ClearRankType rank = req.isdamage ? ClearRankType.A : ClearRankType.SS;
            res.clear_rank = (byte)rank;
            SortedDictionary<byte, byte> ranks;
            if (!c.quests.TryGetValue(p.quest_index, out ranks))
                c.quests[p.quest_index] = ranks = new SortedDictionary<byte, byte>();
            byte best;
            if (!ranks.TryGetValue(p.quest_level, out best) || best == 0 || (byte)rank < best)
                ranks[p.quest_level] = (byte)rank;
            res.achieve_update_datas.AddRange(s.ServerAchieves(c, false));
            foreach (long sn in req.summonedCompanions ?? new List<long>())
            {
                c.summon_dates[sn] = DateTime.UtcNow;
                res.companions.Add(s.Comrade(sn, false));
            }
            foreach (long sn in req.killedCorrupts ?? new List<long>())
                res.corrupts.Add(s.Comrade(sn, true));
            c.play = null;
            res.remain_gold = c.gold;
            res.remain_character_exp = c.exp;
            res.remain_character_bone = c.bone;
            res.is_new_friend_request = s.HasRequest(c);
            res.is_new_post = c.posts.Count > 0;
            return res;
        }

        public Res_FailQuest Req_FailQuest(Req_FailQuest req)
        {
            Character c = My();
            Playing(c, false);
            Res_FailQuest res = new Res_FailQuest();
            res.achieve_update_datas = s.UpdateAchieves(c, req.achieve_update_datas);
            c.play = null;
            res.is_new_friend_request = s.HasRequest(c);
            res.is_new_post = c.posts.Count > 0;
            return res;
        }

        public Res_GetMyQuestList Req_GetMyQuestList(Req_GetMyQuestList req)
        {
            Character c = My();
            Res_GetMyQuestList res = new Res_GetMyQuestList();
            foreach (KeyValuePair<int, SortedDictionary<byte, byte>> kv in c.quests)
            {
                MyQuestData d = new MyQuestData { quest_index = kv.Key };
                foreach (KeyValuePair<byte, byte> r in kv.Value)
                    d.clear_rank_info.Add(new QuestRankData { quest_level = r.Key, clear_Rank = r.Value });
                res.quest_info.Add(d);
            }
            return res;
        }

        public Res_UseConsumable Req_UseConsumable(Req_UseConsumable req)
        {
            Character c = My();
            User u = s.users[c.user_sn];
            Res_UseConsumable res = new Res_UseConsumable();
            ItemType use = (ItemType)req.use_type;
            if (use == ItemType.Recovery)
            {
                Play p = Playing(c, c.play != null && c.play.match_type >= (byte)QuestType.SalvationJudge);
                if (p.recovery <= 0)
                {
                    // the client rolls back what the refused item did by return_type
                    res.error_code = (int)SERVER_ERROR.NOT_ENOUHG_ITEM_COUNT;
                    res.return_type = (int)use;
                    return res;
                }
                p.recovery--;
                res.return_type = (int)TradeType.Gold;
                res.remain_count = p.recovery;
            }
            else if (use == ItemType.Revive)
            {
                Play p = Playing(c, c.play != null && c.play.match_type >= (byte)QuestType.SalvationJudge);
                TradeType trade = (TradeType)req.trade_type;
                if (trade == TradeType.Gold)
                    s.Pay(c, TradeType.Gold, s.PriceOf(95000));
                else if (trade == TradeType.Gem)
                    s.Pay(c, TradeType.Gem, s.PriceOf(95001));
                else if (p.revive <= 0)
                    throw new Fail(SERVER_ERROR.OVER_MAX_REVIVE_LIMIT);
                else
                    p.revive--;
                res.return_type = Names.Trade("REVIVE", TradeType.REVIVE);
                res.remain_count = p.revive;
                res.recovery_count = p.recovery;
            }
            else if (use == ItemType.Buff || use == ItemType.Summon)
            {
                s.Pay(c, TradeType.Bone, s.PriceOf(use == ItemType.Buff ? 96000 : 96001));
                res.return_type = use == ItemType.Buff ? Names.Trade("BONUS_HP", TradeType.BONUS_HP) : Names.Trade("BONE", TradeType.Bone);
                res.remain_count = c.bone;
            }
            else
                throw new Fail(SERVER_ERROR.INVALID_REQUEST);
            res.remain_gold = c.gold;
            res.remain_cash = u.cash;
            return res;
        }

        // Blood pact
        public Res_BloodPactReg Req_BloodPactReg(Req_BloodPactReg req)
        {
            Character c = My();
            c.bloodpact = true;
            c.hide_end = DateTime.UtcNow;
            return new Res_BloodPactReg();
        }

        public Res_BloodPactHide Req_BloodPactHide(Req_BloodPactHide req)
        {
            Character c = My();
            if (!c.bloodpact)
                throw new Fail(SERVER_ERROR.DID_NOT_BLOODPACT);
            s.Pay(c, TradeType.Gem, s.PriceOf(96005));
            c.hide_end = DateTime.UtcNow.AddHours(hide_hours);
            return new Res_BloodPactHide { remaind_cash = s.users[c.user_sn].cash, reg_date = c.hide_end };
        }

        public Res_BloodPactMatchList Req_BloodPactMatchList(Req_BloodPactMatchList req)
        {
            Character c = My();
            Res_BloodPactMatchList res = new Res_BloodPactMatchList();
            res.list.AddRange(c.matches);
            res.list.Sort((a, b) => a.reg_date.CompareTo(b.reg_date));
            return res;
        }

        public Res_BloodPactRankList Req_BloodPactRankList(Req_BloodPactRankList req)
        {
            Character c = My();
            Res_BloodPactRankList res = new Res_BloodPactRankList();
            res.my_rank_data = c.bloodpact ? s.Rank(c) : null;
            res.rank_list_data = new List<Top100RankData>();
            foreach (Character x in s.Ranking())
                if (res.rank_list_data.Count < 100)
                    res.rank_list_data.Add(new Top100RankData { character_sn = x.character_sn, character_name = x.name, rank = (byte)Math.Min(255, res.rank_list_data.Count + 1), rank_point = x.rank_point });
            return res;
        }

        // match_type 10 judges a random corrupt (price 96002); 11 revenge / 12 retry target a match or a post (96004 / 96003).
        public Res_BloodPactMatchStart Req_BloodPactMatchStart(Req_BloodPactMatchStart req)
        {
            Character c = My();
            Row q = QuestRow(req.quest_index, req.quest_level);
            if (!c.bloodpact)
                throw new Fail(SERVER_ERROR.DID_NOT_BLOODPACT);
            Character target = null;
            BloodPactMatchData match = null;
            PostData post = null;
            int price_item = 96002;
            if (req.match_type == (byte)QuestType.SalvationJudge)
            {
                List<Character> found = new List<Character>();
                foreach (Character x in s.chars.Values)
                    if (x != c && x.bloodpact && x.hide_end <= DateTime.UtcNow && !c.friends.Contains(x.character_sn))
                        found.Add(x);
                if (found.Count == 0)
                    throw new Fail(SERVER_ERROR.NOT_FOUND_CORRUPT);
                target = found[s.Random(found.Count)];
            }
            else
            {
                long sn = req.target_character_sn;
                if (req.match_sn != 0)
                {
                    match = c.matches.Find(m => m.match_sn == req.match_sn);
                    if (match == null)
                        throw new Fail(SERVER_ERROR.NOT_FOUND_COMBAT_START_INFO);
                    sn = match.character_sn;
                    price_item = match.play_type == 0 || match.play_type == 11 ? 96004 : 96003;
                }
                else if (req.post_sn != 0)
                {
                    post = c.posts.Find(x => x.post_sn == req.post_sn);
                    if (post == null)
                        throw new Fail(SERVER_ERROR.NOT_FOUND_COMBAT_START_INFO);
                    sn = post.target_character_sn;
                    price_item = 96004;
                }
                Character t;
                if (!s.chars.TryGetValue(sn, out t) || t == c)
                    throw new Fail(SERVER_ERROR.NOT_FOUND_KEY_COMRADE);
                if (c.friends.Contains(sn))
                    throw new Fail(SERVER_ERROR.CANNOT_ATTACK_OWN_FRIEND);
                if (t.hide_end > DateTime.UtcNow)
                    throw new Fail(SERVER_ERROR.HIDDEN_CHARACTER_PLAYER);
                target = t;
            }
            s.Pay(c, TradeType.Bone, s.PriceOf(price_item));
            if (post != null)
                c.posts.Remove(post);
            if (match == null)
            {
                match = new BloodPactMatchData { match_sn = s.NextSn(), character_sn = target.character_sn, character_name = target.name };
                c.matches.Add(match);
            }
            match.play_type = req.match_type;
            match.reg_date = DateTime.UtcNow;
            c.hide_end = DateTime.UtcNow;
            c.play = NewPlay(q, req.match_type);
            c.play.match_sn = match.match_sn;
            c.play.corrupts.Add(target.character_sn);
            Res_BloodPactMatchStart res = new Res_BloodPactMatchStart();
            res.remain_bone = c.bone;
            res.bp_hide_end_date = c.hide_end;
            res.corrupt_data.Add(Spawn(1, SpawnerType.Corrupt, target));
            return res;
        }

        public Res_BloodPactMatchEnd Req_BloodPactMatchEnd(Req_BloodPactMatchEnd req)
        {
            Character c = My();
            Play p = Playing(c, true);
            Row q = QuestRow(p.quest_index, p.quest_level);
            Res_BloodPactMatchEnd res = new Res_BloodPactMatchEnd();
            res.achieve_update_datas = s.UpdateAchieves(c, req.achieve_update_datas);
            res.is_win = req.is_win;
            res.prev_fame = c.rank_point;
            res.reward_fame = req.is_win ? win_fame : -Math.Min(lose_fame, c.rank_point);
            c.rank_point += res.reward_fame;
            if (req.is_win)
            {
                c.win_count++;
                c.exp += q.I("EXP");
            }
            else
                c.lose_count++;
            BloodPactMatchData match = c.matches.Find(m => m.match_sn == p.match_sn);
            if (match != null)
            {
                match.match_result = req.is_win;
                match.iscomplete = req.is_win;
                match.rewardfame = res.reward_fame;
            }
            res.achieve_update_datas.AddRange(s.ServerAchieves(c, false));
            foreach (long sn in p.corrupts)
            {
                Character t;
                if (!s.chars.TryGetValue(sn, out t))
                    continue;
                if (req.is_win)
                    t.matches.Add(new BloodPactMatchData { match_sn = s.NextSn(), character_sn = c.character_sn, character_name = c.name, play_type = 0, reg_date = DateTime.UtcNow });
                // the target of a revenge (11) hears of it won or lost; of a judge or retry, only when it is won
                if (p.match_type == 11)
                    s.Post(t, req.is_win ? PostSendType.Revenge : PostSendType.REVENGEQUEST_CHALLENGE_FAIL, PostAttachType.None, 0, c);
                else if (req.is_win)
                    s.Post(t, PostSendType.Corrupt, PostAttachType.None, 0, c);
            }
            foreach (PvpComradeData d in req.comrade_combat_datas ?? new List<PvpComradeData>())
                res.comrade_datas.Add(s.Comrade(d.character_sn, d.is_key));
            res.comrade_datas.Sort((a, b) => b.is_key.CompareTo(a.is_key));
            c.play = null;
            res.total_exp = c.exp;
            res.total_fame = c.rank_point;
            res.is_new_friend_request = s.HasRequest(c);
            return res;
        }

        // Friends
        List<FriendsData> Friends(Character c)
        {
            List<FriendsData> list = new List<FriendsData>();
            foreach (long sn in c.friends)
                list.Add(s.Friend(s.Char(sn), c));
            return list;
        }

        List<FriendsData> Requests(Character c)
        {
            List<FriendsData> list = new List<FriendsData>();
            foreach (FriendRequest r in s.requests)
                if (r.to == c.character_sn)
                {
                    FriendsData f = s.Friend(s.Char(r.from), c);
                    f.request_sn = r.request_sn;
                    list.Add(f);
                }
            return list;
        }

        List<FriendsData> Recommends(Character c)
        {
            List<FriendsData> list = new List<FriendsData>();
            List<Character> all = new List<Character>(s.chars.Values);
            all.Sort((p, q) => q.last_login.CompareTo(p.last_login));
            foreach (Character x in all)
                if (x != c && !c.friends.Contains(x.character_sn) && !s.requests.Exists(r => (r.from == c.character_sn && r.to == x.character_sn) || (r.to == c.character_sn && r.from == x.character_sn)) && list.Count < 10)
                    list.Add(s.Friend(x, c));
            return list;
        }

        public Res_FriendList Req_FriendList(Req_FriendList req)
        {
            return new Res_FriendList { friends_data = Friends(My()) };
        }

        public Res_FriendRecommendList Req_FriendRecommendList(Req_FriendRecommendList req)
        {
            return new Res_FriendRecommendList { recommend_data = Recommends(My()) };
        }

        public Res_FriendRequestList Req_FriendRequestList(Req_FriendRequestList req)
        {
            return new Res_FriendRequestList { request_data = Requests(My()) };
        }

        public Res_FriendRequest Req_FriendRequest(Req_FriendRequest req)
        {
            Character c = My();
            Character t = req.character_sn_res != 0 ? s.Char(req.character_sn_res) : s.Named(req.character_name_res);
            if (t == null || t == c)
                throw new Fail(SERVER_ERROR.NOT_FIND_CHARACTER);
            if (c.friends.Contains(t.character_sn))
                throw new Fail(SERVER_ERROR.ALREADY_FRIEND);
            if (s.requests.Exists(r => r.from == c.character_sn && r.to == t.character_sn))
                throw new Fail(SERVER_ERROR.OVERLAP_FRIEND_REQUEST);
            if (c.friends.Count >= 30)
                throw new Fail(SERVER_ERROR.MAX_FRIEND_COUNT);
            if (t.friends.Count >= 30)
                throw new Fail(SERVER_ERROR.THAT_PLAYER_CANNOT_HAS_MORE_FRIEND);
            s.requests.Add(new FriendRequest { request_sn = s.NextSn(), from = c.character_sn, to = t.character_sn });
            return new Res_FriendRequest { request_data = Recommends(c) };
        }

        public Res_FriendAccept Req_FriendAccept(Req_FriendAccept req)
        {
            Character c = My();
            FriendRequest fr = s.requests.Find(r => r.request_sn == req.request_sn && r.to == c.character_sn);
            if (fr == null)
                throw new Fail(SERVER_ERROR.NOT_EXIST_REQUEST);
            Character from = s.Char(fr.from);
            if (req.is_accept)
            {
                if (c.friends.Count >= 30)
                    throw new Fail(SERVER_ERROR.MAX_FRIEND_COUNT);
                if (from.friends.Count >= 30)
                    throw new Fail(SERVER_ERROR.THAT_PLAYER_CANNOT_HAS_MORE_FRIEND);
                c.friends.Add(from.character_sn);
                from.friends.Add(c.character_sn);
                s.requests.RemoveAll(r => (r.from == from.character_sn && r.to == c.character_sn) || (r.to == from.character_sn && r.from == c.character_sn));
            }
            else
                s.requests.Remove(fr);
            return new Res_FriendAccept { friends_data = Requests(c), friends_current_count = c.friends.Count };
        }

        public Res_FriendDel Req_FriendDel(Req_FriendDel req)
        {
            Character c = My();
            if (!c.friends.Remove(req.character_sn_friend))
                throw new Fail(SERVER_ERROR.NOT_FIND_FRIEND);
            Character f;
            if (s.chars.TryGetValue(req.character_sn_friend, out f))
                f.friends.Remove(c.character_sn);
            return new Res_FriendDel { friends_data = Friends(c), friends_current_count = c.friends.Count };
        }

        public Res_FriendSearch Req_FriendSearch(Req_FriendSearch req)
        {
            Character c = My();
            Character t = s.Named(req.character_name ?? string.Empty);
            if (t == null || t == c)
                throw new Fail(SERVER_ERROR.NOT_FIND_CHARACTER);
            return new Res_FriendSearch { search_data = s.Friend(t, c) };
        }

        // Posts
        public Res_PostList Req_PostList(Req_PostList req)
        {
            Res_PostList res = new Res_PostList();
            res.post_list.AddRange(My().posts);
            return res;
        }

        public Res_PostAttachReceive Req_PostAttachReceive(Req_PostAttachReceive req)
        {
            Character c = My();
            List<PostData> take = new List<PostData>();
            if (req.post_sn == 0)
                take = c.posts.FindAll(p => p.attach_type != (int)PostAttachType.None);
            else
            {
                PostData p = c.posts.Find(x => x.post_sn == req.post_sn);
                if (p == null)
                    throw new Fail(SERVER_ERROR.INVALID_REQUEST);
                take.Add(p);
            }
            foreach (PostData p in take)
            {
                PostAttachType a = (PostAttachType)p.attach_type;
                s.Give(c, a == PostAttachType.Gem ? TradeType.Gem : a == PostAttachType.Gold ? TradeType.Gold : a == PostAttachType.Bone ? TradeType.Bone : TradeType.None, p.attach_item_count);
                c.posts.Remove(p);
            }
            Res_PostAttachReceive res = new Res_PostAttachReceive();
            res.remaind_cash = s.users[c.user_sn].cash;
            res.remaind_gold = c.gold;
            res.remaind_bone = c.bone;
            res.post_list.AddRange(c.posts);
            return res;
        }
    }
}
