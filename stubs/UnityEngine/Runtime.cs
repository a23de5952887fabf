// Stand-in for the Unity engine's runtime services the scripts call: Time, Input, Application,
// PlayerPrefs, Resources, Random, Debug, Screen and TouchScreenKeyboard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, UpArrow, DownArrow, C, D }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> sPressed = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> sDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return sDown.Contains(key); }
    }

    public static class TouchScreenKeyboard
    {
        /// <summary>
        /// Always false here, unlike Unity, which reports whether the on-screen keyboard is
        /// showing.
        /// </summary>
        public static bool visible { get { return false; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 here, while Unity reports the real screen size.
        /// </summary>
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public static class Application
    {
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; }
        /// <summary>The device's network state; the start switches it.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath { get { return Folder("QUIZ_DATA_DIR", "data"); } }
        public static string streamingAssetsPath { get { return Folder("QUIZ_STREAMING_ASSETS", "StreamingAssets"); } }
        public static void Quit() { Engine.QuitRequested = true; }
        /// <summary>
        /// Only prints the URL, where Unity opens it in the system's browser.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("[OpenURL] " + url); }

        static string Folder(string setting, string fallback)
        {
            string path = Path.GetFullPath(Environment.GetEnvironmentVariable(setting) ?? fallback);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>Kept in a file under persistentDataPath, one "type key value" line each.</summary>
    public static class PlayerPrefs
    {
        internal static string sPath;
        static Dictionary<string, string> sValues = new Dictionary<string, string>();

        static Dictionary<string, string> Values()
        {
            string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");
            if (path != sPath)
            {
                sPath = path;
                sValues = new Dictionary<string, string>();
                if (File.Exists(path))
                    foreach (string line in File.ReadAllLines(path))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) sValues[line.Substring(0, tab)] = line.Substring(tab + 1);
                    }
            }
            return sValues;
        }

        static string Get(string key) { return Values().TryGetValue(key, out string v) ? v : null; }
        static void Set(string key, string value)
        {
            Values()[key] = value;
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in sValues) lines.Add(pair.Key + "\t" + pair.Value);
            // The whole file is rewritten on every set here, while Unity writes its prefs on Save
            // or when the application quits.
            File.WriteAllLines(sPath, lines);
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return int.TryParse(Get(key), out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key, float defaultValue)
        {
            return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : defaultValue;
        }
        public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
        public static string GetString(string key) { return Get(key) ?? string.Empty; }
        /// <summary>
        /// Line breaks become spaces here, unlike Unity, which keeps a string as given.
        /// </summary>
        public static void SetString(string key, string value) { Set(key, value.Replace('\n', ' ')); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> sAssets = new Dictionary<string, Object>();
        /// <summary>Not part of the engine's API: the start registers what the Resources folder would hold.</summary>
        public static void Register(string name, Object asset) { sAssets[name] = asset; }
        public static Object Load(string path) { return sAssets.TryGetValue(path, out Object asset) ? asset : null; }
    }

    /// <summary>Xorshift128: the same seed gives the same sequence in every process.</summary>
    public static class Random
    {
        static uint sX, sY, sZ, sW;
        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            sX = (uint)seed; sY = sX * 1812433253u + 1; sZ = sY * 1812433253u + 1; sW = sZ * 1812433253u + 1;
        }

        static uint Next()
        {
            uint t = sX ^ (sX << 11);
            sX = sY; sY = sZ; sZ = sW;
            sW = sW ^ (sW >> 19) ^ t ^ (t >> 8);
            return sW;
        }

        public static int Range(int min, int max) { return min >= max ? min : min + (int)(Next() % (uint)(max - min)); }
        public static float Range(float min, float max) { return min + (max - min) * (Next() / (float)uint.MaxValue); }
    }

    public static class Debug
    {
        public static void LogError(object message) { Console.WriteLine("[Error] " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("[Exception] " + exception); }
    }
}
