using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// Starts a game built on StandaloneTemplateGameManager: the shared managers and a plain UI
    /// manager, without the template's menus and store.
    /// </summary>
    public class StandaloneTemplateInitialiser : TemplateInitialiser
    {
        public UiManager UiManager => GetManager<UiManager>();

        protected override void AcquireManagers()
        {
            base.AcquireManagers();

            AcquireManager<UiManager>();
            AcquireManager<TemplateExperimentManager>();
        }

        protected override void OnStartup()
        {
            base.OnStartup();

            var gameManager = GetManager<StandaloneTemplateGameManager>();
            LoadGame(gameManager, () => gameManager.Startup(() => { }));
        }
    }
}
