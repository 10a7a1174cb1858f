/*
 * Message identifiers for the network protocol, grouped by feature: 100xx for version checks and
 * abuse reports, then 80001 onward for account, character, item, quest, blood pact, friend, post,
 * shop and achievement traffic. Each request takes an odd number and its response the next even
 * number.
 */
namespace BMNet {
    /// <summary>
    /// Backed by uint, so each identifier is an unsigned 32-bit value and casts between the enum
    /// and uint lose nothing.
    /// </summary>
    public enum PACKET_ID : uint {
        /// <summary>
        /// Pairing example: Req_CheckVersion = 10001 is answered by Res_CheckVersion = 10002. The
        /// separate RES_VERSION_CHECK at the end uses 10000 and sits outside this odd/even pairing.
        /// </summary>
        Req_CheckVersion = 10001,
        Res_CheckVersion = 10002,

        Req_ReportAbuse = 10003,
        Res_ReportAbuse = 10004,

        /// <summary>
        /// Account messages fill 80001–80010; each later feature starts a new hundred, with
        /// characters at 801xx, items at 802xx and quests at 804xx.
        /// </summary>
        Req_Login = 80001,
        Res_Login = 80002,

        Req_UserCreate = 80003,
        Res_UserCreate = 80004,

        Req_DeviceCertCode = 80005,
        Res_DeviceCertCode = 80006,

        Req_AddDevice = 80007,
        Res_AddDevice = 80008,

        Req_UpdateRegistrationId = 80009,
        Res_UpdateRegistrationId = 80010,

        Req_CharacterCreate = 80101,
        Res_CharacterCreate = 80102,

        Req_BloodPactReg = 80103,
        Res_BloodPactReg = 80104,

        Req_GetCharacterData = 80105,
        Res_GetCharacterData = 80106,

        Req_GetOtherCharacterData = 80107,
        Res_GetOtherCharacterData = 80108,

        Req_ItemMaterialBuy = 80201,
        Res_ItemMaterialBuy = 80202,

        Req_GetInventoryData = 80203,
        Res_GetInventoryData = 80204,

        Req_ItemChange = 80205,
        Res_ItemChange = 80206,

        /// <summary>
        /// 80207 and 80208 are unassigned, so item numbering jumps from 80206 to 80209.
        /// </summary>
        Req_ItemManuFacture = 80209,
        Res_ItemManuFacture = 80210,

        Req_ItemUpgrade = 80211,
        Res_ItemUpgrade = 80212,

        Req_ItemSell = 80213,
        Res_ItemSell = 80214,

        /// <summary>
        /// 80215–80218 are likewise unassigned before the consumable pair.
        /// </summary>
        Req_BuyConsumable = 80219,
        Res_BuyConsumable = 80220,

        Req_UseConsumable = 80221,
        Res_UseConsumable = 80222,

        Req_ItemEnchantReg = 80223,    // 아이템 부착 요청
        Res_ItemEnchantReg = 80224,    // 아이템 부착 응답

        Req_ItemEnchantDel = 80225,    // 아이템 떼기 요청
        Res_ItemEnchantDel = 80226,    // 아이템 떼기 응답

        Req_StartQuest = 80401,
        Res_StartQuest = 80402,

        Req_SuccessQuest = 80403,
        Res_SuccessQuest = 80404,

        Req_FailQuest = 80405,
        Res_FailQuest = 80406,

        Req_CreateQuest = 80407,
        Res_CreateQuest = 80408,

        Req_GetMyQuestList = 80409,
        Res_GetMyQuestList = 80410,


        /// <summary>
        /// Blood pact messages fill 80501–80510, followed by friends at 806xx, post at 807xx, shop
        /// at 808xx and achievements at 809xx; no 803xx block exists.
        /// </summary>
        Req_BloodPactHide = 80501,
        Res_BloodPactHide = 80502,

        Req_BloodPactMatchList = 80503,
        Res_BloodPactMatchList = 80504,

        Req_BloodPactMatchStart = 80505,
        Res_BloodPactMatchStart = 80506,

        Req_BloodPactMatchEnd = 80507,
        Res_BloodPactMatchEnd = 80508,

        Req_BloodPactRankList = 80509,
        Res_BloodPactRankList = 80510,

        Req_FriendRecommendList = 80601,
        Res_FriendRecommendList = 80602,

        Req_FriendRequestList = 80603,
        Res_FriendRequestList = 80604,

        Req_FriendList = 80605,
        Res_FriendList = 80606,

        Req_FriendRequest = 80607,
        Res_FriendRequest = 80608,

        Req_FriendAccept = 80609,
        Res_FriendAccept = 80610,

        Req_FriendDel = 80611,
        Res_FriendDel = 80612,

        Req_FriendSearch = 80613,
        Res_FriendSearch = 80614,

        Req_PostList = 80701,
        Res_PostList = 80702,

        Req_PostAttachReceive = 80703,
        Res_PostAttachReceive = 80704,

        Req_PremiumShopBuyCash = 80801,
        Res_PremiumShopBuyCash = 80802,

        Req_PremiumShopBuyItem = 80803,
        Res_PremiumShopBuyItem = 80804,

        Req_InAppPurchase = 80805,
        Res_InAppPurchase = 80806,

        Req_GetAchieveList = 80901,
        Res_GetAchieveList = 80902,

        Req_UpdateAchieve = 80903,
        Res_UpdateAchieve = 80904,

        Req_GetAchieveReward = 80905,
        Res_GetAchieveReward = 80906,

        // 클라이언트에서 쓰는 이름
        RES_VERSION_CHECK = 10000,
    }
}
