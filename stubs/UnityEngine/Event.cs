// Stand-in for the game engine: the GUI event of the frame. GUI.BeginFrame fills it from the
// host's input: a press (MouseDown, button 0 or 1), a release (MouseUp) or a key pressed this frame
// (KeyDown, keyCode) or the wheel turned (ScrollWheel, which a scroll view under the mouse takes).
namespace UnityEngine
{
    public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, ScrollWheel = 6, Repaint = 7, Used = 12 }

    public class Event
    {
        static readonly Event s_Current = new Event();

        public static Event current { get { return s_Current; } }

        public EventType type = EventType.Repaint;
        public int button;
        public KeyCode keyCode;

        // In the coordinates of the current window or scroll view.
        public Vector2 mousePosition { get { return GUI.LocalMouse(); } }
    }
}
