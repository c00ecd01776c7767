using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DallaVo.AssetManagement
{
    /// <summary>
    /// Loads scenes additively through the engine and hands them out as IScene.
    /// </summary>
    public class SceneManager : Manager
    {
        public interface IScene : DallaVo.SceneManager.IScene
        {
        }

        public interface ISceneLoadHandle : IHandle
        {
        }

        /// <summary>
        /// Loads the scene next to those already loaded. The completion action gets the scene, or null when no scene
        /// of that name exists. A load cancelled before it finishes unloads the scene and does not complete.
        /// </summary>
        public ISceneLoadHandle LoadSceneAdditive(string sceneName, Action<IScene> completionAction, object state)
        {
            var handle = new SceneLoadHandle();
            var operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            if (operation == null)
            {
                handle.finished = true;
                completionAction?.Invoke(null);
                return handle;
            }

            Action<AsyncOperation> loaded = unused =>
            {
                if (handle.finished)
                {
                    return;
                }

                handle.finished = true;
                var scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName);
                var found = !string.IsNullOrEmpty(scene.name);
                if (handle.cancelled)
                {
                    if (found)
                    {
                        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene);
                    }

                    return;
                }

                completionAction?.Invoke(found ? new LoadedScene(scene) : null);
            };

            operation.completed += loaded;
            if (operation.isDone)
            {
                loaded(operation);
            }

            return handle;
        }

        /// <summary>
        /// Unloads a scene loaded here.
        /// </summary>
        public void UnloadScene(DallaVo.SceneManager.IScene scene)
        {
            UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene.Scene);
        }

        private class SceneLoadHandle : ISceneLoadHandle
        {
            public bool finished, cancelled;

            public bool Cancel()
            {
                if (finished || cancelled)
                {
                    return false;
                }

                cancelled = true;
                return true;
            }
        }

        private class LoadedScene : IScene
        {
            public LoadedScene(Scene scene)
            {
                Scene = scene;
            }

            public Scene Scene { get; }

            public T FindComponent<T>() where T : Component
            {
                foreach (var root in Scene.GetRootGameObjects())
                {
                    var components = root.GetComponentsInChildren<T>(true);
                    if (components.Length > 0)
                    {
                        return components[0];
                    }
                }

                return null;
            }
        }
    }
}
