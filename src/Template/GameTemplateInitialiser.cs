using DallaVo.LocalNotifications;
using DallaVo.Utilities;

namespace Template
{
    /// <summary>
    /// Starts a game built on TemplateGameManager: acquires the template's menus, store and device
    /// services, loads the game scene, then opens the main menu.
    /// </summary>
    public class GameTemplateInitialiser : TemplateInitialiser
    {
        public KeyboardManager KeyboardManager => GetManager<KeyboardManager>();
        public TemplateStoreManager StoreManager => GetManager<TemplateStoreManager>();
        public ScreenCaptureManager ScreenCaptureManager => GetManager<ScreenCaptureManager>();
        public TemplateUiManager UiManager => GetManager<TemplateUiManager>();
        public LocalNotificationManager LocalNotificationManager => GetManager<LocalNotificationManager>();

        protected override void AcquireManagers()
        {
            base.AcquireManagers();

            AcquireManager<TemplateUiManager>();
            AcquireManager<TemplateStoreManager>();
            AcquireManager<TemplateIapManager>();
            AcquireManager<Game.GameExperimentManager>();
            AcquireManager<KeyboardManager>();
            AcquireManager<LocalNotificationManager>();
            AcquireManager<ScreenCaptureManager>();
        }

        /// <summary>
        /// The main menu is opened before OnAssetLoadingComplete, so a consent panel shown then
        /// replaces it until closed.
        /// </summary>
        protected override void OnStartup()
        {
            base.OnStartup();

            var gameManager = GetManager<TemplateGameManager>();
            LoadGame(gameManager, () => gameManager.Startup(null));
        }
    }
}
