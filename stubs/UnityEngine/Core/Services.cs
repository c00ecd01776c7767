// Stand-in for the Unity engine: runtime services (Time, Input, Screen, Application, PlayerPrefs, Resources).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Frame time: each EngineHost.Step lasts FrameTime seconds of real time and FrameTime * timeScale of game time.
    /// </summary>
    public static class Time
    {
        internal static double timeValue;
        private static double realTime;

        /// <summary>
        /// Every frame lasts exactly EngineHost.FrameTime, so deltaTime is constant, whereas Unity
        /// measures each real frame's duration.
        /// </summary>
        public static float deltaTime => EngineHost.FrameTime * timeScale;

        public static float unscaledDeltaTime => EngineHost.FrameTime;

        public static float time => (float)timeValue;

        /// <summary>
        /// Grows only by FrameTime per host step, not with the wall clock as Unity's does.
        /// </summary>
        public static float realtimeSinceStartup => (float)realTime;

        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            timeValue += deltaTime;
            realTime += EngineHost.FrameTime;
        }

        internal static void Reset()
        {
            timeValue = realTime = 0;
            timeScale = 1f;
        }
    }

    /// <summary>
    /// Input fed by EngineHost: a key or button given to the host is down during the next frame only.
    /// </summary>
    public static class Input
    {
        internal static HashSet<string> pendingKeys = new HashSet<string>();
        internal static HashSet<int> pendingButtons = new HashSet<int>();
        private static HashSet<string> keys = new HashSet<string>();
        private static HashSet<int> buttons = new HashSet<int>();

        public static bool GetKey(KeyCode key) => keys.Contains(KeyName(key));

        /// <summary>
        /// GetKey and GetKeyDown read the same one-frame set here, so a held key reads true for one
        /// frame only; in Unity GetKey stays true while the key is held and only GetKeyDown is
        /// limited to the first frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(KeyName(key));

        public static bool GetKeyDown(string name) => keys.Contains(name.ToLowerInvariant());

        public static bool GetMouseButtonDown(int button) => buttons.Contains(button);

        internal static void Latch()
        {
            buttons = pendingButtons;
            keys = pendingKeys;
            pendingButtons = new HashSet<int>();
            pendingKeys = new HashSet<string>();
        }

        internal static void Reset()
        {
            pendingKeys.Clear();
            pendingButtons.Clear();
            keys.Clear();
            buttons.Clear();
        }

        /// <summary>Unity's key name: "s", "escape", "up" for UpArrow...</summary>
        private static string KeyName(KeyCode key)
        {
            var name = key.ToString();
            return (name.EndsWith("Arrow") ? name.Substring(0, name.Length - 5) : name).ToLowerInvariant();
        }
    }

    public enum KeyCode
    {
        Escape = 27,
        S = 115,
        UpArrow = 273,
        DownArrow = 274,
    }

    public static class Screen
    {
        public static int width => EngineHost.screenWidth;

        public static int height => EngineHost.screenHeight;

        public static Rect safeArea => EngineHost.SafeArea ?? new Rect(0, 0, width, height);

        /// <summary>
        /// Inferred from the screen size and never LandscapeRight, unlike Unity, which reports the
        /// device's actual orientation.
        /// </summary>
        public static ScreenOrientation orientation => width > height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3,
        LandscapeRight = 4,
    }

    /// <summary>
    /// The game as an Android player build.
    /// </summary>
    public static class Application
    {
        /// <summary>
        /// Fixed values: this stub always reports an Android player build, whatever machine it runs
        /// on, while Unity reports the real platform.
        /// </summary>
        public static bool isEditor => false;

        public static RuntimePlatform platform => RuntimePlatform.Android;

        public static string identifier => "com.dallavo.zombieshooter";

        public static string productName => "Zombie Shooter";

        /// <summary>Recorded in EngineHost.OpenedUrls.</summary>
        public static void OpenURL(string url) => EngineHost.OpenedUrls.Add(url);
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
    }

    /// <summary>
    /// Values by key; Save writes them to PlayerPrefs.json in the host's data folder, loaded on Configure/Reset.
    /// </summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        private static string FilePath => EngineHost.dataFolder is null ? null : Path.Combine(EngineHost.dataFolder, "PlayerPrefs.json");

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out var value) && value is int found ? found : defaultValue;

        public static void SetInt(string key, int value) => values[key] = value;

        public static float GetFloat(string key, float defaultValue) => values.TryGetValue(key, out var value) && value is float found ? found : defaultValue;

        public static void SetFloat(string key, float value) => values[key] = value;

        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var value) && value is string found ? found : defaultValue;

        public static void SetString(string key, string value) => values[key] = value;

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static void Save()
        {
            if (FilePath is not null)
            {
                Directory.CreateDirectory(EngineHost.dataFolder);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }

        internal static void Load()
        {
            values.Clear();
            if (FilePath is null || !File.Exists(FilePath))
            {
                return;
            }
            foreach (var property in JObject.Parse(File.ReadAllText(FilePath)).Properties())
            {
                var token = property.Value;
                values[property.Name] = token.Type == JTokenType.Integer ? (int)token : token.Type == JTokenType.Float ? (float)token : (object)(string)token;
            }
        }
    }

    /// <summary>
    /// A prefab the host registered under the path, else the asset in ResourcesFolder/&lt;path&gt;.json
    /// (see Serializer.LoadAsset for the format). Loaded assets are cached by path; unknown paths give null.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>Loads at once; the request is done on the next frame.</summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            var request = new ResourceRequest { loaded = Load(path, typeof(T)) };
            EngineHost.NextFrame(request.Complete);
            return request;
        }

        internal static Object Load(string path, Type type)
        {
            if (EngineHost.prefabs.TryGetValue(path, out var prefab) && prefab)
            {
                return type.IsAssignableFrom(typeof(GameObject)) ? prefab : prefab.GetComponent(type);
            }
            if (!cache.TryGetValue(path, out var asset))
            {
                var file = Path.Combine(EngineHost.ResourcesFolder, path + ".json");
                if (!File.Exists(file))
                {
                    // Unity returns null silently for a missing resource; this stub also records
                    // the miss in the host log.
                    EngineHost.Log.Add($"Resources: nothing at '{path}'.");
                    return null;
                }
                try
                {
                    asset = Serializer.LoadAsset(path, JObject.Parse(File.ReadAllText(file)), type);
                }
                catch (Exception exception)
                {
                    EngineHost.LogException(exception);
                    cache.Remove(path);
                    return null;
                }
            }
            return type.IsInstanceOfType(asset) ? asset : null;
        }
    }
}
