using DallaVo.AssetManagement;
using DallaVo.SceneManager;
using Template;

namespace Game
{
    /// <summary>
    /// The zombie shooter's game manager: connects the template's start and stop to the
    /// GameController of the game scene.
    /// </summary>
    public class GameManager : TemplateGameManager
    {
        private GameController gameController;

        /// <summary>
        /// The game has no extra lives or assets of its own; the GameController resets itself.
        /// </summary>
        protected override void AddExtraLife()
        {
        }

        public override void ResetGame()
        {
        }

        protected override void LoadAssets(AssetManager.IHandle parentHandle)
        {
        }

        protected override void LoadAssetsAfterScene(IScene scene, AssetManager.IHandle parentHandle)
        {
        }

        protected override bool ContinueGameAllowed => true;

        /// <summary>
        /// Links the scene's GameController and EnemyControl to the template; the enemy pool is
        /// built here, once.
        /// </summary>
        protected override void SetupScene(IScene scene)
        {
            var controller = scene.FindComponent<GameController>();
            var enemyControl = scene.FindComponent<EnemyControl>();

            controller.SetGameManager(this);
            enemyControl.Initialise(Initialiser.GetManager<GameExperimentManager>());

            controller.OnGameOver += percentageCompleted =>
            {
                Score = controller.CurrentLevel + 1;
                StopGame(StopGameReason.Failed);
            };
            controller.OnLevelComplete += () => NextTurn(null);

            gameController = controller;
        }

        /// <summary>
        /// Every reason starts the current level; a start before SetupScene is ignored.
        /// </summary>
        protected override void StartGame(StartGameReason reason)
        {
            if (gameController != null)
            {
                gameController.StartGame();
            }
        }
    }
}
