/*
 * Collects debug lines and messages from any caller under one lock and shows them on the main
 * thread. Update moves queued messages into the GUI text log, and OnPostRender draws queued lines
 * in world space through the main camera. Because vsdebug is constant false, Line and Debug return
 * at once and Awake registers no log callback; only the line material is built.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Timber_and_Stone
{
    class VSDebug : MonoBehaviour
    {
        public static readonly bool vsdebug = false;
        /// <summary>
        /// SLine reads this cached value to stamp expiry, so its stamps can lag by up to one frame.
        /// </summary>
        private static float unityTime;
        private static object sync = new object();

        private static Queue<SLine> lines = new Queue<SLine>();
        private static Queue<string> messages = new Queue<string>();

        private Material mat;

        public static void Line(Vector3i p1, Vector3i p2)
        {
            if (!vsdebug) return;

            lock(sync)
            lines.Enqueue(new SLine(p1, p2, 1f));
        }

        public static void Debug(string message)
        {
            if (!vsdebug) return;

            lock(sync)
            messages.Enqueue(message);
        }

        void Awake()
        {
            if (vsdebug)
            {
                // Register a log callback to write out all our errors and warnings.
                Application.RegisterLogCallback(HandleLog);
            }

            mat = new Material(
                "\r\n" +
                "Shader \"Lines/Colored Blended\"\r\n" +
                "{\r\n" +
                "\tSubShader {\r\n" +
                "\t\tPass\r\n" +
                "\t\t{\r\n" +
                "\t\t\tBlend SrcAlpha OneMinusSrcAlpha\r\n" +
                "\t\t\tZWrite Off\r\n" +
                "\t\t\tCull Off\r\n" +
                "\t\t\tFog { Mode Off }\r\n" +
                "\t\t\tBindChannels\r\n" +
                "\t\t\t{\r\n" +
                "\t\t\t\tBind \"vertex\",vertex\r\n" +
                "\t\t\t\tBind \"color\", color\r\n" +
                "\t\t\t}\r\n" +
                "\t\t}\r\n" +
                "\t}\r\n" +
                "}");
        }

        void Update()
        {
            unityTime = Time.time;

            lock (sync)
            {
                // Counts down from the size at entry, so it drains exactly the messages queued
                // before the loop began.
                for (int i = messages.Count; i > 0; --i) AManager<GUIManager>.getInstance().AddTextLine(messages.Dequeue());
            }
        }

        void OnPostRender()
        {
            Color c1 = new Color(0.3f, 0.3f, 0.3f, 0.9f);
            Color c2 = new Color(0.6f, 0.6f, 0.6f, 0.9f);

            lock (sync)
            {
                while (lines.Count > 0 && lines.Peek().time < Time.time) lines.Dequeue();

                GL.PushMatrix();
                GL.LoadIdentity();
                // Loads the main camera's projection and view so each line's world-space points
                // land where the scene shows them.
                GL.LoadProjectionMatrix(Camera.main.projectionMatrix);
                GL.MultMatrix(Camera.main.worldToCameraMatrix);

                mat.SetPass(0);

                GL.Begin(GL.LINES);
                foreach (var line in lines)
                {
                    // Each line shades from the darker c1 at p1 to the lighter c2 at p2.
                    GL.Color(c1);
                    GL.Vertex(line.p1);
                    GL.Color(c2);
                    GL.Vertex(line.p2);
                }
                GL.End();

                GL.PopMatrix();
            }
        }

        /// <summary>
        /// Logs messages from the game into the debug console.
        /// </summary>
        void HandleLog(string logString, string stackTrace, LogType type)
        {
            // Plain logs are dropped. Warnings, errors and other types get a header line, then
            // each stack-trace line indented by two spaces.
            if (type == LogType.Log) return; //Ignore log for now
            AManager<GUIManager>.getInstance().AddTextLine(type.ToString() + ": " + logString);
            var backwards = stackTrace.Split('\n');
            foreach (var line in backwards)
            {
                AManager<GUIManager>.getInstance().AddTextLine("  " + line);
            }
        }

        private class SLine
        {
            public Vector3 p1;
            public Vector3 p2;
            public float time;

            public SLine(Vector3i p1, Vector3i p2, float time)
            {
                // Converts block coordinates to world space and lifts each end a hundredth of a
                // unit upward.
                this.p1 = Coordinate.FromBlock(p1).world + Vector3.up/100;
                this.p2 = Coordinate.FromBlock(p2).world + Vector3.up/100;
                this.time = VSDebug.unityTime + time;
            }
        }

    }
}
