// Stand-in for the game's web server (account, character, item and shop requests): answers from the store and the tables.
using System;
using System.Collections.Generic;
using BMNet;

namespace GameServer
{
    public partial class Api
    {
        public static string min_version = "0";
        public static string chat_addr = "127.0.0.1";
        public static int chat_port;
        public static int start_gold = 1000, start_bone = 100;

        public Store s;
        public string session;
        public string set_cookie;

        User Me()
        {
            long sn;
            if (session == null || !s.sessions.TryGetValue(session, out sn) || !s.users.ContainsKey(sn))
                throw new Fail(Names.Error("INVALID_USER_SESSION", SERVER_ERROR.USER_SESSION_END));
            return s.users[sn];
        }

        Character My()
        {
            User u = Me();
            if (u.character_sn == 0)
                throw new Fail(SERVER_ERROR.NOT_FIND_CHARACTER);
            return s.Char(u.character_sn);
        }

        static int[] Version(string v)
        {
            List<int> parts = new List<int>();
            foreach (string p in (v ?? string.Empty).Split('.'))
            {
                int n;
                int.TryParse(p.Trim(), out n);
                parts.Add(n);
            }
            return parts.ToArray();
        }

        public static bool VersionOk(string v)
        {
            int[] a = Version(v), b = Version(min_version);
            for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                int x = i < a.Length ? a[i] : 0, y = i < b.Length ? b[i] : 0;
                if (x != y)
                    return x > y;
            }
            return true;
        }

        public Res_CheckVersion Req_CheckVersion(Req_CheckVersion req)
        {
            if (!VersionOk(req.version_string))
                throw new Fail(Names.Error("VERSION_OLD", SERVER_ERROR.OLD_CLIENT_VERSION));
            Res_CheckVersion res = new Res_CheckVersion();
            res.chat_server.addr = chat_addr;
            res.chat_server.port = chat_port;
            return res;
        }

        public Res_ReportAbuse Req_ReportAbuse(Req_ReportAbuse req)
        {
            Console.WriteLine("  abuse reported: type " + req.abuse_type);
            return new Res_ReportAbuse();
        }

        User FindUser(string device_uid, string sns_sn, byte sns_type)
        {
            foreach (User u in s.users.Values)
                if (!string.IsNullOrEmpty(sns_sn) && sns_type != 0 ? u.sns_sn == sns_sn && u.sns_type == sns_type : u.devices.Contains(device_uid ?? string.Empty))
                    return u;
            return null;
        }

        User NewUser(string user_id, string device_uid, string sns_sn, byte sns_type, string sns_user_name)
        {
            User u = new User();
            u.user_sn = s.NextSn();
            u.user_id = string.IsNullOrEmpty(user_id) ? "user" + u.user_sn : user_id;
            u.devices.Add(device_uid ?? string.Empty);
            u.sns_sn = sns_sn ?? string.Empty;
            u.sns_type = sns_type;
            u.sns_user_name = sns_user_name ?? string.Empty;
            s.users[u.user_sn] = u;
            return u;
        }

        void Open(User u)
        {
            session = s.NewSession(u.user_sn);
            set_cookie = session;
        }

