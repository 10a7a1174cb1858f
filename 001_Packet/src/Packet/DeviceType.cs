/*
 * Client device platforms; NONE = 0 through DESKTOP = 5, with UNKNOWN fixed at 99.
 */
namespace BMNet {
    public enum DeviceType {
        NONE,
        IOS,
        ANDROID,
        WINDOWS_MOBILE,
        BLACKBERRY,
        DESKTOP,
        UNKNOWN = 99
    }
}
