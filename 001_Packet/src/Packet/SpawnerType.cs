/*
 * Spawner kinds; None = -1, then Item = 0 through Companion = 4.
 */
namespace BMNet {
    public enum SpawnerType {
        None = -1,

        Item = 0,
        Mosnter,
        Boss,
        Corrupt,
        Companion,
    }
}