        public Res_Login Req_Login(Req_Login req)
        {
            if (string.IsNullOrEmpty(req.device_uid) && string.IsNullOrEmpty(req.sns_sn))
                throw new Fail(SERVER_ERROR.NEED_ID_PASSWORD_VALUE);
            User u = FindUser(req.device_uid, req.sns_sn, req.sns_type);
            // a new sns id goes to the guest account of this device (a guest moving to Google Play)
            User guest = u == null && !string.IsNullOrEmpty(req.sns_sn) && req.sns_type != 0 ? FindUser(req.device_uid, null, 0) : null;
            if (guest != null && guest.sns_type == 0)
            {
                u = guest;
                u.sns_sn = req.sns_sn;
                u.sns_type = req.sns_type;
                u.sns_user_name = req.sns_user_name ?? string.Empty;
            }
            u = u ?? NewUser(null, req.device_uid, req.sns_sn, req.sns_type, req.sns_user_name);
            if (!string.IsNullOrEmpty(req.device_uid) && !u.devices.Contains(req.device_uid))
                u.devices.Add(req.device_uid);
            Open(u);
            Res_Login res = new Res_Login { user_sn = u.user_sn, character_sn = u.character_sn, user_id = u.user_id };
            if (u.character_sn != 0)
            {
                Character c = s.Char(u.character_sn);
                res.is_today_first_login = c.last_login.Date != DateTime.UtcNow.Date;
                if (res.is_today_first_login)
                    s.Post(c, PostSendType.Attend, PostAttachType.Gold, attend_gold, null);
                s.ServerAchieves(c, res.is_today_first_login);
                c.last_login = DateTime.UtcNow;
                res.cash = u.cash;
                res.character_data = s.Data(c);
                res.my_rank_data = s.Rank(c);
                res.achievement_list = s.Achieves(c);
                res.strore_key = "stand-in-billing-key";
                res.is_new_post = c.posts.Count > 0;
                res.is_new_friend_request = s.HasRequest(c);
                res.is_friends_exist = c.friends.Count > 0;
            }
            return res;
        }

        public Res_UserCreate Req_UserCreate(Req_UserCreate req)
        {
            if (string.IsNullOrEmpty(req.user_id))
                throw new Fail(SERVER_ERROR.NEED_ID_PASSWORD_VALUE);
            if (req.user_id.Length < 4 || req.user_id.Length > 16)
                throw new Fail(SERVER_ERROR.LENGTH_LIMIT_4_TO_16);
            foreach (User x in s.users.Values)
                if (x.user_id == req.user_id)
                    throw new Fail(SERVER_ERROR.ALREADY_USER_ID);
            Open(NewUser(req.user_id, req.device_uid, req.sns_sn, req.sns_type, req.sns_user_name));
            return new Res_UserCreate();
        }

        public Res_DeviceCertCode Req_DeviceCertCode(Req_DeviceCertCode req)
        {
            User u = Me();
            string code;
            do
                code = (100000 + s.Random(900000)).ToString();
            while (s.cert_codes.ContainsKey(code));
            foreach (KeyValuePair<string, long> kv in new List<KeyValuePair<string, long>>(s.cert_codes))
                if (kv.Value == u.user_sn)
                    s.cert_codes.Remove(kv.Key);
            s.cert_codes[code] = u.user_sn;
            return new Res_DeviceCertCode { code = code };
        }

        public Res_AddDevice Req_AddDevice(Req_AddDevice req)
        {
            long sn;
            if (req.code == null || !s.cert_codes.TryGetValue(req.code, out sn))
                throw new Fail(SERVER_ERROR.NOT_FOUND_CERT_KEY);
            User u;
            if (!s.users.TryGetValue(sn, out u))
                throw new Fail(SERVER_ERROR.NOT_EXIST_USER);
            if (!string.IsNullOrEmpty(req.sns_sn) && req.sns_type != 0)
            {
                // the new device's own account lets its sns id go to the code's account; another device's keeps it
                User other = FindUser(null, req.sns_sn, req.sns_type);
                if (other != null && other != u)
                {
                    if (!other.devices.Contains(req.device_uid ?? string.Empty))
                        throw new Fail(SERVER_ERROR.ALREADY_SAME_SNS_ID_ACCOUNT);
                    other.sns_sn = string.Empty;
                    other.sns_type = 0;
                }
                u.sns_sn = req.sns_sn;
                u.sns_type = req.sns_type;
                u.sns_user_name = req.sns_user_name ?? string.Empty;
            }
            foreach (User x in s.users.Values)
                x.devices.Remove(req.device_uid ?? string.Empty);
            u.devices.Add(req.device_uid ?? string.Empty);
            s.cert_codes.Remove(req.code);
            return new Res_AddDevice();
        }

