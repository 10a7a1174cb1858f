/*
 * Clear grades: None = 0, then SS = 1 down to D = 6.
 */
namespace BMNet {
    public enum ClearRankType {
        None = 0,
        SS,
        S,
        A,
        B,
        C,
        D,
    }
}
