// Stand-in for the Unity engine: the player loop and life cycle, driven by the host and tests through EngineHost.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives the engine: configuration, registries, one frame per Step, input and application events.
    /// Frame order: NextFrame actions, input latch, Start, Update, coroutines, EngineUpdate, LateUpdate.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>
        /// Each Step advances the clock by exactly this fixed time, whereas Unity's frame time
        /// follows the real frame rate.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        internal static int screenWidth = 1080;
        internal static int screenHeight = 1920;
        internal static string dataFolder;
        /// <summary>Live components other than Transforms, in creation order.</summary>
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly List<Component> startQueue = new List<Component>();
        private static List<Action> nextFrame = new List<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Configure(int screenWidth, int screenHeight, string dataFolder, string[] layerNames)
        {
            EngineHost.screenWidth = screenWidth;
            EngineHost.screenHeight = screenHeight;
            EngineHost.dataFolder = dataFolder;
            LayerMask.LayerNames = layerNames ?? new string[0];
            PlayerPrefs.Load();
        }

        /// <summary>The screen's safe area in pixels from the bottom left (a notch); null for the whole screen.</summary>
        public static Rect? SafeArea { get; set; }

        public static string ResourcesFolder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>Destroys every object (without calling scripts) and clears all engine state.</summary>
        public static void Reset()
        {
            foreach (var root in roots.ToArray())
            {
                Destroy(root, false);
            }
            components.Clear();
            startQueue.Clear();
            nextFrame.Clear();
            prefabs.Clear();
            Coroutine.running.Clear();
            Resources.cache.Clear();
            SceneManager.Reset();
            Time.Reset();
            Input.Reset();
            OpenedUrls.Clear();
            Log.Clear();
            AudioListener.volume = 1f;
            SafeArea = null;
            FrameCount = 0;
            PlayerPrefs.Load();
        }

        public static void RegisterScene(string sceneName, Action build) => SceneManager.builders[sceneName] = build;

        public static void RegisterPrefab(string resourcePath, GameObject prefab) => prefabs[resourcePath] = prefab;

        public static void Step()
        {
            FrameCount++;
            Time.Advance();
            var actions = nextFrame;
            nextFrame = new List<Action>();
            foreach (var action in actions)
            {
                Guard(action);
            }
            Input.Latch();
            for (int i = 0; i < startQueue.Count; i++)
            {
                var component = startQueue[i];
                if (!component.started && component.IsRunning)
                {
                    component.started = true;
                    if (Call(component, "Start") is System.Collections.IEnumerator routine)
                    {
                        ((MonoBehaviour)component).StartCoroutine(routine);
                    }
                }
            }
            startQueue.RemoveAll(component => component.started || component.destroyed);
            foreach (var component in components.ToArray())
            {
                if (component.started && component.IsRunning)
                {
                    Call(component, "Update");
                }
            }
            Coroutine.RunAll();
            foreach (var component in components.ToArray())
            {
                if (component.IsRunning)
                {
                    Guard(component.EngineUpdate);
                }
            }
            foreach (var component in components.ToArray())
            {
                if (component.started && component.IsRunning)
                {
                    Call(component, "LateUpdate");
                }
            }
            components.RemoveAll(component => component.destroyed);
        }

        public static void Run(float seconds)
        {
            for (int frames = (int)Math.Ceiling(seconds / FrameTime - 0.001); frames > 0; frames--)
            {
                Step();
            }
        }

        /// <summary>The button is down during the next frame only.</summary>
        public static void MouseButtonDown(int button) => Input.pendingButtons.Add(button);

        /// <summary>A Unity key name ("s", "escape", "up"...), down during the next frame only.</summary>
        public static void KeyDown(string keyName) => Input.pendingKeys.Add(keyName.ToLowerInvariant());

        public static void ApplicationPause(bool paused) => SendToAll("OnApplicationPause", paused);

        /// <summary>OnApplicationQuit on every active behaviour, then PlayerPrefs are saved, as Unity does.</summary>
        public static void Quit()
        {
            SendToAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void NextFrame(Action action) => nextFrame.Add(action);

        public static IEnumerable<T> FindAll<T>(bool includeInactive = false) where T : Component
        {
            var found = new List<T>();
            foreach (var root in roots.ToArray())
            {
                root.Collect(found, includeInactive);
            }
            return found;
        }

        public static IEnumerable<GameObject> RootObjects => roots.ToArray();

        public static List<string> OpenedUrls { get; } = new List<string>();

        public static List<string> Log { get; } = new List<string>();

        public static int FrameCount { get; private set; }

        internal static void Register(Component component)
        {
            components.Add(component);
            if (component is MonoBehaviour)
            {
                startQueue.Add(component);
            }
        }

        /// <summary>Awake (once) and OnEnable for a component whose object is active in the hierarchy.</summary>
        internal static void Wake(Component component)
        {
            if (component.destroyed || component.go is null || !component.go.activeH)
            {
                return;
            }
            if (!component.awoken)
            {
                component.awoken = true;
                Call(component, "Awake");
            }
            if (component.IsRunning && component is Behaviour && !component.enableSent)
            {
                component.enableSent = true;
                Call(component, "OnEnable");
            }
        }

        internal static void Sleep(Component component)
        {
            if (component.enableSent)
            {
                component.enableSent = false;
                Call(component, "OnDisable");
            }
        }

        /// <summary>Recomputes activeInHierarchy below go and sends the life cycle messages of the change.</summary>
        internal static void Refresh(GameObject go)
        {
            var parent = go.transformValue.parentT;
            bool active = go.activeSelfValue && !go.destroyed && (parent is null || parent.go.activeH);
            if (active == go.activeH)
            {
                return;
            }
            go.activeH = active;
            foreach (var component in go.components.ToArray())
            {
                if (active)
                {
                    Wake(component);
                }
                else
                {
                    Sleep(component);
                    Coroutine.StopAll(component);
                }
            }
            foreach (var child in go.transformValue.children.ToArray())
            {
                Refresh(child.go);
            }
        }

        /// <summary>Destroys at once: OnDisable and OnDestroy (when runScripts), then the object counts as null.</summary>
        internal static void Destroy(GameObject go, bool runScripts)
        {
            // Unity's Object.Destroy takes effect only after the current Update loop, but here
            // OnDisable and OnDestroy run and the whole tree is marked destroyed and unlinked from
            // its parent or the root list at once. Code later in the same frame therefore already
            // finds the object null. The components list itself is pruned only at the end of Step.
            if (go is null || go.destroyed)
            {
                return;
            }
            var parent = go.transformValue.parentT;
            DestroyTree(go, runScripts);
            if (parent is null)
            {
                roots.Remove(go);
            }
            else
            {
                parent.children.Remove(go.transformValue);
            }
        }

        private static void DestroyTree(GameObject go, bool runScripts)
        {
            foreach (var child in go.transformValue.children.ToArray())
            {
                DestroyTree(child.go, runScripts);
            }
            foreach (var component in go.components.ToArray())
            {
                DestroyComponent(component, runScripts);
            }
            go.destroyed = true;
            go.activeH = false;
        }

        private static void DestroyComponent(Component component, bool runScripts)
        {
            Coroutine.StopAll(component);
            if (runScripts)
            {
                Sleep(component);
                if (component.awoken)
                {
                    Call(component, "OnDestroy");
                }
            }
            component.destroyed = true;
        }

        private static void SendToAll(string methodName, object value)
        {
            foreach (var component in components.ToArray())
            {
                if (component is MonoBehaviour && component.IsRunning)
                {
                    Call(component, methodName, value);
                }
            }
        }

        /// <summary>
        /// Calls a message method (any visibility, declared on the type or a base, no or one parameter) if the type
        /// has it; exceptions are logged as Unity does. Returns the method's result.
        /// </summary>
        internal static object Call(object target, string methodName, object value = null)
        {
            var type = target.GetType();
            if (!methods.TryGetValue((type, methodName), out var method))
            {
                for (var declaring = type; method is null && declaring is not null; declaring = declaring.BaseType)
                {
                    foreach (var candidate in declaring.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (candidate.Name == methodName && candidate.GetParameters().Length <= 1 && !candidate.ContainsGenericParameters)
                        {
                            method = candidate;
                            break;
                        }
                    }
                }
                methods[(type, methodName)] = method;
            }
            if (method is null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException exception)
            {
                LogException(exception.InnerException ?? exception);
            }
            catch (ArgumentException exception)
            {
                LogException(exception);
            }
            return null;
        }

        internal static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                LogException(exception);
            }
        }

        internal static void LogException(Exception exception)
        {
            Log.Add($"Exception: {exception.GetType().Name}: {exception.Message}");
            Console.Error.WriteLine(exception);
        }
    }
}
