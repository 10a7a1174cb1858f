/*
 * Body regions; None = 0 is the default, and Head through Tail take 1–3.
 */
namespace BMNet {
    public enum BodyParts {
        None = 0,
        Head,
        Chest,
        Tail,
    }
}
