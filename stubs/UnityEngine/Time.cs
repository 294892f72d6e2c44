// Stand-in for Unity's UnityEngine API (Time, Input, Debug) for this project. Time is driven by Runtime.Frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        static float mDeltaTime, mTimeScale = 1f;
        internal static bool inFixedUpdate;

        /// <summary>Scaled seconds of this frame (fixedDeltaTime inside FixedUpdate).</summary>
        public static float deltaTime { get { return inFixedUpdate ? fixedDeltaTime * (mTimeScale > 0f ? 1f : 0f) : mDeltaTime; } }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        /// <summary>Unscaled seconds since the start, counted by the frames the host runs.</summary>
        public static float realtimeSinceStartup { get; private set; }
        /// <summary>
        /// Always 0.02 seconds with no setter in this stub, unlike Unity, where 0.02 is only the
        /// default fixed step and scripts may set another.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return mTimeScale; }
            set { mTimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            realtimeSinceStartup += dt;
            mDeltaTime = dt * mTimeScale;
            time += mDeltaTime;
        }

        internal static void Clear()
        {
            mDeltaTime = 0f; unscaledDeltaTime = 0f; time = 0f; realtimeSinceStartup = 0f; frameCount = 0;
            mTimeScale = 1f; inFixedUpdate = false;
        }
    }

    /// <summary>Keys come from Runtime.PressKey: down during the next frame, up the frame after.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

        internal static void Press(KeyCode key) { pressed.Add(key); }

        internal static void NextFrame()
        {
            up.Clear();
            up.UnionWith(down);
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }

        internal static void Clear() { pressed.Clear(); down.Clear(); up.Clear(); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
    }

    /// <summary>Writes to standard output.</summary>
    public static class Debug
    {
        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
    }
}
