/*
 * Builds a typed request object for each game action, sends it through a BmWebClient coroutine,
 * and routes every server reply back through OnArriveResponse. Start publishes the static instance
 * and creates the client with OnArriveResponse as its callback, so the request methods need Start
 * to have run first. OnArriveResponse checks the error code with ErrorParse, then switches on the
 * packet id to update Player, inventory and game manager state, hands the typed response to the
 * caller's receiver, and afterwards feeds achievement counters. The user and character serials and
 * the id are filled in from the login reply, and the chat address comes from the version check
 * reply; ChatLogin and SetSN later read these. A small request queue lets callers store requests
 * with BackupPacket and send them one at a time with RestorePacket.
 */
using BMNet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/*
 * 모든 웹 연결은 코루틴으로 실행 되어지도록 하자
 */
public class WebController : MonoBehaviour
{
    // 인스턴스
    private static WebController m_instance;

    // 큐
    private Queue<Queue_Data> queue_request = new Queue<Queue_Data>();
    /// <summary>
    /// Server notices are added by AddServerMessage and exposed through Notice; nothing in this
    /// class dequeues them.
    /// </summary>
    private Queue<ServerMessage> queue_notice = new Queue<ServerMessage>();

    // 아이디
    private string id = string.Empty;
    /// <summary>
    /// Set only from the Res_Login reply and passed to the chat server in ChatLogin, so it stays 0
    /// until a login succeeds.
    /// </summary>
    private long user_sn = 0;
    /// <summary>
    /// Set from the Res_Login and Res_CharacterCreate replies and copied into outgoing requests by
    /// SetSN; 0 means the logged-in user has no character yet.
    /// </summary>
    public long character_sn = 0;

    /// <summary>
    /// One notice entry, pairing the sender text with the message text as given to
    /// AddServerMessage.
    /// </summary>
    public struct ServerMessage
    {
        public string sender;
        public string message;
    }
    /// <summary>
    /// Returns the live queue object itself, so a caller that dequeues through it removes the
    /// messages for everyone else.
    /// </summary>
    public Queue<ServerMessage> Notice
    {
        get
        {
            return this.queue_notice;
        }
    }

    // 서버 알림 추가
    public void AddServerMessage(string _sender, string _message)
    {
        // Appends to the end of the notice queue, so readers see notices in arrival order.
        this.queue_notice.Enqueue(new ServerMessage{
            sender = _sender,
            message = _message
        });
    }

    // 요청 큐 구조체(내부용)
    private struct Queue_Data
    {
        /// <summary>
        /// Held as object so one queue can carry any request type; it is passed unchanged to
        /// Send_AndWait when restored.
        /// </summary>
        public object req;
        public Action<object> receiver;
    }

    // 인스턴스
    public static WebController Instance
    {
        get
        {
            // Null until Start has run on the scene's WebController, so callers in other Awake
            // methods must not rely on it.
            return m_instance;
        }
    }

    // 아이디
    public string ID
    {
        get
        {
            return this.id;
        }
    }

    // Awake
    void Awake()
    {
        // Keeps this object, and with it the client, the queues and the login state, alive across
        // scene loads.
        DontDestroyOnLoad(gameObject);
    }
    
    // 채팅 서버 정보
    private BmWebClient bmWebClient;

    /*----------
    * Unity Function
    ----------*/

    void Start()
    {
        // The instance is published in Start rather than Awake, and the client is created right
        // after it with OnArriveResponse as the reply handler, so every request sent later is
        // answered through that one method.
        m_instance = this;

        // BmWebClient
        this.bmWebClient = new BmWebClient(this, OnArriveResponse);
    }

    /*----------
    * Queue
    ----------*/

    // 채팅 로그인
    public void ChatLogin()
    {
        // Uses the chat address and port that SetChatServer stored from the Res_CheckVersion
        // reply, the player's name, and the serials from login, so it gives a useful connection
        // only after both the version check and login have answered.
        ChatClient.Instance.Connect2Server(this.bmWebClient.ChatServer, this.bmWebClient.ChatPort, Player.Instance.Name, this.user_sn, this.character_sn);
    }

    // 틱마다 채팅 처리
    void FixedUpdate()
    {
        // Drives the chat client once per physics tick; this assumes ChatClient.Instance already
        // exists when this object starts updating.
        ChatClient.Instance.FixedUpdate();
    }

    // 요청을 큐에 넣자
    public void BackupPacket<T>(T req_object, Action<object> receiver)
    {
        // Wraps the request and its callback so the pair can be replayed later by RestorePacket;
        // nothing is sent here.
        var queue_data = new Queue_Data();
        queue_data.req = req_object;
        queue_data.receiver = receiver;

        // Requests are stored in order and RestorePacket takes them first in, first out.
        this.queue_request.Enqueue(queue_data);
    }

    // 큐의 명령을 차례로 실행하자
    public void RestorePacket()
    {
        // Sends at most one stored request per call, so a caller must call again to drain more; an
        // empty queue does nothing and no receiver is called.
        if (this.queue_request.Count > 0)
        {
            var data = this.queue_request.Dequeue();
            // The restored request is sent exactly like a direct request, so its reply also passes
            // through OnArriveResponse and ErrorParse.
            StartCoroutine(this.bmWebClient.Send_AndWait(data.req, data.receiver, 0));
        }
    }

    // 메시지 큐를 비우자
    public void ClearQueue()
    {
        // Drops only requests that have not been restored yet; coroutines already started by
        // RestorePacket keep running.
        this.queue_request.Clear();
    }

    /*----------
    * 송수신
    ----------*/

    // 캐릭터 번호 설정
    private void SetSN<T>(ref T req)
    {
        // Uses reflection so one helper serves every request type: it looks up a public field
        // named character_sn on the runtime type, and types without that field are left untouched.
        var property = req.GetType().GetField("character_sn");
        if (property != null)
        {
            // Copies the serial stored from the login or character creation reply, which is 0
            // before either has arrived.
            property.SetValue(req, this.character_sn);
        }
    }

    // 채팅 서버 설정
    private void SetChatServer(string addr, int port)
    {
        // Stored on the client so ChatLogin can read it later; only the Res_CheckVersion case
        // calls this.
        this.bmWebClient.ChatServer = addr;
        this.bmWebClient.ChatPort = port;
    }

