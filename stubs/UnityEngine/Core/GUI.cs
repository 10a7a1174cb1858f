// Stand-in for the Unity engine (immediate-mode GUI, GUISkin, GUIStyle, Event, Gizmos): written from the project's callers; draws nothing, buttons are never pressed.
namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
    }
    public class GUIStyleState { public Texture2D background; public Color textColor = Color.black; }
    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
    }
    public class GUISkin : ScriptableObject
    {
        public Font font;
        public GUIStyle button = new GUIStyle(), label = new GUIStyle(), textField = new GUIStyle(), textArea = new GUIStyle(), toggle = new GUIStyle();
    }

    public class Event
    {
        public static Event current;
        public EventType type = EventType.Layout;
        public int button;
    }

    public static class GUI
    {
        public static Color color = Color.white, backgroundColor = Color.white;
        public static bool changed;
        static string focused = "";

        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, string text) { }
        public static void DrawTexture(Rect position, Texture image) { }
        /// <summary>
        /// Never reports a click in this stub, unlike Unity, which returns true when the button is
        /// clicked.
        /// </summary>
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, Texture image) { return false; }
        /// <summary>
        /// These controls return their input unchanged here, while in Unity user input can change
        /// it.
        /// </summary>
        public static bool Toggle(Rect position, bool value, string text) { return value; }
        public static int Toolbar(Rect position, int selected, string[] texts) { return selected; }
        public static string TextField(Rect position, string text) { return text; }
        public static string TextArea(Rect position, string text) { return text; }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void SetNextControlName(string name) { }
        public static void FocusControl(string name) { focused = name ?? ""; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
