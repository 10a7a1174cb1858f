namespace BMNet {
    public enum TradeType {
        None = -1,
        Gold = 0,
        Gem,
        Bone,
        Pay,
    }
}
