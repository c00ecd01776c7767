using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DallaVo.AssetManagement;
using DallaVo.NotificationManagement;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Loads ui scenes as panels over their panel data, and keeps the open panels so that presses
    /// and typing reach the nodes of the panel showing them.
    /// </summary>
    public class UiManager : Manager
    {
        /// <summary>
        /// A loaded ui scene and its panel data.
        /// </summary>
        public class Panel : ManagedObject<UiManager>
        {
            private readonly Dictionary<Type, Action> stopListeners = new Dictionary<Type, Action>();

            protected Panel(DallaVo.SceneManager.IScene uiScene, UiDataStorage uiData)
            {
                UiScene = uiScene;
                Data = uiData;
            }

            public DallaVo.SceneManager.IScene UiScene { get; }
            public string SceneName { get; internal set; }
            public bool SceneActive { get; private set; } = true;

            /// <summary>
            /// The panel data the panel asked for with GetPanelData.
            /// </summary>
            public UiDataStorage Data { get; private set; }

            /// <summary>
            /// Shown while the scene is active and no root canvas of its data is disabled.
            /// </summary>
            public bool Visible => SceneActive && (Data == null || !Data.Nodes.Any(node => node.Value is UiDataStorageNodeCanvas canvas && canvas.disabled.Value));

            /// <summary>
            /// The scene holds no panel data (no ui scene is written), so the first call creates it.
            /// </summary>
            protected TPanelData GetPanelData<TPanelData>() where TPanelData : UiDataStorage
            {
                if (!(Data is TPanelData))
                {
                    Data = ScriptableObject.CreateInstance<TPanelData>();
                }

                return (TPanelData)Data;
            }

            public virtual void OnPause(bool paused)
            {
            }

            /// <summary>
            /// A shown panel covers the whole screen.
            /// </summary>
            public bool IsTouchOver(Vector2 position)
            {
                return Visible;
            }

            public void SceneSetActive(bool active)
            {
                SceneActive = active;
            }

            protected void Listen<TNotification>(object listener, Action<TNotification> action) where TNotification : INotification
            {
                Manager.Listen(listener, action);
                stopListeners[typeof(TNotification)] = () => Manager.StopListener<TNotification>(listener);
            }

            protected void StopListener<TNotification>(object listener) where TNotification : INotification
            {
                Manager.StopListener<TNotification>(listener);
                stopListeners.Remove(typeof(TNotification));
            }

            public override void OnShutdown()
            {
                // Listeners the panel left registered go with it.
                foreach (var stop in stopListeners.Values)
                {
                    stop();
                }
                stopListeners.Clear();

                base.OnShutdown();
            }
        }

        private int inputBlocks;

        public List<Panel> OpenPanels { get; } = new List<Panel>();

        public bool InputBlocked => inputBlocks > 0;

        private AssetManager AssetManager => Initialiser.GetManager<AssetManager>();

        public void Load<TPanel>(string sceneName, IAsynchronousOperation<TPanel> asynchronousOperation, AssetManager.IHandle parentHandle,
            Action finaliseAction, bool arg4, bool arg5) where TPanel : Panel
        {
            Load(sceneName, asynchronousOperation, parentHandle, finaliseAction, null);
        }

        /// <summary>
        /// Loads the scene under the parent handle, builds the panel (the operation's type) with the scene,
        /// runs setupAction and completes the operation; the asset manager then calls finaliseAction.
        /// </summary>
        protected void Load<TPanel>(string sceneName, IAsynchronousOperation<TPanel> asynchronousOperation, AssetManager.IHandle parentHandle,
            Action finaliseAction, Action<TPanel> setupAction) where TPanel : Panel
        {
            var sceneOperation = new DefaultAsynchronousOperation<AssetManagement.SceneManager.IScene>(scene =>
            {
                var panel = (TPanel)Activator.CreateInstance(typeof(TPanel), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new object[] { scene, null }, null);
                panel.SceneName = sceneName;

                RegisterManagedObject<UiManager, Panel>(panel);
                OpenPanels.Add(panel);

                setupAction?.Invoke(panel);
                asynchronousOperation.OnComplete(panel);
            });
            sceneOperation.failedAction = asynchronousOperation.OnFailed;
            sceneOperation.exceptionAction = asynchronousOperation.OnException;
            sceneOperation.cancelAction = asynchronousOperation.OnCancel;

            AssetManager.LoadAssetScene(sceneName, sceneOperation, parentHandle, finaliseAction);
        }

        /// <summary>
        /// Shuts the panel down and unloads its scene; its nodes no longer take presses.
        /// </summary>
        public void Close(Panel panel)
        {
            if (OpenPanels.Remove(panel))
            {
                ReleaseManagedObject(panel);
                AssetManager.SceneManager.UnloadScene(panel.UiScene);
            }
        }

        /// <summary>
        /// Adds a new element to the list, as the list's template row would be cloned on screen.
        /// </summary>
        public TNode CloneListElement<TNode>(Panel panel, UiDataStorageNodeList list, object arg2, bool arg3) where TNode : UiDataStorageNode
        {
            var element = Activator.CreateInstance<TNode>();
            list.Elements.Add(element);
            return element;
        }

        /// <summary>
        /// Presses go nowhere until every returned blocker is disposed.
        /// </summary>
        public IDisposable BlockInput()
        {
            inputBlocks++;
            return new InputBlocker(this);
        }

        /// <summary>
        /// The node of that field name and type in the newest shown panel, or null.
        /// </summary>
        public TNode FindNode<TNode>(string fieldName) where TNode : UiDataStorageNode
        {
            for (int i = OpenPanels.Count - 1; i >= 0; i--)
            {
                var panel = OpenPanels[i];
                if (panel.Visible && panel.Data != null)
                {
                    var node = panel.Data.Nodes.FirstOrDefault(pair => pair.Key == fieldName && pair.Value is TNode).Value;
                    if (node != null)
                    {
                        return (TNode)node;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Presses a button or switch of a shown panel, as a tap would; false when nothing took it.
        /// </summary>
        public bool Press(string fieldName)
        {
            var button = InputBlocked ? null : FindNode<UiDataStorageNodeButton>(fieldName);
            return button != null && button.Press();
        }

        /// <summary>
        /// Types text into an input field of a shown panel; false when there is none.
        /// </summary>
        public bool TypeText(string fieldName, string text)
        {
            var input = InputBlocked ? null : FindNode<UiDataStorageNodeInputField>(fieldName);
            input?.SetText(text);
            return input != null;
        }

        protected void OnApplicationPause(bool paused)
        {
            foreach (var panel in OpenPanels.ToList())
            {
                panel.OnPause(paused);
            }
        }

        private class InputBlocker : IDisposable
        {
            private UiManager manager;

            public InputBlocker(UiManager uiManager)
            {
                manager = uiManager;
            }

            public void Dispose()
            {
                if (manager != null)
                {
                    manager.inputBlocks--;
                    manager = null;
                }
            }
        }
    }
}