        public Res_UpdateRegistrationId Req_UpdateRegistrationId(Req_UpdateRegistrationId req)
        {
            Me().reg_id = req.reg_id ?? string.Empty;
            return new Res_UpdateRegistrationId();
        }

        // Starter gear by the weapon the player chose (byte of the client's ItemType): parts as CreateCharacterGUI shows them.
        static int StarterWeapon(byte type)
        {
            if (type == unchecked((byte)ItemType.Strong))
                return 35000;
            if (type == unchecked((byte)ItemType.Legendary))
                return 40000;
            if (type <= (byte)ItemType.Shackle)
            {
                int best = 0;
                foreach (Row r in Tables.Get("Item"))
                    if ((int)r.E<ItemType>("Type", ItemType.None) == type && (best == 0 || r.I("Index") < best))
                        best = r.I("Index");
                if (best != 0)
                    return best;
            }
            return 30000;
        }

        public Res_CharacterCreate Req_CharacterCreate(Req_CharacterCreate req)
        {
            User u = Me();
            if (u.character_sn != 0)
                throw new Fail(SERVER_ERROR.ALREADY_USER_CHARACTER);
            string name = req.character_name ?? string.Empty;
            if (name.Length < 2 || name.Length > 20)
                throw new Fail(SERVER_ERROR.CHARACTER_NAME_LEBGTH_ERROR);
            foreach (char ch in name)
                if (char.IsWhiteSpace(ch) || char.IsControl(ch) || ch == '\'' || ch == '"' || ch == '<' || ch == '>')
                    throw new Fail(SERVER_ERROR.ILLEGAL_CHARACTER_NAME);
            if (s.Named(name) != null)
                throw new Fail(SERVER_ERROR.OVERLAP_CHARACTER_NAME);
            Character c = new Character { character_sn = s.NextSn(), user_sn = u.user_sn, name = name, gold = start_gold, bone = start_bone, last_login = DateTime.UtcNow };
            int[] parts = { StarterWeapon(req.weapon_item_type), 65000, 55000, 60000, 70000, 75000 };
            int[] types = { (int)ItemType.Gauntlet, (int)ItemType.Head, (int)ItemType.Upper, (int)ItemType.Lower, (int)ItemType.Gloves, (int)ItemType.Boots };
            for (int i = 0; i < parts.Length; i++)
            {
                Row r = Tables.Item(parts[i]);
                InventoryData item = new InventoryData { inven_sn = s.NextSn(), item_index = parts[i], item_count = 1, item_state = InventoryData.ITEM_STATE.EQUIP };
                item.item_type = r != null ? (int)r.E<ItemType>("Type", ItemType.None) : types[i];
                c.inven[item.inven_sn] = item;
            }
            s.chars[c.character_sn] = c;
            u.character_sn = c.character_sn;
            s.ServerAchieves(c, true);
            return new Res_CharacterCreate
            {
                character_sn = c.character_sn,
                character_data = s.Data(c),
                achievement_list = s.Achieves(c),
                strore_key = "stand-in-billing-key",
            };
        }

        public Res_GetOtherCharacterData Req_GetOtherCharacterData(Req_GetOtherCharacterData req)
        {
            Me();
            Character c = s.Char(req.character_sn);
            OtherCharacterData d = new OtherCharacterData { character_sn = c.character_sn, character_name = c.name, character_exp = c.exp,
                rank = s.Rank(c).rank, rank_point = c.rank_point, wear_item = s.Worn(c) };
            return new Res_GetOtherCharacterData { character_data = d };
        }

        public Res_GetInventoryData Req_GetInventoryData(Req_GetInventoryData req)
        {
            Character c = My();
            Res_GetInventoryData res = new Res_GetInventoryData();
            foreach (InventoryData i in c.inven.Values)
                res.inven_data.Add(Store.Copy(i));
            return res;
        }

