using System;
using DallaVo;
using DallaVo.AssetManagement;
using DallaVo.Execution;
using DallaVo.SceneManager;
using DallaVo.Utilities.Adverts;
using UnityEngine;

namespace Template
{
    /// <summary>
    /// Initialiser of the template games: loads the runtime configuration, acquires the managers
    /// every template game uses and loads the game scene for the game manager.
    /// </summary>
    public class TemplateInitialiser : Initialiser
    {
        /// <summary>
        /// Shown from launch until the game manager has finished loading; created when not set.
        /// </summary>
        [SerializeField] private GameObject logoSplash;

        public RuntimeConfiguration RuntimeConfiguration { get; private set; }
        public DebugManager DebugManager => GetManager<DebugManager>();

        protected override void AcquireManagers()
        {
            base.AcquireManagers();

            RuntimeConfiguration = Resources.Load<RuntimeConfiguration>(nameof(RuntimeConfiguration));

            if (logoSplash == null)
            {
                logoSplash = new GameObject("LogoSplash");
            }

            AcquireManager<DebugManager>();
            AcquireManager<ExecutionManager>();
            AcquireManager<DallaVo.AssetManagement.SceneManager>();
            AcquireManager<AssetManager>();
            AcquireManager<DallaVo.DataManagement.DataManager>();
            AcquireManager<AdvertManager>();
            AcquireManager<TemplateAnalyticsManager>();
        }

        public void UnloadLogoSplash()
        {
            logoSplash.SetActive(false);
        }

        /// <summary>
        /// Loads the game scene named in the runtime configuration inside a load group. The game
        /// manager adds its own loads to the group in OnLoadSceneAssets and OnAssetSceneLoaded; once
        /// every load has finished the loaded action runs, then OnAssetLoadingComplete.
        /// </summary>
        protected void LoadGame(BaseTemplateGameManager gameManager, Action loadedAction)
        {
            var assetManager = GetManager<AssetManager>();
            IScene gameScene = null;

            var group = assetManager.CreateAssetLoadGroup(new GroupOperation(), null, () =>
            {
                loadedAction();
                gameManager.OnAssetLoadingComplete(gameScene);
            });

            gameManager.OnLoadSceneAssets(group);

            var sceneOperation = new DefaultAsynchronousOperation<DallaVo.AssetManagement.SceneManager.IScene>(scene =>
            {
                gameScene = scene;
                gameManager.OnAssetSceneLoaded(scene, group);
            });

            assetManager.LoadAssetScene(RuntimeConfiguration.gameScene, sceneOperation, group);
        }

        /// <summary>
        /// The group reports through its finalise action, so its own completion has nothing to do.
        /// </summary>
        private class GroupOperation : IAsynchronousOperation
        {
            public void OnComplete()
            {
            }

            public void OnCancel()
            {
            }
        }
    }
}
