// The host: does the engine's part of starting the game. It builds the scene (Scene.Build) in a working
// folder and runs frames on a script of input read from a file or from standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string dir = "run";
            string scriptFile = null;
            int? seed = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--dir") dir = args[++i];
                else if (args[i] == "--seed") seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else scriptFile = args[i];
            }

            TextReader script = scriptFile == null ? Console.In : new StringReader(File.ReadAllText(scriptFile));
            Scene.PrepareFolder(Path.GetFullPath(dir), Scene.DefaultDataDir);
            if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
            Scene.Build(Scene.DefaultDataDir);

            var runner = new ScriptRunner(Console.Out);
            string line;
            while (!runner.quit && (line = script.ReadLine()) != null)
            {
                try
                {
                    runner.Run(line);
                }
                catch (FormatException)
                {
                    Console.Error.WriteLine("host: bad script line: " + line);
                    return 2;
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Runs the script commands of the host: frames, click, rclick, move, wheel, drag, key, type, screen, quit.
    /// GUI points have their origin at the top left of the screen, as the GUI's do; the engine's
    /// mouse has its origin at the bottom left.
    /// </summary>
    public class ScriptRunner
    {
        private readonly TextWriter output;
        public bool quit;

        public ScriptRunner(TextWriter output) { this.output = output; }

        public void Frames(int n)
        {
            for (int i = 0; i < n && !quit; i++)
            {
                EngineLoop.RunFrame();
                if (Application.quitRequested) quit = true;
            }
        }

        private static void MoveTo(float x, float y) { Input.SetMousePosition(x, Screen.height - y); }

        /// <summary>Move to (x, y) for a frame, as a hand does before it clicks; press for one frame, release in the next
        /// (where a GUI button fires, as the engine's do), and one frame more that draws what the click changed.</summary>
        public void Click(float x, float y, int button)
        {
            Move(x, y);
            Input.PressMouse(button);
            Frames(1);
            Input.ReleaseMouse(button);
            Frames(2);
        }

        /// <summary>Moves the mouse to (x, y) for a frame, with no button: the mouse axes give the move.</summary>
        public void Move(float x, float y)
        {
            MoveTo(x, y);
            Frames(1);
        }

        /// <summary>Turns the wheel N notches (negative up) with the mouse at (x, y), a key held with it when given,
        /// and one frame more that draws the result.</summary>
        public void Wheel(float x, float y, float notches, KeyCode held = KeyCode.None)
        {
            Move(x, y);
            if (held != KeyCode.None) Input.PressKey(held);
            Input.ScrollWheel(notches);
            Frames(1);
            if (held != KeyCode.None) Input.ReleaseKey(held);
            Frames(1);
        }

        public void Drag(float x1, float y1, float x2, float y2)
        {
            MoveTo(x1, y1);
            Input.PressMouse(0);
            Frames(1);
            const int steps = 5;
            for (int i = 1; i <= steps; i++)
            {
                MoveTo(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
                Frames(1);
            }
            Input.ReleaseMouse(0);
            Frames(1);
        }

        public void Key(KeyCode key)
        {
            Input.PressKey(key);
            Frames(1);
            Input.ReleaseKey(key);
            Frames(1);
        }

        public void Type(string text)
        {
            Input.TypeText(text);
            Frames(1);
        }

        public void Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            int space = line.IndexOf(' ');
            string command = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1);
            string[] a = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "frames": Frames(int.Parse(a[0], CultureInfo.InvariantCulture)); break;
                case "click": Click(F(a[0]), F(a[1]), 0); break;
                case "move": Move(F(a[0]), F(a[1])); break;
                case "rclick": Click(F(a[0]), F(a[1]), 1); break;
                case "wheel": Wheel(F(a[0]), F(a[1]), F(a[2]), a.Length > 3 ? K(a[3]) : KeyCode.None); break;
                case "drag": Drag(F(a[0]), F(a[1]), F(a[2]), F(a[3])); break;
                case "key": Key(K(a[0])); break;
                case "type": Type(rest); break;
                case "screen": output.WriteLine(GUI.ScreenText()); output.Flush(); break;
                case "quit": quit = true; break;
                default: throw new FormatException(command);
            }
        }

        private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
        private static KeyCode K(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }
    }
}
