using System;
using DallaVo;
using DallaVo.AssetManagement;
using DallaVo.SceneManager;
using DallaVo.Utilities.Adverts;

namespace Template
{
    /// <summary>
    /// Base of the template game managers: the managers and settings they share, fetched from the
    /// initialiser, and the asset loading hooks the initialiser calls.
    /// </summary>
    public abstract class BaseTemplateGameManager : Manager
    {
        public enum GdprMode
        {
            None,
            AgeConfirm,
            BasicWelcome,
            BasicConfirm,
            Welcome,
            Confirm,
            Settings,
            Information,
            Access,
        }

        protected TemplateInitialiser TemplateInitialiser => (TemplateInitialiser)Initialiser;
        public AdvertManager AdvertManager => Initialiser.GetManager<AdvertManager>();
        public TemplateAnalyticsManager AnalyticsManager => Initialiser.GetManager<TemplateAnalyticsManager>();
        public TemplateExperimentManager ExperimentManager => Initialiser.GetManager<TemplateExperimentManager>();
        public TemplateIapManager IapManager => Initialiser.GetManager<TemplateIapManager>();
        public DallaVo.DataManagement.DataManager DataManager => Initialiser.GetManager<DallaVo.DataManagement.DataManager>();
        public RuntimeConfiguration RuntimeConfiguration => TemplateInitialiser.RuntimeConfiguration;

        /// <summary>
        /// Whether consent rules apply to this player, as the advert network reports.
        /// </summary>
        public bool GdprApplicable => AdvertManager.GdprApplicable;

        protected bool NoAdsMode => IapManager.NoAdsPurchased;
        protected bool AdsDisabledMode => ExperimentManager.AdsDisabled.Value;
        protected bool AdsBannersDisabledMode => ExperimentManager.AdsBannersDisabled.Value;

        public virtual bool AdvertsSupported => AdvertManager.Available;

        /// <summary>
        /// False when adverts are not supported. Otherwise the action runs once the advert manager
        /// has activated (at once if it already has).
        /// </summary>
        protected bool InitialiseAdvertManager(Action initialisedAction = null)
        {
            if (!AdvertsSupported)
            {
                return false;
            }

            if (initialisedAction != null)
            {
                AdvertManager.RegisterActivatedAction(initialisedAction);
            }

            return true;
        }

        /// <summary>
        /// Called before the game scene loads; loads added to the group delay OnAssetLoadingComplete.
        /// </summary>
        public virtual void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
        {
        }

        public virtual void OnAssetSceneLoaded(IScene scene, AssetManager.IHandle parentHandle)
        {
        }

        /// <summary>
        /// Called once the game scene and every load of the group have finished.
        /// </summary>
        public virtual void OnAssetLoadingComplete(IScene scene)
        {
        }
    }
}
