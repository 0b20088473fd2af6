// Stand-in for the game engine: GUI styles, skins, contents and fonts. They hold values only;
// nothing is drawn, and CalcSize measures text at a fixed 8 pixels a character.
namespace UnityEngine
{
    public class GUIStyle
    {
        // 8 pixels a character, one line of the engine's default 13 px font.
        public Vector2 CalcSize(GUIContent content)
        {
            return new Vector2(8 * (content.text ?? string.Empty).Length, 16);
        }
    }

    public class GUIContent
    {
        public string text;
        public string tooltip;

        public GUIContent(string text) : this(text, string.Empty) { }
        public GUIContent(string text, string tooltip)
        {
            this.text = text;
            this.tooltip = tooltip;
        }
    }

    public class GUISkin : Object
    {
    }

    public class Font : Object
    {
    }
}