    /* --------------------
     * 기본 정보
     * ------------------*/
    #region Default Request
    // 버전 확인
    public void CheckUpdate(Action<object> receiver)
    {
        // Needs a GameCore in the loaded scene to read the bundle version from; the reply to this
        // request is where the chat server address is learned.
        var req = new Req_CheckVersion();
        var game_core = UnityEngine.Object.FindObjectOfType<GameCore>();
        req.version_string = game_core.bundleversion;
        // os_type_I0_A1 is always sent as 1 from here.
        req.os_type_I0_A1 = 1;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 가입
    public void Join(string id, string pw, string name, Action<object> receiver)
    {
        // Only user_id comes from the arguments; the device and SNS fields are sent as zero or
        // empty strings.
        var req = new Req_UserCreate();
        req.user_id = id;
        req.device_type = 0;
        req.device_uid = string.Empty;
        req.sns_sn = string.Empty;
        req.sns_type = 0;
        req.sns_user_name = string.Empty;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 닉네임 결정
    public void Decide(string nickname, Action<object> receiver)
    {
        // Sends the same request type as CreateCharacter but leaves weapon_item_type unset; both
        // replies go through the Res_CharacterCreate case, which stores the new character_sn.
        var req = new Req_CharacterCreate();
        req.character_name = nickname;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // SNS 계정으로 로그인
    public void LoginUseSNS(Action<object> receiver)
    {
        // Uses the signed-in player from GooglePlayManager, passing its playerId as the SNS serial
        // and its name as the SNS user name, with the device type fixed to ANDROID.
        var google_player = SA_Singleton<GooglePlayManager>.instance.player;
        this.Login(BMNet.DeviceType.ANDROID, google_player.playerId, SnsType.GOOGLE, google_player.name, receiver);
    }

    // 기기로 로그인
    public void LoginUseDevice(Action<object> receiver)
    {
        // Same login path as LoginUseSNS but with SnsType.NONE and empty SNS fields, so the device
        // id alone identifies the user.
        this.Login(BMNet.DeviceType.ANDROID, string.Empty, SnsType.NONE, string.Empty, receiver);
    }

    // 로그인
    private void Login(BMNet.DeviceType device_type, string sns_sn, SnsType sns_type, string user_id, Action<object> receiver)
    {
        // Every login sends the device's unique identifier from SystemInfo, whichever SNS values
        // are used.
        var req = new Req_Login();
        req.device_type = (byte)device_type;
        req.device_uid = SystemInfo.deviceUniqueIdentifier;
        req.sns_sn = sns_sn;
        req.sns_type = (byte)sns_type;
        req.sns_user_name = user_id;
        // Marks the inventory stale before sending, so the next GetInventory after login always
        // fetches from the server instead of answering null.
        Player.Instance.InvenMgr.need_inven_update = true;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 푸시 등록 아이디 전송
    public void SendPushRegisteredId(string gcm_id, Action<object> receiver)
    {
        // An empty id returns at once without sending and without calling the receiver; a null id
        // is not equal to string.Empty and is sent.
        if (gcm_id == string.Empty)
        {
            return;
        }
        var req = new Req_UpdateRegistrationId();
        req.device_id = SystemInfo.deviceUniqueIdentifier;
        req.reg_id = gcm_id;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 어뷰징 신고
    public void ReportAbuse(BMNet.AbuseType type, Action<object> receiver)
    {
        // The abuse type enum is narrowed to a byte for the request field.
        var req = new Req_ReportAbuse();
        req.abuse_type = (byte)type;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 캐릭터 생성
    public void CreateCharacter(string nick, BMNet.ItemType weapon, Action<object> receiver)
    {
        // Unlike Decide, this also sends the chosen weapon type as a byte.
        var req = new Req_CharacterCreate();
        req.character_name = nick;
        req.weapon_item_type = (byte)weapon;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }
    #endregion

    /* --------------------
     * 아이템, 상점
     * ------------------*/
    #region Item Request
    // 인벤토리 받기
    public void GetInventory(Action<object> receiver)
    {
        // need_inven_update works as a cache flag: Login, the quest success reply and the premium
        // item purchase reply set it, and the Res_GetInventoryData reply clears it.
        if (Player.Instance.InvenMgr.need_inven_update)
        {
            var req = new Req_GetInventoryData();
            this.SetSN(ref req);
            StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
        }
        else
        {
            // When the cached inventory is current the receiver is called at once with null, so
            // receivers must treat null as nothing new to apply.
            receiver(null);
        }
    }

    // 원시 재료 구매
    public void BuyMaterial(int item_index, int count, Action<object> receiver)
    {
        // The purchase is reported to GameCore before the request is sent, so the report happens
        // even when the server later rejects the purchase.
        var req = new Req_ItemMaterialBuy();
        req.item_index = item_index;
        req.buy_count = count;
        GameCore.SendBuyMaterial(item_index, count);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 인앱결제 구매
    public void SendPurchase(BMNet.DeviceType device_type, string sku, string message_json, string receipt, string signature, Action<object> receiver)
    {
        // Store purchase data is passed through as strings; only the device type is converted, to
        // a byte.
        var req = new Req_InAppPurchase();
        req.device_type = (byte)device_type;
        req.SKU = sku;
        req.message_json = message_json;
        req.receipt_bytes = receipt;
        req.signature = signature;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 프리미엄 상점 : 젬 결제
    public void BuyPremiumGem(string sku, string pay_load, string signature, Action<object> receiver)
    {
        // The payload and signature are handed to the request's SetGoogleSignatureVerify before
        // the SKU is set.
        var req = new Req_PremiumShopBuyCash();
        req.SetGoogleSignatureVerify(pay_load, signature);
        req.SKU = sku;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 프리미엄 상점 : 아이템 구매
    public void BuyPremiumItem(int item_index, Action<object> receiver)
    {
        // The reply sets need_inven_update, so the bought item appears only after the next
        // GetInventory.
        var req = new Req_PremiumShopBuyItem();
        req.index = item_index;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 아이템 교환
    public void ChangeItem(InventoryData item_info, Action<object> receiver)
    {
        // The reply equips the item by the inven_sn returned by the server.
        var req = new Req_ItemChange();
        req.inven_sn = item_info.inven_sn;
        req.item_index = item_info.item_index;
        req.item_type = item_info.item_type;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 내 퀘스트 목록 받기
    public void GetQuestList(Action<object> receiver)
    {
        // Asks the server only while Player holds no quests; once the Res_GetMyQuestList reply has
        // filled them, later calls answer the receiver with null at once.
        if (Player.Instance.Quests == null || Player.Instance.Quests.Count == 0)
        {
            var req = new Req_GetMyQuestList();
            StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
        }
        else
        {
            receiver(null);
        }
    }

    // 아이템 제조
    public void ItemManufacture(SDataRecipe recipe, InventoryData item, Action<object> receiver)
    {
        // Builds one ItemData per used material; materials whose Index is 0 are skipped as empty
        // slots.
        var recipe_items = new List<ItemData>();
        foreach (var material in recipe.Materials)
        {
            if (material.Index == 0)
            {
                continue;
            }

            var item_data = new ItemData();
            // When the given item matches a material, that specific inventory entry is used with a
            // count of 1, not the material's Value; otherwise the first owned stack of that index
            // is used with the full required count.
            if (item != null && item.item_index == material.Index)
            {
                item_data.inven_sn = item.inven_sn;
                item_data.item_index = item.item_index;
                item_data.item_count = 1;
            }
            else
            {
                // Takes element 0, so the player must own at least one stack of every other
                // material. Example: materials (5,3), (0,0), (7,1) with an item of index 7 and
                // inven_sn 42 give two entries, {first stack of 5, 5, 3} and {42, 7, 1}.
                var own_items = Player.Instance.InvenMgr.GetOwnItemsByIndex(material.Index);
                item_data.inven_sn = own_items[0].inven_sn;
                item_data.item_index = material.Index;
                item_data.item_count = material.Value;
            }
            recipe_items.Add(item_data);
        }

        var req = new Req_ItemManuFacture();
        req.recipe_index = recipe.Index;
        req.recipe_item = recipe_items;
        // Reports the recipe result to GameCore before sending, independent of whether the server
        // accepts the recipe.
        GameCore.SendManufactureItem(recipe.ResultIndex);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 아이템 판매
    public void SellItem(InventoryData item, int count, Action<object> receiver)
    {
        // The sell count is sent as given; the reply returns the remaining stack and the new gold
        // total.
        var req = new Req_ItemSell();
        req.inven_sn = item.inven_sn;
        req.item_index = item.item_index;
        req.sell_count = count;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 아이템 강화
    public void ItemUpgrade(InventoryData item, List<ItemData> stones, Action<object> receiver)
    {
        // The item's current experience goes out as level_point, and the stone list is passed
        // through unchanged; the reply handler compares the returned stone counts with local ones.
        var req = new Req_ItemUpgrade();
        req.inven_sn = item.inven_sn;
        req.item_index = item.item_index;
        req.level_point = item.item_exp;
        req.ugr_stone = stones;
        GameCore.SendUpgradeItem(item.item_index);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 보석 장착
    public void AddShard(InventoryData item, long shard_sn, int shard_index, byte slot, Action<object> receiver)
    {
        // Sends both the target item and the shard's inventory entry, with the slot number as a
        // byte.
        var req = new Req_ItemEnchantReg();
        req.inven_sn = item.inven_sn;
        req.item_index = item.item_index;
        req.shard_inven_sn = shard_sn;
        req.shard_item_index = shard_index;
        req.shard_slot_num = slot;
        GameCore.SendEquipShard(shard_index);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 보석 해제
    public void RemoveShard(InventoryData item, bool is_gem, int shard_index, byte slot, Action<object> receiver)
    {
        // is_gem is sent as del_type and also picks the currency label reported to GameCore,
        // "Cash" when true and "Gold" when false.
        var req = new Req_ItemEnchantDel();
        req.del_type = is_gem;
        req.inven_sn = item.inven_sn;
        req.item_index = item.item_index;
        req.shard_item_index = shard_index;
        req.shard_slot_num = slot;
        if (is_gem)
        {
            GameCore.SendRemoveShard(shard_index, "Cash");
        }
        else
        {
            GameCore.SendRemoveShard(shard_index, "Gold");
        }
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }
    #endregion

    /* --------------------
     * 업적
     * ------------------*/
    #region Achievement Request
    // 업적 업데이트하기
    public void SendAchievements(List<Achievement> achievements, Action<object> receiver)
    {
        // Each achievement's current count is read once here, so progress made after this call is
        // not in the request.
        var req = new Req_UpdateAchieve();
        var update_datas = new List<AchievementUpdateData>();
        foreach (var achievement in achievements)
        {
            var update_data = new AchievementUpdateData();
            update_data.index = achievement.Index;
            update_data.grade = achievement.Grade;
            update_data.count = achievement.GetCurCount();
            update_datas.Add(update_data);
        }
        req.update_datas = update_datas;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 업적 보상 받기 요청
    public void RequestAchievementReward(Achievement achievement, Action<object> receiver)
    {
        // Fills the achieve_data held by the new request with the achievement's index, grade and
        // current count.
        var req = new Req_GetAchieveReward();
        req.achieve_data.index = achievement.Index;
        req.achieve_data.grade = achievement.Grade;
        req.achieve_data.count = achievement.GetCurCount();
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }
    #endregion

    /* --------------------
     * 게임 및 캠프
     * ------------------*/
    #region Game, Camp Request
    // 혈맹 등록
    public void BloodPact(Action<object> receiver)
    {
        // The reply sets Player.BLOODPACT and stamps HideTime with the local time.
        var req = new Req_BloodPactReg();
        this.SetSN(ref req);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 혈맹 리스트 받기
    public void GetBloodPact(Action<object> receiver)
    {
        var req = new Req_BloodPactMatchList();
        this.SetSN(ref req);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 혈맹 랭크 받기
    public void GetBloodRank(Action<object> receiver)
    {
        var req = new Req_BloodPactRankList();
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 퀘스트 생성
    public void CreateQuest(int index, byte round, Action<object> receiver)
    {
        // quest_type is always sent as 0 from here.
        var req = new Req_CreateQuest();
        req.quest_index = index;
        req.quest_level = round;
        req.quest_type = 0;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 퀘스트 시작
    public void StartQuest(Action<object> receiver)
    {
        var req = new Req_StartQuest();
        this.SetSN(ref req);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 구출 시작
    public void CreateSalvation(int index, int round, byte match_type, Action<object> receiver)
    {
        // The round is narrowed to a byte, so rounds above 255 wrap; for example 256 is sent as 0.
        // The match, post and target serials are left unset in this overload.
        var req = new Req_BloodPactMatchStart();
        req.quest_index = index;
        req.quest_level = (byte)round;
        req.match_type = match_type;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 구출 시작(대상 지정)
    public void CreateSalvation(int index, int round, byte match_type, long match_sn, long post_sn, long character_sn, Action<object> receiver)
    {
        // Same as the first overload but also names the match, the post and the target character.
        var req = new Req_BloodPactMatchStart();
        req.quest_index = index;
        req.quest_level = (byte)round;
        req.match_sn = match_sn;
        req.match_type = match_type;
        req.post_sn = post_sn;
        req.target_character_sn = character_sn;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 혈맹 숨기기
    public void Hide(Action<object> receiver)
    {
        // Reports the camp event to GameCore before the request is sent.
        var req = new Req_BloodPactHide();
        this.SetSN(ref req);
        GameCore.SendInCampEvent("HideBloodPact");
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 퀘스트 성공
    public void SuccessQuest(QuestRecorder recorder, List<Achievement> achievements, Action<object> receiver)
    {
        // Collects achievement progress, drops, kills and summons from the recorder into one
        // request; isdamage is true whenever the recorded damage is non-zero.
        var req = new Req_SuccessQuest();
        var update_datas = new List<AchievementUpdateData>();
        foreach (var achievement in achievements)
        {
            var update_data = new AchievementUpdateData();
            update_data.index = achievement.Index;
            update_data.grade = achievement.Grade;
            update_data.count = achievement.GetCurCount();
            update_datas.Add(update_data);
        }
        req.achieve_update_datas = update_datas;
        req.items_drop = recorder.DropItems;
        req.isdamage = recorder.Damage != 0f;
        req.killedCorrupts = recorder.KillCorrupts;
        req.summonedCompanions = recorder.SummonComapnions;

        // Merges the per-character damage and kill maps into one entry per character serial.
        // Example: damage {10: 12.7} and kills {10: 2, 11: 1} give entry 10 with damage 12 and
        // kills 2, and entry 11 with kills 1 and damage left at its default.
        var combat_datas = new Dictionary<long, ComradeCombatData>();
        foreach (var damage in recorder.DamageByCorrupts)
        {
            var combat_data = new ComradeCombatData();
            combat_data.character_sn = damage.Key;
            combat_data.is_key = recorder.Key_Corrupt.Contains(combat_data.character_sn);
            // Damage is floored to an int, so 12.7 becomes 12.
            combat_data.damageByCorrupt = Mathf.FloorToInt(damage.Value);
            combat_datas.Add(combat_data.character_sn, combat_data);
        }
        foreach (var killed in recorder.KilledByCorrupts)
        {
            ComradeCombatData combat_data = null;
            // Characters already added from the damage map only get their kill count; others get a
            // new entry with is_key taken from the recorder's key list.
            if (combat_datas.TryGetValue(killed.Key, out combat_data))
            {
                combat_data.killByCorrupts = killed.Value;
            }
            else
            {
                combat_data = new ComradeCombatData();
                combat_data.character_sn = killed.Key;
                combat_data.is_key = recorder.Key_Corrupt.Contains(combat_data.character_sn);
                combat_data.killByCorrupts = killed.Value;
                combat_datas.Add(combat_data.character_sn, combat_data);
            }
        }
        // The merged dictionary is passed through GlobalParser.ToList to fill the request's list
        // field.
        req.comrade_combat_datas = GlobalParser.ToList<long, ComradeCombatData>(combat_datas);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 퀘스트 실패
    public void FailQuest(QuestRecorder recorder, List<Achievement> achievements, Action<object> receiver)
    {
        // Builds the same achievement and comrade combat data as SuccessQuest but leaves out
        // drops, the damage flag, kills and summons.
        var req = new Req_FailQuest();
        var update_datas = new List<AchievementUpdateData>();
        foreach (var achievement in achievements)
        {
            var update_data = new AchievementUpdateData();
            update_data.index = achievement.Index;
            update_data.grade = achievement.Grade;
            update_data.count = achievement.GetCurCount();
            update_datas.Add(update_data);
        }
        req.achieve_update_datas = update_datas;

        var combat_datas = new Dictionary<long, ComradeCombatData>();
        foreach (var damage in recorder.DamageByCorrupts)
        {
            var combat_data = new ComradeCombatData();
            combat_data.character_sn = damage.Key;
            combat_data.is_key = recorder.Key_Corrupt.Contains(combat_data.character_sn);
            combat_data.damageByCorrupt = Mathf.FloorToInt(damage.Value);
            combat_datas.Add(combat_data.character_sn, combat_data);
        }
        foreach (var killed in recorder.KilledByCorrupts)
        {
            ComradeCombatData combat_data = null;
            if (combat_datas.TryGetValue(killed.Key, out combat_data))
            {
                combat_data.killByCorrupts = killed.Value;
            }
            else
            {
                combat_data = new ComradeCombatData();
                combat_data.character_sn = killed.Key;
                combat_data.is_key = recorder.Key_Corrupt.Contains(combat_data.character_sn);
                combat_data.killByCorrupts = killed.Value;
                combat_datas.Add(combat_data.character_sn, combat_data);
            }
        }
        req.comrade_combat_datas = GlobalParser.ToList<long, ComradeCombatData>(combat_datas);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 구출 종료
    public void EndSalvation(bool is_win, List<CharacterData> comrades, QuestRecorder recorder, List<Achievement> achievements, Action<object> receiver)
    {
        // Sends the result and achievement progress, plus one entry per comrade with serial, name
        // and experience; is_key is set for comrades in the recorder's key list.
        var req = new Req_BloodPactMatchEnd();
        req.is_win = is_win;
        var update_datas = new List<AchievementUpdateData>();
        foreach (var achievement in achievements)
        {
            var update_data = new AchievementUpdateData();
            update_data.index = achievement.Index;
            update_data.grade = achievement.Grade;
            update_data.count = achievement.GetCurCount();
            update_datas.Add(update_data);
        }
        req.achieve_update_datas = update_datas;

        var comrade_datas = new List<PvpComradeData>();
        var key_corrupts = recorder.Key_Corrupt;
        for (int i = 0, iend = comrades.Count; i < iend; ++i)
        {
            var comrade = comrades[i];
            var comrade_data = new PvpComradeData();
            comrade_data.character_sn = comrade.character_sn;
            comrade_data.character_name = comrade.character_name;
            comrade_data.character_exp = comrade.character_exp;
            if (key_corrupts.Contains(comrade_data.character_sn))
            {
                comrade_data.is_key = true;
            }
            comrade_datas.Add(comrade_data);
        }
        req.comrade_combat_datas = comrade_datas;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 소모품 사용
    public void UseConsumable(BMNet.ItemType item_type, BMNet.TradeType trade_type, Action<object> receiver)
    {
        // Both enums are sent as ints; the Res_UseConsumable reply decides what to update from
        // return_type.
        var req = new Req_UseConsumable();
        req.use_type = (int)item_type;
        req.trade_type = (int)trade_type;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }
    #endregion

    /* --------------------
     * 친구, 우편
     * ------------------*/
    #region Friend, Post Request
    // 친구 목록 받기
    public void GetMyFriends(Action<object> receiver)
    {
        // The reply also feeds the friend count achievement with the size of friends_data.
        var req = new Req_FriendList();
        this.SetSN(ref req);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 추천 친구 목록 받기
    public void GetRecommendFriends(Action<object> receiver)
    {
        var req = new Req_FriendRecommendList();
        this.SetSN(ref req);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 친구 요청 목록 받기
    public void GetRequestFriends(Action<object> receiver)
    {
        var req = new Req_FriendRequestList();
        this.SetSN(ref req);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 친구 요청
    public void RequestFriend(FriendsData friend, Action<object> receiver)
    {
        // The friend's serial, name and SNS identity all come from the FriendsData record.
        var req = new Req_FriendRequest();
        req.character_name_res = friend.character_name;
        req.character_sn_res = friend.character_sn;
        req.sns_sn_res = friend.sns_sn;
        req.sns_type_res = friend.sns_type;
        GameCore.SendInCampEvent("RequestFriend");
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 친구 수락
    public void AcceptFriend(FriendsData friend, Action<object> receiver)
    {
        // Accept and decline share Req_FriendAccept and differ only in is_accept.
        var req = new Req_FriendAccept();
        req.is_accept = true;
        req.request_sn = friend.request_sn;
        GameCore.SendInCampEvent("AcceptFriend");
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 친구 거절
    public void DeclineFriend(FriendsData friend, Action<object> receiver)
    {
        var req = new Req_FriendAccept();
        req.is_accept = false;
        req.request_sn = friend.request_sn;
        GameCore.SendInCampEvent("DeclineFriend");
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 친구 검색
    public void FindFriend(string friend_name, Action<object> receiver)
    {
        // Searches by character name only.
        var req = new Req_FriendSearch();
        req.character_name = friend_name;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 친구 정보 받기
    public void GetFriendsInfo(long sn, Action<object> receiver)
    {
        // Looks up any character by serial.
        var req = new Req_GetOtherCharacterData();
        req.character_sn = sn;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 친구 삭제
    public void RemoveFriend(FriendsData friend, Action<object> receiver)
    {
        // The reply's friends_current_count is passed to the achievement manager.
        var req = new Req_FriendDel();
        req.character_sn_friend = friend.character_sn;
        GameCore.SendInCampEvent("RemoveFriend");
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 우편 목록 받기
    public void GetPostList(Action<object> receiver)
    {
        // The character serial is filled in by SetSN.
        var req = new Req_PostList();
        this.SetSN(ref req);
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 우편 첨부물 받기
    public void ReceivePost(bool all, PostData post, Action<object> receiver)
    {
        // When all is true the post serial is sent as 0 and post is not read, so it may be null.
        var req = new Req_PostAttachReceive();
        if (all)
        {
            req.post_sn = 0L;
        }
        else
        {
            req.post_sn = post.post_sn;
        }
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }
    #endregion

    /* --------------------
     * 기기 인증
     * ------------------*/
    #region Device Request
    // 기기의 인증 코드를 받아오기
    public void RequestCertCode(Action<object> receiver)
    {
        // The reply is handed to the receiver without other processing.
        var req = new Req_DeviceCertCode();
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }

    // 기기의 인증 코드를 서버에 전달하기
    public void SendCertCode(string code, BMNet.DeviceType device_type, string sns_sn, SnsType sns_type, string sns_user_name, Action<object> receiver)
    {
        // Combines the code with the same device and SNS fields a login sends, including the
        // device's unique identifier.
        var req = new Req_AddDevice();
        req.code = code;
        req.device_type = (byte)device_type;
        req.device_uid = SystemInfo.deviceUniqueIdentifier;
        req.sns_sn = sns_sn;
        req.sns_type = (byte)sns_type;
        req.sns_user_name = sns_user_name;
        StartCoroutine(this.bmWebClient.Send_AndWait(req, receiver, 0));
    }
    #endregion

    // 서버 응답 패킷 처리
    void OnArriveResponse(PurePacket purePacket, Action<object> receiver)
    {
        // 의미있는 응답이 아닐 경우
        if (purePacket == null)
        {
            // A null packet is passed on as a null result and skips error handling and achievement
            // updates.
            receiver(null);
            return;
        }

        // 요청을 잘못된 응답을 받음
        var response = purePacket.GetPacket<ResponseBase>();
        // Every reply is first read as ResponseBase just for its error code; ErrorParse returns
        // true only for SERVER_ERROR.OK, and on any error the receiver is not called.
        if (this.ErrorParse(response.error_code) == false)
        {
            // For a not-enough-items error, the same packet is read again as Res_UseConsumable and
            // given to the HUD, but only while a PlayerHUD exists.
            if (response.error_code == (int)SERVER_ERROR.NOT_ENOUHG_ITEM_COUNT && PlayerHUD.Instance != null)
            {
                var using_consumable = purePacket.GetPacket<Res_UseConsumable>();
                PlayerHUD.Instance.FailUseConsumables(using_consumable);
            }
            return;
        }

        // Filled only by the upgrade case and read later by the achievement switch.
        int item_count = 0;
        // 처리
        switch ((PACKET_ID)purePacket.pid)
        {
            /* --------------------
             * 기본 정보
             * ------------------*/
            #region Default
            case PACKET_ID.Res_CheckVersion:
                // The version reply carries the chat server address, stored here for ChatLogin.
                var res_check_version = purePacket.GetPacket<Res_CheckVersion>();
                this.SetChatServer(res_check_version.chat_server.addr, res_check_version.chat_server.port);
                receiver(res_check_version);
                break;

            // Read as the same type as Res_CheckVersion but does not store the chat server.
            case PACKET_ID.RES_VERSION_CHECK:
                var res_check_ver = purePacket.GetPacket<Res_CheckVersion>();
                receiver(res_check_ver);
                break;

            case PACKET_ID.Res_UserCreate:
                receiver(purePacket.GetPacket<Res_UserCreate>());
                break;

            case PACKET_ID.Res_UpdateRegistrationId:
                var res_up_registration_id = purePacket.GetPacket<Res_UpdateRegistrationId>();
                receiver(res_up_registration_id);
                break;
            #endregion

            /* --------------------
             * 게임 및 캠프
             * ------------------*/
            #region Game, Camp
            // 캠프: 로그인
            case PACKET_ID.Res_Login:
                // Needs a GameCore in the scene; time checking is started before the login data is
                // applied.
                var game_core = UnityEngine.Object.FindObjectOfType<GameCore>();
                game_core.StartCheckTime(true);

                var res_login = purePacket.GetPacket<Res_Login>();
                // These serials and the id are what SetSN and ChatLogin read later.
                this.user_sn = res_login.user_sn;
                this.character_sn = res_login.character_sn;
                this.id = res_login.user_id;

                // A character_sn of 0 means the user has no character yet, so Player is left
                // uninitialized until the Res_CharacterCreate reply.
                if (character_sn != 0)
                {
                    Player.Instance.Gem = res_login.cash;
                    Player.Instance.Init(res_login.character_data, res_login.my_rank_data, res_login.achievement_list, res_login.strore_key);
                    Player.Instance.new_post = res_login.is_new_post;
                    Player.Instance.new_friend = res_login.is_new_friend_request;
                    Player.Instance.have_friend = res_login.is_friends_exist;
                    Player.Instance.FirstLogin = res_login.is_today_first_login;
                }

                // Chat login runs even for a user without a character, using Player.Instance.Name
                // as it stands then.
                this.ChatLogin();

                receiver(res_login);
                break;

            // 게임: 퀘스트 생성
            case PACKET_ID.Res_CreateQuest:
                var res_create_quest = purePacket.GetPacket<Res_CreateQuest>();
                receiver(res_create_quest);
                break;

            // 게임, 캠프: 퀘스트 시작
            case PACKET_ID.Res_StartQuest:
                var res_start_quest = purePacket.GetPacket<Res_StartQuest>();
                receiver(res_start_quest);
                break;

            // 게임: 퀘스트 성공
            case PACKET_ID.Res_SuccessQuest:
                var res_sc_quest = purePacket.GetPacket<Res_SuccessQuest>();
                // Marks the inventory stale because dropped items are not applied here, and copies
                // the totals the server returned.
                Player.Instance.InvenMgr.need_inven_update = true;
                Player.Instance.Gold = res_sc_quest.remain_gold;
                Player.Instance.EXP = res_sc_quest.remain_character_exp;
                Player.Instance.Bone = res_sc_quest.remain_character_bone;
                Player.Instance.new_friend = res_sc_quest.is_new_friend_request;
                Player.Instance.new_post = res_sc_quest.is_new_post;

                receiver(res_sc_quest);
                break;

            // 게임: 퀘스트 실패
            case PACKET_ID.Res_FailQuest:
                var res_fl_quest = purePacket.GetPacket<Res_FailQuest>();

                Player.Instance.new_friend = res_fl_quest.is_new_friend_request;
                Player.Instance.new_post = res_fl_quest.is_new_post;

                receiver(res_fl_quest);
                break;

            // 캠프: 혈맹 등록
            case PACKET_ID.Res_BloodPactReg:
                var res_bp_reg = purePacket.GetPacket<Res_BloodPactReg>();
                // HideTime is stamped with the local clock, not a server time.
                Player.Instance.BLOODPACT = true;
                Player.Instance.HideTime = DateTime.Now;
                receiver(res_bp_reg);
                break;

            // 게임: 혈맹 시작(구출 시작)
            case PACKET_ID.Res_BloodPactMatchStart:
                // The loading wait popup is shown only when this reply arrives in the camp scene.
                if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
                {
                    PopupMgr.StartWaitForLoading();
                }
                var res_bp_mc_start = purePacket.GetPacket<Res_BloodPactMatchStart>();
                Player.Instance.Bone = res_bp_mc_start.remain_bone;
                // The server-given end date replaces the local HideTime set at registration.
                Player.Instance.HideTime = res_bp_mc_start.bp_hide_end_date;

                receiver(res_bp_mc_start);
                break;

            // 게임: 혈맹 종료(구출 종료)
            case PACKET_ID.Res_BloodPactMatchEnd:
                var res_bp_mc_end = purePacket.GetPacket<Res_BloodPactMatchEnd>();
                // Experience and fame are replaced by the server's totals, not added to.
                Player.Instance.EXP = res_bp_mc_end.total_exp;
                Player.Instance.RankPoint = res_bp_mc_end.total_fame;
                Player.Instance.new_friend = res_bp_mc_end.is_new_friend_request;

                receiver(res_bp_mc_end);
                break;

            // 캠프: 혈맹 숨기기
            case PACKET_ID.Res_BloodPactHide:
                var res_bp_hd = purePacket.GetPacket<Res_BloodPactHide>();
                // The remaining gem count after hiding replaces the player's gem total.
                Player.Instance.Gem = res_bp_hd.remaind_cash;
                receiver(res_bp_hd);
                break;

            // 캠프: 혈맹 리스트 받기
            case PACKET_ID.Res_BloodPactMatchList:
                var res_bp_mc_list = purePacket.GetPacket<Res_BloodPactMatchList>();
                receiver(res_bp_mc_list);
                break;

            // 캠프: 내 퀘스트 목록 받기
            case PACKET_ID.Res_GetMyQuestList:
                var res_my_quest_list = purePacket.GetPacket<Res_GetMyQuestList>();
                // Stores the quest list on Player, which makes later GetQuestList calls answer
                // from memory.
                Player.Instance.SetQuests(res_my_quest_list.quest_info);
                Dictionary<int, int> clearInfo = new Dictionary<int, int>();
                // Builds a map from quest index to the highest cleared level. Example: levels 2, 5
                // and 3 give 5; an empty rank list leaves the starting value of 1.
                for(int i = 0, iend = res_my_quest_list.quest_info.Count; i < iend; ++i)
                {
                    var questInfo = res_my_quest_list.quest_info[i];
                    byte clearRound = 1;
                    for (int j = 0, jend = questInfo.clear_rank_info.Count; j < jend; ++j)
                    {
                        var rankInfo = questInfo.clear_rank_info[j];
                        clearRound = clearRound >= rankInfo.quest_level ? clearRound : rankInfo.quest_level;
                    }
                    // Dictionary.Add throws if the reply lists the same quest_index twice.
                    clearInfo.Add(questInfo.quest_index, (int)clearRound);
                }
                // The map is written under the CLEARQUEST tag and saved immediately.
                SaveDataMgr.WriteUserData("?tag=CLEARQUEST",clearInfo);
                SaveDataMgr.SaveUserData();
                receiver(res_my_quest_list);
                break;

            // 혈맹 랭크 받기
            case PACKET_ID.Res_BloodPactRankList:
                var res_bp_rank_list = purePacket.GetPacket<Res_BloodPactRankList>();
                receiver(res_bp_rank_list);
                break;

            // 캠프: 기기의 인증 코드를 받아오기
            case PACKET_ID.Res_DeviceCertCode:
                var res_cert_code = purePacket.GetPacket<Res_DeviceCertCode>();
                receiver(res_cert_code);
                break;

            // 캠프: 기기의 인증 코드를 서버에 전달하기
            case PACKET_ID.Res_AddDevice:
                var res_add_device = purePacket.GetPacket<Res_AddDevice>();
                receiver(res_add_device);
                break;
            #endregion

            /* --------------------
             * 캠프 --> 프리미엄상점
             * ------------------*/
            #region Premium store
            // 원시 재료 구매
            case PACKET_ID.Res_ItemMaterialBuy:
                var res_buy_material = purePacket.GetPacket<Res_ItemMaterialBuy>();
                // The bought stack is applied directly, and gold and gems take the server's
                // remaining values.
                Player.Instance.InvenMgr.SetItem(res_buy_material.itembuy_data);
                Player.Instance.Gold = res_buy_material.remain_gold;
                Player.Instance.Gem = res_buy_material.remain_cash;
                receiver(res_buy_material);
                break;

            // 캠프: 인벤토리 데이터 패킷 설정
            case PACKET_ID.Res_GetInventoryData:
                var res_inven_data = purePacket.GetPacket<Res_GetInventoryData>();
                // Clearing the flag before replacing items means later GetInventory calls answer
                // null until something marks the inventory stale again.
                Player.Instance.InvenMgr.need_inven_update = false;
                // Items are cleared first so stacks missing from the reply disappear locally.
                Player.Instance.InvenMgr.ClearItems();
                Player.Instance.InvenMgr.SetItems(res_inven_data.inven_data);
                receiver(res_inven_data);
                break;

            // 프리미엄 상점 : 젬을 결제해서 구매
            case PACKET_ID.Res_PremiumShopBuyCash:
                var res_buy_cash = purePacket.GetPacket<Res_PremiumShopBuyCash>();
                // The server's remaining cash replaces the gem total.
                Player.Instance.Gem = res_buy_cash.remain_cash;
                receiver(res_buy_cash);
                break;

            // 프리미엄 상점 : 젬을 사용해서 구매
            case PACKET_ID.Res_PremiumShopBuyItem:
                var res_buy_item = purePacket.GetPacket<Res_PremiumShopBuyItem>();
                // The bought item is not in this reply, so the inventory is marked for a fresh
                // fetch.
                Player.Instance.InvenMgr.need_inven_update = true;
                Player.Instance.Gold = res_buy_item.remain_gold;
                Player.Instance.Gem = res_buy_item.remain_cash;
                Player.Instance.Bone = res_buy_item.remain_bone;
                receiver(res_buy_item);
                break;

            // 캠프: 인앱결제 구매
            case PACKET_ID.Res_InAppPurchase:
                var res_inapp_pr = purePacket.GetPacket<Res_InAppPurchase>();
                // Only the gem total is updated from an in-app purchase reply.
                Player.Instance.Gem = res_inapp_pr.remain_cash;
                receiver(res_inapp_pr);
                break;
            #endregion

            /* --------------------
             * 아이템
             * ------------------*/
            #region Item
            // 캠프: 데이터베이스 캐릭터 생성
            case PACKET_ID.Res_CharacterCreate:
                var res_char_create = purePacket.GetPacket<Res_CharacterCreate>();
                // Stores the new character serial so SetSN fills it in, and initializes Player
                // without rank data.
                character_sn = res_char_create.character_sn;
                Player.Instance.Init(res_char_create.character_data, null, res_char_create.achievement_list, res_char_create.strore_key);
                receiver(res_char_create);
                break;

            // 캠프: 아이템 교환
            case PACKET_ID.Res_ItemChange:
                var res_item_ch = purePacket.GetPacket<Res_ItemChange>();
                // Equips locally by the inventory serial the server returned.
                Player.Instance.InvenMgr.EquipItem(res_item_ch.inven_sn);
                receiver(res_item_ch);
                break;

            // 캠프: 업적 리스트 받기
            case PACKET_ID.Res_GetAchieveList:
                var res_achi_list = purePacket.GetPacket<Res_GetAchieveList>();
                receiver(res_achi_list);
                break;

            // 캠프: 업적 업데이트하기
            case PACKET_ID.Res_UpdateAchieve:
                var res_up_achieve = purePacket.GetPacket<Res_UpdateAchieve>();
                receiver(res_up_achieve);
                break;

            // 캠프: 업적 보상 받기 요청
            case PACKET_ID.Res_GetAchieveReward:
                var res_achi_reward = purePacket.GetPacket<Res_GetAchieveReward>();
                // The reward reply carries new totals, which overwrite the player's gold, gems and
                // bone.
                Player.Instance.Gold = res_achi_reward.gold;
                Player.Instance.Gem = res_achi_reward.cash;
                Player.Instance.Bone = res_achi_reward.bone;
                if (res_achi_reward.item != null)
                {
                    // A rewarded item is added with its serial, index and count, and the other
                    // three values passed as 0.
                    Player.Instance.InvenMgr.SetItem(res_achi_reward.item.inven_sn, res_achi_reward.item.item_index,
                        res_achi_reward.item.item_count, 0, 0, 0);
                }
                receiver(res_achi_reward);
                break;

            // 캠프: 아이템 제조
            case PACKET_ID.Res_ItemManuFacture:
                var res_item_mf = purePacket.GetPacket<Res_ItemManuFacture>();
                // The crafted item and the remaining material stacks both come from the server.
                Player.Instance.Gold = res_item_mf.remain_gold;
                Player.Instance.InvenMgr.SetItem(res_item_mf.rewards_item);
                Player.Instance.InvenMgr.SetItems(res_item_mf.recipe_item);
                receiver(res_item_mf);
                break;


            // 캠프: 아이템 판매
            case PACKET_ID.Res_ItemSell:
                var res_item_sell = purePacket.GetPacket<Res_ItemSell>();
                // Gold and the remaining stack are replaced by the server's values.
                Player.Instance.Gold = res_item_sell.remain_gold;
                Player.Instance.InvenMgr.SetItem(res_item_sell.remain_item);
                receiver(res_item_sell);
                break;

            // 캠프: 아이템 강화
            case PACKET_ID.Res_ItemUpgrade:
                var res_item_ug = purePacket.GetPacket<Res_ItemUpgrade>();
                // Adds up the stones used by comparing each local stack with its remaining count,
                // before SetItems below overwrites the local counts. Example: 10 held and 7
                // remaining adds 3.
                int list_count = res_item_ug.remain_stone.Count;
                for (int i = 0; i < list_count; i++)
                {
                    var item = res_item_ug.remain_stone[i];
                    var inven = Player.Instance.InvenMgr.FindItem(item.inven_sn);
                    // Stones not found locally are left out of the sum.
                    if (inven != null)
                        item_count += inven.item_count - item.item_count;
                }
                Player.Instance.Gold = res_item_ug.remain_gold;
                // The upgraded item and the remaining stones replace the local entries.
                Player.Instance.InvenMgr.SetItem(res_item_ug.upgrade_item);
                Player.Instance.InvenMgr.SetItems(res_item_ug.remain_stone);
                receiver(res_item_ug);
                break;

            // 캠프: 보석 장착
            case PACKET_ID.Res_ItemEnchantReg:
                var res_item_ereg = purePacket.GetPacket<Res_ItemEnchantReg>();
                // Gold, the enchanted item and the remaining shard stack all come from the server.
                Player.Instance.Gold = res_item_ereg.remain_gold;
                Player.Instance.InvenMgr.SetItem(res_item_ereg.remain_item);
                Player.Instance.InvenMgr.SetItem(res_item_ereg.remain_shard);
                receiver(res_item_ereg);
                break;

            // 캠프: 보석 해제
            case PACKET_ID.Res_ItemEnchantDel:
                var res_item_edel = purePacket.GetPacket<Res_ItemEnchantDel>();
                // Gems are updated because removal can cost cash; a new shard is added only when
                // the reply has one.
                Player.Instance.Gem = res_item_edel.remain_cash;
                Player.Instance.InvenMgr.SetItem(res_item_edel.remain_item);
                if (res_item_edel.new_shard != null)
                {
                    Player.Instance.InvenMgr.SetItem(res_item_edel.new_shard);
                }
                receiver(res_item_edel);
                break;

            // 게임, 캠프: 사용 소모품
            case PACKET_ID.Res_UseConsumable:
                var using_consumable = purePacket.GetPacket<Res_UseConsumable>();
                // return_type picks what remain_count means: bone for Bone and BONUS_HP, the game
                // manager's recovery count for Gold.
                if (using_consumable.return_type == (int)BMNet.TradeType.Bone || using_consumable.return_type == (int)BMNet.TradeType.BONUS_HP)
                {
                    Player.Instance.Bone = using_consumable.remain_count;
                }
                else if (using_consumable.return_type == (int)BMNet.TradeType.Gold)
                {
                    var game_manager = Util.GetGameManager();
                    game_manager.Recovery = using_consumable.remain_count;
                    GameCore.SendInQuestEvent("UsePortion");
                }
                else if (using_consumable.return_type == (int)BMNet.TradeType.REVIVE)
                {
                    // Comparing the old totals with the server's remaining values shows which
                    // currency paid for the revive; this must run before the totals are
                    // overwritten below, and both reports fire if both went down.
                    if (Player.Instance.Gem > using_consumable.remain_cash)
                    {
                        GameCore.SendPlayerRevive("Cash");
                    }
                    if (Player.Instance.Gold > using_consumable.remain_gold)
                    {
                        GameCore.SendPlayerRevive("Gold");
                    }
                    // Revive updates the game manager's recovery and revive counts and then the
                    // player's gold and gem totals.
                    var game_manager = Util.GetGameManager();
                    game_manager.Recovery = using_consumable.recovery_count;
                    game_manager.Revive = using_consumable.remain_count;
                    Player.Instance.Gold = using_consumable.remain_gold;
                    Player.Instance.Gem = using_consumable.remain_cash;
                }

                // This is the only case that checks the receiver for null before calling it.
                if (receiver != null)
                {
                    receiver(using_consumable);
                }
                break;
            #endregion

            /* --------------------
            * 채팅
            * ------------------*/
            case PACKET_ID.Res_FriendList:
                // Friend and post list replies are passed to the receiver without changing local
                // state.
                var res_friend_list = purePacket.GetPacket<Res_FriendList>();
                receiver(res_friend_list);
                break;

            case PACKET_ID.Res_FriendRecommendList:
                var res_friend_rl = purePacket.GetPacket<Res_FriendRecommendList>();
                receiver(res_friend_rl);
                break;

            case PACKET_ID.Res_FriendRequestList:
                var res_friend_reql = purePacket.GetPacket<Res_FriendRequestList>();
                receiver(res_friend_reql);
                break;

            case PACKET_ID.Res_FriendRequest:
                var res_friend_req = purePacket.GetPacket<Res_FriendRequest>();
                receiver(res_friend_req);
                break;

            case PACKET_ID.Res_FriendAccept:
                var res_friend_acc = purePacket.GetPacket<Res_FriendAccept>();
                // Records that the player has at least one friend.
                Player.Instance.have_friend = true;
                receiver(res_friend_acc);
                break;

            case PACKET_ID.Res_FriendDel:
                var res_friend_del = purePacket.GetPacket<Res_FriendDel>();
                receiver(res_friend_del);
                break;

            case PACKET_ID.Res_FriendSearch:
                var res_friend_sh = purePacket.GetPacket<Res_FriendSearch>();
                receiver(res_friend_sh);
                break;

            case PACKET_ID.Res_PostList:
                var res_post_list = purePacket.GetPacket<Res_PostList>();
                receiver(res_post_list);
                break;

            case PACKET_ID.Res_PostAttachReceive:
                var res_post_ar = purePacket.GetPacket<Res_PostAttachReceive>();
                // Attachments change the totals, so gems, gold and bone take the server's
                // remaining values.
                Player.Instance.Gem = res_post_ar.remaind_cash;
                Player.Instance.Gold = res_post_ar.remaind_gold;
                Player.Instance.Bone = res_post_ar.remaind_bone;
                receiver(res_post_ar);
                break;
            // The other character's data goes straight to the receiver.
            case PACKET_ID.Res_GetOtherCharacterData:
                var gco_data = purePacket.GetPacket<Res_GetOtherCharacterData>();
                receiver(gco_data);
                break;
            // Unlisted packet ids never call the receiver.
            default:
                break;
        }
        // Clears only the local parameter.
        receiver = null;
        // Achievement progress is updated after the receiver has run, and only for replies that
        // passed ErrorParse.
        var achievementMgr = Player.Instance.AchievementMgr;
        if(achievementMgr != null)
        {
            switch ((PACKET_ID)purePacket.pid)
            {
                
                case PACKET_ID.Res_ItemUpgrade:
                    // Upgrade progress counts stones used, so an upgrade with no stones or
                    // unmatched stacks adds nothing.
                    if (item_count > 0)
                        achievementMgr.OnUpgradeItem(item_count);
                    break;
                case PACKET_ID.Res_ItemManuFacture:
                    achievementMgr.OnManufactureItem();
                    break;
                case PACKET_ID.Res_ItemSell:
                    achievementMgr.OnHaveGold();
                    break;
                
                case PACKET_ID.Res_ItemEnchantReg:
                    achievementMgr.AddAchievementCount(AchievementSubject.ShardInchant);
                    break;
                case PACKET_ID.Res_ItemEnchantDel:
                    achievementMgr.AddAchievementCount(AchievementSubject.ShardRemove);
                    break;
                
                case PACKET_ID.Res_FriendAccept:
                    // Friend replies are read again from the packet to get the friend count for
                    // the achievement manager.
                    var res_friend_acc = purePacket.GetPacket<Res_FriendAccept>();
                    achievementMgr.OnGetFriendList(res_friend_acc.friends_current_count);
                    break;
                case PACKET_ID.Res_FriendDel:
                    var res_friend_del = purePacket.GetPacket<Res_FriendDel>();
                    achievementMgr.OnGetFriendList(res_friend_del.friends_current_count);
                    break;
                case PACKET_ID.Res_FriendList:
                    var res_friend_list = purePacket.GetPacket<Res_FriendList>();
                    achievementMgr.OnGetFriendList(res_friend_list.friends_data.Count);
                    break;

                // A premium item purchase and an achievement reward both trigger the gold and bone
                // checks.
                case PACKET_ID.Res_PremiumShopBuyItem: 
                case PACKET_ID.Res_GetAchieveReward:
                    achievementMgr.OnHaveGold();
                    achievementMgr.OnHaveBone();
                    break;
            }
        }
    }

    // 서버 에러 처리
    bool ErrorParse(int errorCode)
    {
        // Codes that are not members of SERVER_ERROR return false with no message shown.
        if (Enum.IsDefined(typeof(SERVER_ERROR), errorCode))
        {
            switch ((SERVER_ERROR)errorCode)
            {
                // Opens the app's market page and then returns false, so the reply is not
                // processed further.
                case SERVER_ERROR.OLD_CLIENT_VERSION:
                    Application.OpenURL("market://details?id=com.MivaFen.BMTest");
                    break;

                // The only path that returns true.
                case SERVER_ERROR.OK:
                    return true;

                // A session end or missing user shows a one-button popup named after the error,
                // whose callback fades out and returns to the update scene.
                case SERVER_ERROR.USER_SESSION_END:
                case SERVER_ERROR.NOT_EXIST_USER:
                    var popup = PopupMgr.AddPopup(PopupType.ONE, OnUserSessionEnd);
                    popup.SetData(((SERVER_ERROR)errorCode).ToString());
                    break;

                default:
                    // Other errors appear as a localized toast in the camp or game scene;
                    // elsewhere a popup is shown only once SystemDataMgr has initialized.
                    if (SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Camp)
                    {
                        CampMgr.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                    }
                    else if(SceneMgr.Instance.CurScene.scene == SCENE_ID.Scene_Game)
                    {
                        PlayerHUD.Instance.AddToast(Util.LocalizedContentsString(Enum.GetName(typeof(SERVER_ERROR), errorCode)));
                    }
                    else if (SystemDataMgr.Instance.IsInitialized)
                    {
                        var error_popup = PopupMgr.AddPopup(PopupType.ONE, null);
                        error_popup.SetData(Enum.GetName(typeof(SERVER_ERROR), errorCode));
                    }
                    // For error code 901 the in-app purchase manager's SetReady is also called
                    // after the message.
                    if (errorCode == 901)
                    {
                        Player.Instance.InAppPurchaseMgr.SetReady();
                    }
                    break;
            }
        }
        

        return false;
    }

    // 세션이 업데이트 되면서 죽음
    void OnUserSessionEnd(bool is_ok)
    {
        // is_ok is not used; the fade is run by CampMgr when present, otherwise by the HUD, and
        // with neither nothing happens.
        if (CampMgr.Instance != null)
        {
            StartCoroutine(CampMgr.Instance.FadeOut(0f, 1f, OnSessionEnd));
        }
        else if (PlayerHUD.Instance != null)
        {
            StartCoroutine(PlayerHUD.Instance.FadeOut(1f, OnSessionEnd));
        }
    }

    // 세션 종료
    void OnSessionEnd()
    {
        // Pushes the update scene.
        SceneMgr.Instance.PushScene(SCENE_ID.Scene_Update);
    }

    // 채팅 연결 종료
    void DisconnectChat()
    {
        // Calls the chat client's Disconnect with true.
        ChatClient.Instance.Disconnect(true);
    }
}
