// Stand-in for the game engine: a text element on the screen; it holds its text.
namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        public string text;
    }
}
