/*
 * Payment currencies; Gold = 0 through Pay = 3, then sparse values 4, 5 and 7.
 */
namespace BMNet {
    public enum TradeType {
        None = -1,
        Gold = 0,
        Gem,
        Bone,
        Pay,

        // 클라이언트에서 쓰는 이름
        ETC_COST = 4,
        BONUS_HP = 5,
        REVIVE = 7,
    }
}
