/*
 * Abuse categories with explicit numeric values, zero being None.
 */
namespace BMNet {
    public enum AbuseType {
        None = 0,
        ET_CHEAT = 1,
        INJECTION = 2,
    }
}
