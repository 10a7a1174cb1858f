/*
 * Result codes a server reply can carry, with OK = 0 for success and failures grouped by domain in
 * the hundreds digit. The domains are 1xx accounts and SNS login, 2xx characters, 3xx items, 4xx
 * quests, 5xx dungeons, 6xx blood pact searches, 7xx friends, 8xx achievements and 9xx store
 * billing, plus 10–12 for connection checks and 9998–9999 for generic failures. Most members carry
 * a Korean DescriptionAttribute from System.ComponentModel that reflection can read; several have
 * none.
 */
using System.ComponentModel;

namespace BMNet {
    public enum SERVER_ERROR {
        /// <summary>
        /// OK takes the implicit value 0, which is also the default of any uninitialised
        /// SERVER_ERROR field.
        /// </summary>
        OK,

        /// <summary>
        /// Codes 10–12 reject the client or connection itself: an outdated version, a failed
        /// verification, or a second connection.
        /// </summary>
        [Description("클라이언트 버전 만료")]
        OLD_CLIENT_VERSION = 10,

        [Description("공격적인 연결")]
        USER_VERIFY_ERROR = 11,

        [Description("다른 연결이 감지됨")]
        OTHER_CONNECTION_DETECTED = 12,

        /// <summary>
        /// Session and account errors run 100–107, then jump to 130–137 for login-ID and SNS-linked
        /// account checks.
        /// </summary>
        [Description("세션 만료")]
        USER_SESSION_END = 100,

        [Description("유저 ID가 이미 생성되어 있음")]
        ALREADY_USER_ID = 101,

        [Description("없는 ID")]
        NOT_FIND_USER_ID = 102,

        [Description("비밀번호 불일치")]
        NOT_CURRENT_USER_PASSWORD = 103,

        [Description("블럭 유저")]
        BLOCK_PROCESS_USER = 104,

        [Description("아이디 또는 비밀번호 Request 값 없음")]
        NEED_ID_PASSWORD_VALUE = 105,

        [Description("존재하지 않는 유저")]
        NOT_EXIST_USER = 106,

        [Description("존재하지 않는 유저")]
        LENGTH_LIMIT_4_TO_16 = 107,

        [Description("로그인 ID가 이미 생성되어 있음")]
        ALREADY_LOGIN_ID = 130,

        [Description("존재하지 않는 계정인증키")]
        NOT_FOUND_CERT_KEY = 131,

        [Description("동일한 SNS 계정 로그인이 존재")]
        ALREADY_SAME_SNS_ID_ACCOUNT = 132,

        [Description("SNS정보 누락 오류")]
        WRONG_SNS_INFO = 133,

        [Description("존재하지 않는 로그인정보")]
        NOT_EXIST_SNS_INFO = 134,

        [Description("잘못된 캐릭터 이름")]
        ILLEGAL_CHARACTER_NAME = 135,

        [Description("캐릭터명 길이 초과")]
        CHARACTER_NAME_LEBGTH_ERROR = 136,

        [Description("동일한 SNS 타입이 계정에 이미 존재함")]
        SAME_SNS_TYPE_ALEADY_EXISTS = 137,

        // ================================================================
        // 캐릭터 처리 에러
        // ================================================================

        [Description("캐릭터 이름 중복")]
        OVERLAP_CHARACTER_NAME = 201,

        [Description("유저의 캐릭터가 이미 생성되어 있음")]
        ALREADY_USER_CHARACTER = 202,

        [Description("캐릭터를 찾을 수 없습니다.")]
        NOT_FIND_CHARACTER = 203,

        [Description("캐릭터 생성 실패.")]
        FAIL_CREATE_CHARACTER = 204,

        /// <summary>
        /// No member uses 206; the list continues at 207.
        /// </summary>
        [Description("은신 실패 - 피의 서약을 하지 않음.")]
        DID_NOT_BLOODPACT = 205,

        [Description("은신중인 캐릭터")]
        HIDDEN_CHARACTER_PLAYER = 207,

        [Description("온라인 캐릭터")]
        ONLINE_CHARACTER_PLAYER = 208,

        /// <summary>
        /// Attacking a friend is refused with 209, which is separate from the 7xx friend-list
        /// errors.
        /// </summary>
        [Description("친구 캐릭터는 공격할 수 없다")]
        CANNOT_ATTACK_OWN_FRIEND = 209,

        // ================================================================
        // 아이템(재료) 처리 에러
        // ================================================================
        [Description("존재하지 않는 아이템")]
        NOT_FIND_SYSTEMDATA_ITEM = 301,

        /// <summary>
        /// Currency shortages are split by currency: gem 302, gold 303, and bone 317 further down.
        /// </summary>
        [Description("GEM 부족")]
        SHORTAGE_GEM = 302,

        [Description("GOLD 부족")]
        SHORTAGE_GOLD = 303,

        [Description("최대 보유 수 초과")]
        EXCESS_ITEM_MAXCOUNT = 304,

