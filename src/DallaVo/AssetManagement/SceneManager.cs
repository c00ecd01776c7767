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
        /// Loads the scene next to those already loaded (a scene the engine has no layout for loads empty); the
        /// completion action gets it. A load cancelled before it finishes unloads the scene and does not complete.
        /// </summary>
        public ISceneLoadHandle LoadSceneAdditive(string sceneName, Action<IScene> completionAction, object state)
        {
            var handle = new SceneLoadHandle();
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive).completed += unused =>
            {
                handle.finished = true;
                var scene = UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName);
                if (handle.cancelled)
                {
                    UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene);
                    return;
                }

                completionAction?.Invoke(new LoadedScene(scene));
            };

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
