// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes built by the host's registered builders).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Additive = 1,
    }

    /// <summary>A loaded (or loading) scene; the default value is not valid.</summary>
    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public bool IsValid() => data is not null && SceneManager.scenes.Contains(data);

        public GameObject[] GetRootGameObjects()
        {
            var rootObjects = new List<GameObject>();
            foreach (var root in EngineHost.roots)
            {
                if (data is not null && root.sceneData == data)
                {
                    rootObjects.Add(root);
                }
            }
            return rootObjects.ToArray();
        }
    }

    internal sealed class SceneData
    {
        internal string name;
        internal bool unloading;
    }

    /// <summary>
    /// Loads run the builder the host registered for the name on the next frame (no builder: an empty scene);
    /// objects created meanwhile belong to that scene. Objects created outside a build belong to "boot".
    /// </summary>
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        private static SceneData boot;
        private static SceneData building;

        static SceneManager()
        {
            Reset();
        }

        internal static SceneData Current => building ?? boot;

        /// <summary>Every load is additive (the only mode the game uses).</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var data = new SceneData { name = sceneName };
            scenes.Add(data);
            var operation = new AsyncOperation();
            EngineHost.NextFrame(() =>
            {
                building = data;
                if (builders.TryGetValue(sceneName, out var build))
                {
                    EngineHost.Guard(build);
                }
                building = null;
                operation.Complete();
            });
            return operation;
        }

        public static Scene GetSceneByName(string name) => new Scene(scenes.FindLast(scene => scene.name == name));

        /// <summary>Destroys the scene's objects on the next frame; null for a scene not loaded.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || scene.data.unloading)
            {
                return null;
            }
            scene.data.unloading = true;
            var operation = new AsyncOperation();
            EngineHost.NextFrame(() =>
            {
                foreach (var root in scene.GetRootGameObjects())
                {
                    Object.Destroy(root);
                }
                scenes.Remove(scene.data);
                operation.Complete();
            });
            return operation;
        }

        internal static void Reset()
        {
            builders.Clear();
            scenes.Clear();
            boot = new SceneData { name = "boot" };
            scenes.Add(boot);
            building = null;
        }
    }
}