        [Description("아이템 박스로 부터 지급될 아이템을 찾을 수 없음")]
        NOT_FIND_ITEM_FROM_ITEMBOX = 305,

        /// <summary>
        /// 306 means the requested item is not in the inventory, while 308 means it is present but
        /// its count is too low.
        /// </summary>
        [Description("요청된 아이템이 인벤토리에 존재하지 않음")]
        NOT_MATCH_INVENTORY_ITEM = 306,

        [Description("요청된 아이템의 타입은 파츠 타입이 아님.")]
        WRONG_ITEM_PARTS = 307,

        [Description("요청된 아이템의 남은 개수가 부족 합니다. - 아이템 사용 시")]
        NOT_ENOUHG_ITEM_COUNT = 308,

        [Description("존재하지 않는 레시피")]
        NOT_FIND_SYSTEMDATA_RECIPE = 309,

        [Description("제작에 필요한 LEVEL이 부족함.")]
        NOT_ENOUHG_PLAYER_LEVEL = 310,

        [Description("등록될 아이템 정보가 없음.")]
        NOT_FIND_ITEM_PARAM = 311,

        /// <summary>
        /// Codes 312–315 cover shard slots: no free slot, detaching more than is attached, slot
        /// occupied, and slot empty.
        /// </summary>
        [Description("부착할 슬롯이 부족.")]
        NOT_ENOUHG_SHARD_SLOT = 312,

        [Description("탈착할 파편이 부착된 파편보다 많음.")]
        EXCESS_SHARD_MAXCOUNT = 313,

        [Description("부착할 슬롯이 비어있지 않음.")]
        ALREADY_IN_SHARD_SLOT = 314,

        [Description("탈착할 슬롯이 비어 있음.")]
        EMPTY_SHARD_SLOT_ITEM = 315,

        [Description("아이템 제작 실패.")]
        FAIL_ITEMK_MANUFACTURE = 316,

        [Description("뼈 부족")]
        SHORTAGE_BONE = 317,

        [Description("판매할 수 없는 아이템")]
        CAN_NOT_SELL = 318,

        // ================================================================
        // 퀘스트 처리 에러(QUEST)
        // ================================================================
        [Description("존재하지 않는 퀘스트")]
        NOT_FIND_SYSTEMDATA_QUEST = 401,


        // ================================================================
        // 퀘스트 처리 에러(DUNGEON)
        // ================================================================
        [Description("존재하지 않는 던전이름")]
        NOT_FIND_DUNGEON_NAME = 501,

        /// <summary>
        /// Exceeding the revive maximum reports 502, within the dungeon range.
        /// </summary>
        [Description("부활 최대치 초과")]
        OVER_MAX_REVIVE_LIMIT = 502,

        // ================================================================
        // 피의 서약 모드 리스트 (변절자/복수) 에러
        // ================================================================
        [Description("변절자 검색 실패.")]
        NOT_FOUND_CORRUPT = 601,


        /// <summary>
        /// 602, 603, 802 and 902–905 carry no Description attribute, so a reflection lookup of
        /// DescriptionAttribute finds none for them.
        /// </summary>
        NOT_FOUND_KEY_COMRADE = 602,

        NOT_FOUND_COMBAT_START_INFO = 603,

        // ================================================================
        // 친구 요청 에러
        // ================================================================
        [Description("중복 친구 신청 불가.")]
        OVERLAP_FRIEND_REQUEST = 701,

        [Description("이미 친구 상태임.")]
        ALREADY_FRIEND = 702,

        [Description("이미 친구가 30명임.")]
        MAX_FRIEND_COUNT = 703,

        [Description("없는 친구 임.")]
        NOT_FIND_FRIEND = 704,

        [Description("상대방이 더이상 친구를 받을 수 없음.")]
        THAT_PLAYER_CANNOT_HAS_MORE_FRIEND = 705,

        [Description("존재하지 않는 요청.")]
        NOT_EXIST_REQUEST = 706,


        // ================================================================
        // 도전과제 에러
        // ================================================================
        [Description("해당 도전과제가 없습니다.")]
        NOT_FOUND_ACHIEVEMENT = 801,

        NO_ACHIEVEMENT_UPDATE_REQUEST = 802,

        // ================================================================
        // 스토어 결제 에러 
        // ================================================================
        [Description("결제 오류")]
        BILLING_ERROR = 901,

        /// <summary>
        /// Store verification codes 902–905 follow billing error 901 in the same 9xx block.
        /// </summary>
        SIGNATURE_ERROR = 902,

        RECEIPT_ERROR = 903,

        NOT_FOUND_ORDERINFO = 904,

        ALREADY_CONSUMED_ORDERINFO = 905,

        /// <summary>
        /// 9998 and 9999 sit at the top of the range as the internal-error and bad-request codes,
        /// outside any domain block.
        /// </summary>
        [Description("내부 오류")]
        SYSTEM_ERROR = 9998,

        [Description("잘못된 요청")]
        INVALID_REQUEST = 9999,
    }
}
