// Stand-in for the game engine: time, the log, random numbers, input, the screen and the application.
// The host sets the input and the screen; the loop advances time by a fixed step times the time scale.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Always equals time, since nothing here restarts it; Unity counts it from the last level
        /// load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        /// <summary>
        /// Grows by the loop's step rather than by wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Reads the frame's scaled step and drops any value set; in Unity this is the physics
        /// step, settable and 0.02 s by default.
        /// </summary>
        public static float fixedDeltaTime { get { return deltaTime; } set { } }
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
            frameCount++;
        }
        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; Unity gives true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Write(LogType.Log, message, Environment.StackTrace); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, Environment.StackTrace); }
        public static void LogError(object message) { Write(LogType.Error, message, Environment.StackTrace); }
        public static void LogException(Exception e) { Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.ToString()); }
        /// <summary>
        /// The Draw calls and Break do nothing here; in Unity they draw lines in the Scene view and
        /// pause the editor.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void Break() { }

        /// <summary>Every log line goes to standard error (an exception with its stack trace) and to the log callbacks.</summary>
        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(type == LogType.Exception ? stackTrace : (type == LogType.Log ? "" : type + ": ") + text);
            foreach (Application.LogCallback callback in Application.logCallbacks.ToList()) callback(text, stackTrace, type);
        }
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0, so each run gives the same numbers until InitState is called; Unity seeds
        /// its generator differently on each start.
        /// </summary>
        private static System.Random generator = new System.Random(0);
        public static void InitState(int seed) { generator = new System.Random(seed); }
        /// <summary>
        /// Write-only here; Unity's seed can also be read.
        /// </summary>
        public static int seed { set { InitState(value); } }
        /// <summary>A float from min to max, both included.</summary>
        public static float Range(float min, float max) { return min + (float)generator.NextDouble() * (max - min); }
        /// <summary>An int from min, included, to max, excluded (min when they are equal).</summary>
        public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
        public static float value { get { return (float)generator.NextDouble(); } }
        public static Vector2 insideUnitCircle
        {
            get { while (true) { var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }
        public static Vector3 insideUnitSphere
        {
            get { while (true) { var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }
        public static Vector3 onUnitSphere { get { return insideUnitSphere.normalized; } }
        public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
    }

    /// <summary>The frame's input as the host set it. Key and button Down/Up flags last one frame.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        private static readonly List<Action> pending = new List<Action>();
        private static Vector3 mouse, lastMouse, pendingMouse;
        private static string typed = "", pendingText = "";
        private static float wheel, pendingWheel;
        private static bool reset;

        /// <summary>While Screen.lockCursor holds, the cursor stands in the middle of the screen; the mouse axes still move.</summary>
        public static Vector3 mousePosition { get { return Screen.lockCursor ? new Vector3(Screen.width / 2, Screen.height / 2, 0) : mouse; } }
        public static string inputString { get { return reset ? "" : typed; } }
        public static bool anyKey { get { return !reset && held.Count > 0; } }
        public static bool anyKeyDown { get { return !reset && down.Count > 0; } }

        public static bool GetKey(KeyCode key) { return !reset && held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return !reset && down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !reset && up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        /// <summary>Keys held this frame and pressed this frame, for the GUI's key events.</summary>
        internal static IEnumerable<KeyCode> keysDown { get { return reset ? Enumerable.Empty<KeyCode>() : down; } }

        /// <summary>The mouse axes move with the mouse (a tenth of its pixels), the wheel a tenth a notch (positive up);
        /// the arrow keys give Horizontal and Vertical.</summary>
        public static float GetAxis(string axis)
        {
            if (reset) return 0f;
            switch (axis)
            {
                case "Mouse X": return (mouse.x - lastMouse.x) * 0.1f;
                case "Mouse Y": return (mouse.y - lastMouse.y) * 0.1f;
                case "Mouse ScrollWheel": return -wheel * 0.1f;
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                // An axis name not listed gives 0 here; Unity throws an ArgumentException for an
                // axis that is not set up.
                default: return 0f;
            }
        }
        /// <summary>
        /// GetAxis is unsmoothed here, so both match; in Unity GetAxis of a key axis ramps toward
        /// its value over frames while GetAxisRaw jumps.
        /// </summary>
        public static float GetAxisRaw(string axis) { return GetAxis(axis); }
        /// <summary>Blanks this frame's input; what is held counts as released, and letting it go gives no Up.</summary>
        public static void ResetInputAxes() { reset = true; held.Clear(); }

        private static KeyCode KeyFromName(string name)
        {
            if (name.Length == 1 && char.IsLetterOrDigit(name[0])) return char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : KeyCode.A + (char.ToLower(name[0]) - 'a');
            // Any other name must be a KeyCode member with its spaces dropped ('left shift' gives
            // LeftShift); Unity key names such as 'up' or '[1]' name no member and make Enum.Parse
            // throw here, where Unity accepts them.
            return (KeyCode)Enum.Parse(typeof(KeyCode), name.Replace(" ", ""), true);
        }

        // The host's side: each takes effect at the start of the next frame.
        public static void SetMousePosition(float x, float y) { pendingMouse = new Vector3(x, y, 0); }
        /// <summary>A pressed Backspace also types '\b', as the engine's inputString has it.</summary>
        public static void PressKey(KeyCode key)
        {
            pending.Add(() => { if (held.Add(key)) down.Add(key); });
            if (key == KeyCode.Backspace) pendingText += "\b";
        }
        public static void ReleaseKey(KeyCode key) { pending.Add(() => { if (held.Remove(key)) up.Add(key); }); }
        public static void PressMouse(int button) { PressKey(KeyCode.Mouse0 + button); }
        public static void ReleaseMouse(int button) { ReleaseKey(KeyCode.Mouse0 + button); }
        public static void TypeText(string text) { pendingText += text; }
        /// <summary>Turns the wheel for the next frame: notches down, negative up.</summary>
        public static void ScrollWheel(float notches) { pendingWheel = notches; }

        internal static void BeginFrame()
        {
            lastMouse = mouse;
            mouse = pendingMouse;
            wheel = pendingWheel;
            pendingWheel = 0;
            foreach (Action a in pending) a();
            pending.Clear();
            typed = pendingText;
            pendingText = "";
        }
        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            typed = "";
            reset = false;
        }
        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); pending.Clear();
            mouse = lastMouse = pendingMouse = Vector3.zero;
            wheel = pendingWheel = 0;
            Screen.lockCursor = false;
            typed = pendingText = "";
            reset = false;
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
        public static bool fullScreen = true;
        public static bool lockCursor;
        public static bool showCursor = true;
        public static Resolution[] resolutions =
        {
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1280, height = 1024, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        /// <summary>
        /// Takes effect at once and the refresh rate is ignored; Unity switches only when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) { SetResolution(w, h, full); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        internal static readonly List<LogCallback> logCallbacks = new List<LogCallback>();

        /// <summary>Set when the game asks to quit; the host stops on it.</summary>
        public static bool quitRequested;
        public static bool runInBackground;
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        /// <summary>The game's data folder: the working folder here.</summary>
        public static string dataPath { get { return System.IO.Directory.GetCurrentDirectory(); } }
        public static void Quit() { quitRequested = true; }
        public static void RegisterLogCallback(LogCallback handler)
        {
            logCallbacks.Clear();
            if (handler != null) logCallbacks.Add(handler);
        }
        /// <summary>There is no renderer, so no picture is taken.</summary>
        public static void CaptureScreenshot(string filename) { }
        public static void CaptureScreenshot(string filename, int superSize) { }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, RightApple = 309, RightCommand = 309, LeftApple = 310, LeftCommand = 310, LeftWindows = 311, RightWindows = 312,
        AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }
}
