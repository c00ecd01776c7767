/*
 * Extends the base UI manager with panels that receive the template game manager. Each Load
 * overload passes the base Load a callback that calls the panel's Setup with recycled set to
 * false. The data-carrying overload also forwards its panel data and its finalise action. Shutting
 * a panel down calls OnClose(false) before the base shutdown.
 */
using System;
using DallaVo;
using DallaVo.AssetManagement;
using DallaVo.SceneManager;
using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// Ui manager of the template: its panels are set up by the game manager's load and closed with OnClose.
    /// </summary>
    public class TemplateUiManager : UiManager
    {
        public interface IPanelData
        {
        }

        /// <summary>
        /// Hides the base Panel type by name, so Panel within this class and its subclasses means
        /// this one.
        /// </summary>
        public new class Panel : UiManager.Panel
        {
            protected Panel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
            }

            public virtual void OnClose(bool recycle)
            {
            }

            public virtual void Setup(bool recycled, TemplateGameManager gameManager)
            {
            }

            public override void OnShutdown()
            {
                OnClose(false);
                base.OnShutdown();
            }
        }

        public class Panel<TPanelData> : Panel where TPanelData : IPanelData
        {
            protected Panel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
            }

            /// <summary>
            /// Load with data calls only this overload, never the two-argument Setup.
            /// </summary>
            public virtual void Setup(bool recycled, TemplateGameManager gameManager, TPanelData data)
            {
            }
        }

        public void Load<TPanel>(string sceneName, TemplateGameManager gameManager, IAsynchronousOperation<TPanel> asynchronousOperation,
            AssetManager.IHandle parentHandle) where TPanel : Panel
        {
            // This overload passes no finalise action.
            Load(sceneName, asynchronousOperation, parentHandle, null, panel => panel.Setup(false, gameManager));
        }

        public void Load<TPanel, TPanelData>(string sceneName, TemplateGameManager gameManager, TPanelData data,
            IAsynchronousOperation<TPanel> asynchronousOperation, AssetManager.IHandle parentHandle, Action finaliseAction)
            where TPanel : Panel<TPanelData>
            where TPanelData : IPanelData
        {
            Load(sceneName, asynchronousOperation, parentHandle, finaliseAction, panel => panel.Setup(false, gameManager, data));
        }
    }
}