        public Res_ItemMaterialBuy Req_ItemMaterialBuy(Req_ItemMaterialBuy req)
        {
            Character c = My();
            Row r = Store.ItemRow(req.item_index);
            if (req.buy_count <= 0)
                throw new Fail(SERVER_ERROR.INVALID_REQUEST);
            TradeType type = r.E<TradeType>("BuyType", TradeType.None);
            if (type != TradeType.Gold && type != TradeType.Gem)
                throw new Fail(SERVER_ERROR.INVALID_REQUEST);
            int price = r.I("BuyPrice") * req.buy_count;
            s.Pay(c, type, price);
            Res_ItemMaterialBuy res = new Res_ItemMaterialBuy();
            try
            {
                res.itembuy_data = s.AddItem(c, req.item_index, req.buy_count);
            }
            catch (Fail)
            {
                s.Give(c, type, price);
                throw;
            }
            res.remain_gold = c.gold;
            res.remain_cash = s.users[c.user_sn].cash;
            return res;
        }

        static int Slot(int type)
        {
            return Store.IsWeapon(type) ? -1 : type;
        }

        public Res_ItemChange Req_ItemChange(Req_ItemChange req)
        {
            Character c = My();
            InventoryData item = s.Own(c, req.inven_sn, req.item_index);
            int type = Store.TypeOf(item.item_index);
            if (type == (int)ItemType.None)
                type = item.item_type;
            if (!(Store.IsWeapon(type) || (type >= (int)ItemType.Head && type <= (int)ItemType.Bracelet)))
                throw new Fail(SERVER_ERROR.WRONG_ITEM_PARTS);
            foreach (InventoryData i in c.inven.Values)
            {
                int t = Store.TypeOf(i.item_index);
                if (i.item_state == InventoryData.ITEM_STATE.EQUIP && Slot(t == (int)ItemType.None ? i.item_type : t) == Slot(type))
                    i.item_state = InventoryData.ITEM_STATE.IDLE;
            }
            item.item_state = InventoryData.ITEM_STATE.EQUIP;
            return new Res_ItemChange { inven_sn = item.inven_sn };
        }

        public Res_ItemManuFacture Req_ItemManuFacture(Req_ItemManuFacture req)
        {
            Character c = My();
            Row recipe = Tables.Find("Recipe", req.recipe_index);
            if (recipe == null)
                throw new Fail(SERVER_ERROR.NOT_FIND_SYSTEMDATA_RECIPE);
            if (Tables.Level(c.exp) < recipe.I("MakeNeedLevel"))
                throw new Fail(SERVER_ERROR.NOT_ENOUHG_PLAYER_LEVEL);
            Store.ItemRow(recipe.I("ResultIndex"));
            if (c.gold < recipe.I("Price"))
                throw new Fail(SERVER_ERROR.SHORTAGE_GOLD);
            // Every material of the recipe must come from one of the player's stacks.
            List<KeyValuePair<InventoryData, int>> uses = new List<KeyValuePair<InventoryData, int>>();
            foreach (Row m in recipe.List("Materials"))
            {
                int index = m.I("Index");
                if (index == 0)
                    continue;
                ItemData given = req.recipe_item == null ? null : req.recipe_item.Find(x => x.item_index == index);
                if (given == null)
                    throw new Fail(SERVER_ERROR.NOT_FIND_ITEM_PARAM);
                InventoryData own = s.Own(c, given.inven_sn, index);
                Row mr = Tables.Item(index);
                int need = mr != null && mr.I("MaxCount") <= 1 ? 1 : Math.Max(1, m.I("Value"));
                if (own.item_count < need)
                    throw new Fail(SERVER_ERROR.NOT_ENOUHG_ITEM_COUNT);
                uses.Add(new KeyValuePair<InventoryData, int>(own, need));
            }
            Res_ItemManuFacture res = new Res_ItemManuFacture();
            res.rewards_item = s.AddItem(c, recipe.I("ResultIndex"), Math.Max(1, recipe.I("ResultCount")));
            if (uses.Exists(u => u.Key.item_state == InventoryData.ITEM_STATE.EQUIP && u.Key.item_count == u.Value))
                c.inven[res.rewards_item.inven_sn].item_state = res.rewards_item.item_state = InventoryData.ITEM_STATE.EQUIP;
            c.gold -= recipe.I("Price");
            foreach (KeyValuePair<InventoryData, int> use in uses)
                res.recipe_item.Add(s.Take(c, use.Key, use.Value));
            res.remain_gold = c.gold;
            return res;
        }

