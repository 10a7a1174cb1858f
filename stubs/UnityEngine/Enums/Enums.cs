// Stand-in for the Unity engine (plain enums): written from the project's callers.

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Menu = 319, Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        Joystick1Button0 = 350, Joystick1Button1, Joystick1Button2, Joystick1Button3, Joystick1Button4, Joystick1Button5,
        Joystick1Button6, Joystick1Button7, Joystick1Button8, Joystick1Button9, Joystick1Button10, Joystick1Button11
    }

    public enum TextureFormat
    {
        RGB24 = 3, DXT5 = 12,
        PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ATC_RGB4 = 35, ATC_RGBA8 = 36,
        ETC2_RGB = 45, ETC2_RGBA8 = 47, ASTC_RGB_4x4 = 48, ASTC_RGBA_4x4 = 54
    }

    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2 }
    /// <summary>
    /// Only Began and Ended are defined here; Unity's Moved, Stationary and Canceled (1, 2 and 4)
    /// are absent, and Ended keeps Unity's value of 3.
    /// </summary>
    public enum TouchPhase { Began, Ended = 3 }

    public enum SystemLanguage
    {
        Arabic = 1, Chinese = 6, Czech, Danish, Dutch, English,
        Finnish = 13, French, German, Hungarian = 18, Italian = 21, Japanese, Korean,
        Norwegian = 26, Polish, Portuguese, Russian = 30,
        Spanish = 34, Swedish, Thai, Turkish
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8, Android = 11
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class SleepTimeout
    {
        /// <summary>
        /// Unity's SleepTimeout also defines SystemSetting as -2, which this stub leaves out.
        /// </summary>
        public const int NeverSleep = -1;
    }

    public enum PrimitiveType { Sphere, Cube = 3, Plane, Quad }
    public enum LightShadows { None }
    public enum LightRenderMode { Auto }
    public enum AnisotropicFiltering { Disable, Enable }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics }
    public enum FontStyle { Normal }
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3, Repaint = 7, Layout = 8, Ignore = 11 }
    public enum RigidbodyInterpolation { None }
    public enum PhysicMaterialCombine { Average = 0, Minimum = 2 }
    public enum NavMeshPathStatus { PathComplete }
    public enum CollisionFlags { None = 0, Below = 4 }
}
