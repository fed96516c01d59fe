// Stand-in for the Unity engine: Debug (to standard output), PlayerPrefs (kept in a file), JsonUtility
// (through Newtonsoft.Json), Input (set by the start and the tests), Application and SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { LogError(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace); }
    }

    // Kept in a JSON file: the one that PLAYERPREFS_FILE names, else under the user's home as the
    // engine keeps it on Linux. Every change is written at once.
    public static class PlayerPrefs
    {
        static string loaded;
        static Dictionary<string, object> data;

        static Dictionary<string, object> Data
        {
            get
            {
                string path = FilePath;
                if (path != loaded)
                {
                    loaded = path;
                    data = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
                }
                return data;
            }
        }

        static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Game", "prefs.json");
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Data.TryGetValue(key, out object v) && v is long l ? (int)l : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void SetInt(string key, int value) { Data[key] = (long)value; Save(); }
        public static void SetString(string key, string value) { Data[key] = value; Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loaded ?? FilePath)));
            File.WriteAllText(loaded ?? FilePath, JsonConvert.SerializeObject(Data));
        }
    }

    // Like the engine's: the public and [SerializeField] fields, enums as numbers, no properties.
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver(), ObjectCreationHandling = ObjectCreationHandling.Replace };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint) { return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings); }
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
        public static void FromJsonOverwrite(string json, object objectToOverwrite) { JsonConvert.PopulateObject(json, objectToOverwrite, settings); }

        class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Serializer.Fields(objectType).Where(f => !typeof(Object).IsAssignableFrom(f.FieldType)).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only None and the letters exist in this stub, numbered upward from zero in declaration
        /// order; Unity's KeyCode has many more keys, and its letter values are not these numbers.
        /// </summary>
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    // Keys and the pointer, set through the stand-in-only calls Press, Hold, SetMouse and
    // SetMouseButton; a press reads as down on the next frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), nextDown = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown, mouseUp, nextMouseDown, nextMouseUp;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode key) { return held.Contains(key) || down.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        /// <summary>
        /// Only button 0 is tracked in this stub, so buttons 1 and 2 always read as not pressed,
        /// while Unity reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && (mouseHeld || mouseDown); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        public static void Press(KeyCode key) { nextDown.Add(key); }

        public static void Hold(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key)) nextDown.Add(key);
            if (!isDown) held.Remove(key);
        }

        public static void SetMouse(Vector3 position) { mousePosition = position; }

        public static void SetMouseButton(int button, bool isDown)
        {
            if (isDown && !mouseHeld) nextMouseDown = true;
            if (!isDown && mouseHeld) nextMouseUp = true;
            mouseHeld = isDown;
        }

        internal static void BeginFrame()
        {
            down.UnionWith(nextDown);
            nextDown.Clear();
            mouseDown = nextMouseDown;
            mouseUp = nextMouseUp;
            nextMouseDown = nextMouseUp = false;
        }

        internal static void EndFrame()
        {
            down.Clear();
            mouseDown = mouseUp = false;
        }

        internal static void Reset()
        {
            held.Clear();
            nextDown.Clear();
            EndFrame();
            mouseHeld = nextMouseDown = nextMouseUp = false;
            mousePosition = Vector3.zero;
        }
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android, LinuxPlayer }

    public static class Application
    {
        public static int targetFrameRate = -1;

        // The platform that UNITY_PLATFORM names (e.g. IPhonePlayer), else this machine's.
        public static RuntimePlatform platform
        {
            // Without UNITY_PLATFORM, or with a value that does not parse, this stub gives
            // LinuxPlayer whatever machine it runs on; Unity reports the platform the player
            // actually runs on.
            get { return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer; }
        }

        /// <summary>
        /// Nothing is opened in this stub; the URL is only written to standard output, whereas
        /// Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }

        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static string deviceModel { get { return "PC (" + RuntimeInformation.OSArchitecture + ")"; } }
    }
}