        public Res_ItemSell Req_ItemSell(Req_ItemSell req)
        {
            Character c = My();
            InventoryData item = s.Own(c, req.inven_sn, req.item_index);
            Row r = Store.ItemRow(item.item_index);
            TradeType type = r.E<TradeType>("SellType", TradeType.None);
            if (item.item_state == InventoryData.ITEM_STATE.EQUIP || type == TradeType.None || type == TradeType.Pay)
                throw new Fail(SERVER_ERROR.CAN_NOT_SELL);
            Res_ItemSell res = new Res_ItemSell();
            res.remain_item = s.Take(c, item, req.sell_count);
            s.Give(c, type, r.I("SellPrice") * req.sell_count);
            res.remain_gold = c.gold;
            return res;
        }

        public Res_ItemUpgrade Req_ItemUpgrade(Req_ItemUpgrade req)
        {
            Character c = My();
            InventoryData item = s.Own(c, req.inven_sn, req.item_index);
            Row target = Store.ItemRow(item.item_index);
            int exp = 0, price = 0;
            List<KeyValuePair<InventoryData, int>> uses = new List<KeyValuePair<InventoryData, int>>();
            foreach (ItemData stone in req.ugr_stone ?? new List<ItemData>())
            {
                InventoryData own = s.Own(c, stone.inven_sn, stone.item_index);
                Row r = Store.ItemRow(own.item_index);
                if (stone.item_count <= 0 || own.item_count < stone.item_count)
                    throw new Fail(SERVER_ERROR.NOT_ENOUHG_ITEM_COUNT);
                exp += r.I("UpgradeExp") * stone.item_count;
                price += r.I("BuyPrice") * stone.item_count;
                uses.Add(new KeyValuePair<InventoryData, int>(own, stone.item_count));
            }
            if (uses.Count == 0)
                throw new Fail(SERVER_ERROR.NOT_FIND_ITEM_PARAM);
            if (c.gold < price)
                throw new Fail(SERVER_ERROR.SHORTAGE_GOLD);
            Res_ItemUpgrade res = new Res_ItemUpgrade();
            res.before_item = Store.Copy(item);
            c.gold -= price;
            foreach (KeyValuePair<InventoryData, int> use in uses)
                res.remain_stone.Add(s.Take(c, use.Key, use.Value));
            exp += item.item_exp;
            while (target != null && target.I("UpgradeExp") > 0 && exp >= target.I("UpgradeExp") && target.I("UpgradeIndex") != 0)
            {
                Row next = Tables.Item(target.I("UpgradeIndex"));
                if (next == null)
                    break;
                exp -= target.I("UpgradeExp");
                target = next;
            }
            item.item_index = target.I("Index");
            item.item_type = (int)target.E<ItemType>("Type", (ItemType)item.item_type);
            item.item_exp = target.I("UpgradeIndex") == 0 ? Math.Min(exp, target.I("UpgradeExp")) : exp;
            res.upgrade_item = Store.Copy(item);
            res.remain_gold = c.gold;
            return res;
        }

