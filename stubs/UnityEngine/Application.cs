// Stand-in for Unity's UnityEngine API (Application, Screen, GUI) for this project.
using System;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public static class Application
    {
        internal static NetworkReachability? reachabilityOverride;

        /// <summary>The stand-in cannot confirm the integrity of this build: the check is available and fails.</summary>
        public static bool genuineCheckAvailable { get { return true; } }
        public static bool genuine { get { return false; } }

        public static bool isPlaying { get { return true; } }
        public static bool runInBackground { get; set; }
        public static string loadedLevelName { get; internal set; } = "";

        public static RuntimePlatform platform
        {
            get
            {
                if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
                if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
                return RuntimePlatform.LinuxPlayer;
            }
        }

        /// <summary>The machine's real network state, unless a test sets a value (Runtime.Reset clears it).</summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                if (reachabilityOverride.HasValue) return reachabilityOverride.Value;
                return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
            }
            set { reachabilityOverride = value; }
        }

        /// <summary>Asks the host to stop after this frame.</summary>
        public static void Quit() { Runtime.QuitRequested = true; }

        /// <summary>Opens nothing; writes the address to the log.</summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        /// <summary>Applied at the end of the current frame (outside a frame: at the start of the next one).</summary>
        public static void LoadLevel(string name) { Runtime.RequestLoad(name); }

        public static AsyncOperation LoadLevelAsync(string levelName) { return Runtime.RequestLoadAsync(levelName); }
    }

    public static class Screen
    {
        public static int width { get; } = 960;
        public static int height { get; } = 640;
    }

    /// <summary>Immediate-mode GUI: draws nothing; buttons are never pressed.</summary>
    public static class GUI
    {
        public static void Box(Rect position, string text) { }
        public static bool Button(Rect position, string text) { return false; }
        public static void Label(Rect position, string text) { }
    }
}
