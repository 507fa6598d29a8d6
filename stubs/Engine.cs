// Stand-in for UnityEngine's Time, Input, KeyCode, Application, Debug, Resources, TextAsset and
// JsonUtility. Input comes from the host (EngineHost) and lasts one frame.
using System;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode { None, Escape }

    public static class Input
    {
        /// <summary>
        /// Only the scroll wheel axis is read; any other name gives 0, where Unity throws for an
        /// axis not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? EngineHost.scroll : 0f;
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
    }

    public static class Application
    {
        public static string version { get; internal set; } = "";

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.dataPath);
                return EngineHost.dataPath;
            }
        }

        public static void Quit() => EngineHost.Quit();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    // Reads the files that the game's Resources folder copies beside the program.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            // A missing folder throws here, where Unity gives null; only TextAsset loads.
            foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                if (typeof(T).IsAssignableFrom(typeof(TextAsset))) return (T)(Object)new TextAsset(File.ReadAllText(file));
            return null;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }
}
