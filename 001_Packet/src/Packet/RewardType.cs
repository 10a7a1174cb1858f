/*
 * Reward kinds: Gold = 1, Gem = 2, Bone = 3, Item = 4. PostAttachType puts Gem and Gold in the
 * opposite order.
 */
namespace BMNet {
    public enum RewardType {
        None = 0,
        Gold,
        Gem,
        Bone,
        Item
    }
}
