// Stand-in for UnityEngine's immediate-mode GUI (Unity 4): GUI, GUIStyle, GUIStyleState, GUIContent, RectOffset, TextAnchor; it records what is drawn for Engine.Show
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleLeft, MiddleCenter
    }

    public class RectOffset
    {
        public int left, right;
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public Font font;
        public bool wordWrap;
        public int fontSize;
        public TextAnchor alignment;
        public GUIStyleState active = new GUIStyleState(), hover = new GUIStyleState(), normal = new GUIStyleState();
        public RectOffset padding = new RectOffset();
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public static class GUI
    {
        internal static List<string> records = new List<string>();

        public static Color color = Color.white;

        static void Record(string kind, string what, Rect r)
        {
            string line = Engine.Format("gui {0} \"{1}\" ({2:0.#},{3:0.#},{4:0.#},{5:0.#})", kind, what, r.x, r.y, r.width, r.height);
            records.Add(color.a < 1 ? line + Engine.Format(" a={0:0.00}", color.a) : line);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return Button(position, new GUIContent(text), style);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            Record("Button", content.text, position);
            Vector3 m = Input.mousePosition;
            // True on the frame the left mouse button goes down inside the rect, while Unity's
            // GUI.Button fires on release.
            return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(m.x, Screen.height - m.y));
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            Record("DrawTexture", image ? image.name : "", position);
        }

        /// <summary>
        /// Returns the text unchanged, while Unity lets keyboard input edit it.
        /// </summary>
        public static string TextArea(Rect position, string text, GUIStyle style)
        {
            Record("TextArea", text, position);
            return text;
        }
    }
}