        public Res_ItemEnchantReg Req_ItemEnchantReg(Req_ItemEnchantReg req)
        {
            Character c = My();
            InventoryData item = s.Own(c, req.inven_sn, req.item_index);
            InventoryData shard = s.Own(c, req.shard_inven_sn, req.shard_item_index);
            Row r = Store.ItemRow(item.item_index);
            Store.ItemRow(shard.item_index);
            if (req.shard_slot_num < 1 || req.shard_slot_num > Math.Min(3, r.I("MaxGemSocket")))
                throw new Fail(SERVER_ERROR.NOT_ENOUHG_SHARD_SLOT);
            if (Socket(item, req.shard_slot_num) != 0)
                throw new Fail(SERVER_ERROR.ALREADY_IN_SHARD_SLOT);
            int price = s.PriceOf(shard.item_index);
            if (c.gold < price)
                throw new Fail(SERVER_ERROR.SHORTAGE_GOLD);
            Res_ItemEnchantReg res = new Res_ItemEnchantReg();
            res.remain_shard = s.Take(c, shard, 1);
            c.gold -= price;
            SetSocket(item, req.shard_slot_num, shard.item_index);
            res.remain_item = Store.Copy(item);
            res.remain_gold = c.gold;
            return res;
        }

        public Res_ItemEnchantDel Req_ItemEnchantDel(Req_ItemEnchantDel req)
        {
            Character c = My();
            InventoryData item = s.Own(c, req.inven_sn, req.item_index);
            if (req.shard_slot_num < 1 || req.shard_slot_num > 3)
                throw new Fail(SERVER_ERROR.NOT_ENOUHG_SHARD_SLOT);
            int shard = Socket(item, req.shard_slot_num);
            if (shard == 0 || (req.shard_item_index != 0 && req.shard_item_index != shard))
                throw new Fail(SERVER_ERROR.EMPTY_SHARD_SLOT_ITEM);
            Res_ItemEnchantDel res = new Res_ItemEnchantDel();
            if (req.del_type)
            {
                Row r = Store.ItemRow(shard);
                s.Pay(c, TradeType.Gem, r.I("Grade"));
                res.new_shard = s.AddItem(c, shard, 1);
            }
            SetSocket(item, req.shard_slot_num, 0);
            res.remain_item = Store.Copy(item);
            res.remain_cash = s.users[c.user_sn].cash;
            return res;
        }

        static int Socket(InventoryData i, int slot)
        {
            return slot == 1 ? i.item_socket1 : slot == 2 ? i.item_socket2 : i.item_socket3;
        }

        static void SetSocket(InventoryData i, int slot, int value)
        {
            if (slot == 1) i.item_socket1 = value;
            else if (slot == 2) i.item_socket2 = value;
            else i.item_socket3 = value;
        }

        // Premium shop: a currency row gives RewardCount of it, a box RewardCount items drawn from its RewardItems.
        List<ItemData> Reward(Character c, Row premium)
        {
            List<ItemData> list = new List<ItemData>();
            ItemType reward = premium.E<ItemType>("RewardType", ItemType.None);
            int count = premium.I("RewardCount");
            if (reward == ItemType.Gem || reward == ItemType.Gold || reward == ItemType.Bone)
            {
                s.Give(c, reward == ItemType.Gem ? TradeType.Gem : reward == ItemType.Gold ? TradeType.Gold : TradeType.Bone, count);
                return list;
            }
            List<Row> pool = premium.List("RewardItems");
            if (pool.Count == 0)
                throw new Fail(SERVER_ERROR.NOT_FIND_ITEM_FROM_ITEMBOX);
            for (int i = 0; i < count; i++)
            {
                InventoryData got = s.AddItem(c, pool[s.Random(pool.Count)].I("Index"), 1);
                list.Add(new ItemData { inven_sn = got.inven_sn, item_index = got.item_index, item_count = 1 });
            }
            return list;
        }

