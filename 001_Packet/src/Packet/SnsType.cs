/*
 * Login providers; NONE = 0 through KAKAOTALK = 5, with ID_PASSWORD at 99.
 */
namespace BMNet {
    public enum SnsType {
        NONE,
        GOOGLE,
        GAMECENTER,
        FACEBOOK,
        TWITTER,
        KAKAOTALK,
        ID_PASSWORD = 99
    }
}