        public Res_PremiumShopBuyItem Req_PremiumShopBuyItem(Req_PremiumShopBuyItem req)
        {
            Character c = My();
            Row premium = Tables.Find("PremiumShop", req.index);
            if (premium == null)
                throw new Fail(SERVER_ERROR.NOT_FIND_SYSTEMDATA_ITEM);
            TradeType type = premium.E<TradeType>("BuyType", TradeType.None);
            if (type != TradeType.Gold && type != TradeType.Gem && type != TradeType.Bone)
                throw new Fail(SERVER_ERROR.INVALID_REQUEST);
            s.Pay(c, type, (int)premium.D("BuyPrice"));
            Res_PremiumShopBuyItem res = new Res_PremiumShopBuyItem();
            try
            {
                res.reward_items = Reward(c, premium);
            }
            catch (Fail)
            {
                s.Give(c, type, (int)premium.D("BuyPrice"));
                throw;
            }
            res.remain_gold = c.gold;
            res.remain_cash = s.users[c.user_sn].cash;
            res.remain_bone = c.bone;
            return res;
        }

        // Real-money purchases: the stand-in cannot verify a Google receipt, so it refuses every one and credits nothing.
        public Res_InAppPurchase Req_InAppPurchase(Req_InAppPurchase req)
        {
            My();
            throw new Fail(SERVER_ERROR.BILLING_ERROR);
        }

        public Res_UpdateAchieve Req_UpdateAchieve(Req_UpdateAchieve req)
        {
            Character c = My();
            if (req.update_datas == null || req.update_datas.Count == 0)
                throw new Fail(SERVER_ERROR.NO_ACHIEVEMENT_UPDATE_REQUEST);
            return new Res_UpdateAchieve { achieves = s.UpdateAchieves(c, req.update_datas) };
        }

        public Res_GetAchieveReward Req_GetAchieveReward(Req_GetAchieveReward req)
        {
            Character c = My();
            s.InitAchieves(c);
            MyAchievementData a;
            if (req.achieve_data == null || !c.achieves.TryGetValue(req.achieve_data.index, out a) || a.completed || a.grade != req.achieve_data.grade)
                throw new Fail(SERVER_ERROR.NOT_FOUND_ACHIEVEMENT);
            Row row = null, next = null;
            foreach (Row r in Tables.Get("Achievement"))
                if (r.I("Index") == a.index)
                {
                    if (r.I("Grade") == a.grade)
                        row = r;
                    else if (r.I("Grade") > a.grade && (next == null || r.I("Grade") < next.I("Grade")))
                        next = r;
                }
            if (row == null)
                throw new Fail(SERVER_ERROR.NOT_FOUND_ACHIEVEMENT);
            a.count = Math.Max(a.count, req.achieve_data.count);
            if (a.count < row.I("SubjectCount"))
                throw new Fail(SERVER_ERROR.INVALID_REQUEST);
            Res_GetAchieveReward res = new Res_GetAchieveReward();
            RewardType type = row.E<RewardType>("RewardType", RewardType.None);
            if (type == RewardType.Item)
            {
                InventoryData got = s.AddItem(c, row.I("RewardIndex"), Math.Max(1, row.I("RewardAmount")));
                res.item = new ItemData { inven_sn = got.inven_sn, item_index = got.item_index, item_count = got.item_count };
            }
            else
                s.Give(c, type == RewardType.Gold ? TradeType.Gold : type == RewardType.Gem ? TradeType.Gem : type == RewardType.Bone ? TradeType.Bone : TradeType.None, row.I("RewardAmount"));
            if (next != null)
                a.grade = next.I("Grade");
            else
            {
                // past the last grade: the client shows it rewarded
                a.completed = true;
                a.grade = row.I("Grade") + 1;
            }
            res.gold = c.gold;
            res.cash = s.users[c.user_sn].cash;
            res.bone = c.bone;
            res.achieve_data = Store.CopyAchieve(a);
            return res;
        }
    }
}
