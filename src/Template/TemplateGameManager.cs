using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using DallaVo;
using DallaVo.AssetManagement;
using DallaVo.Helper;
using DallaVo.Utilities;
using DallaVo.Utilities.Adverts;
using DallaVo.Ui;
using DallaVo.SceneManager;
using DallaVo.NotificationManagement;
using DallaVo.Localisation;
using DallaVo.DeepLinking;
using DallaVo.LocalNotifications;

namespace Template
{
	public abstract class TemplateGameManager : BaseTemplateGameManager
	{
        public enum InterstitialPlacement
        {
            BeforeGame,
            AfterGame,
            BeforeAndAfterGame,
        }

		private const string NoAdsPurchaseKey = "no_ads_purchase_key";
		private const string GameManagerKey = "GameManager";
		private const string HighScoreKey = "HighScore";
		private const string TimeInMenuKey = "TimeInMenu";
		private const string PausedKey = "Paused";
		private const string LevelKey = "Level";
		private const string GamesPlayedKey = "NumberOfPlays";
        private const string DebugMarketingKey = "DebugMarketing";
		private const string SoundEnabledKey = "SoundEnabled";
        private const string MusicEnabledKey = "MusicEnabled";
        private const string SoundVolumeKey = "Volume";
        private const string HapticEnabledKey = "HapticEnabled";
        private const string PlayerNameKey = "PlayerName";
        private const string TotalInterstitialWatchedKey = "TotalInterstitialWatched";
        private const string TotalRewardedWatchedKey = "TotalRewardedWatched";
		private const string GdprAnalyticsKey = "GDPRAnalytics";
		private const string GdprAgeKey = "GDPRAge";
		private const string GdprAdsKey = "GDPRAds";
		private const string GdprConfirmedKey = "GDPR";

		private const string GameManagerHighScoreKey = GameManagerKey + "_" + HighScoreKey;
		private const string GameManagerLevelKey = GameManagerKey + "_" + LevelKey;
		private const string GameManagerGamesPlayedKey = GameManagerKey + "_" + GamesPlayedKey;
        private const string GameManagerTotalInterstitialWatchedKey = GameManagerKey + "_" + TotalInterstitialWatchedKey;
        private const string GameManagerTotalRewardedWatchedKey = GameManagerKey + "_" + TotalRewardedWatchedKey;
        private const string GameManagerDebugMarketingKey  = GameManagerKey + "_" + DebugMarketingKey;
        private const string GameManagerSoundEnabledKey = GameManagerKey + "_" + SoundEnabledKey;
        private const string GameManagerMusicEnabledKey = GameManagerKey + "_" + MusicEnabledKey;
        private const string GameManagerSoundVolumeKey = GameManagerKey + "_" + SoundVolumeKey;
        private const string GameManagerHapticEnabledKey = GameManagerKey + "_" + HapticEnabledKey;
        private const string GameManagerPlayerNameKey = GameManagerKey + "_" + PlayerNameKey;
		private const string GameManagerGdprAnalyticsKey = GameManagerKey + "_" + GdprAnalyticsKey;
		private const string GameManagerGdprAgeKey = GameManagerKey + "_" + GdprAgeKey;
		private const string GameManagerGdprAdsKey = GameManagerKey + "_" + GdprAdsKey;
		private const string GameManagerGdprCompletedKey = GameManagerKey + "_" + GdprConfirmedKey;

		private const string UiConfigurationName = "configuration/prefab_ui_configuration";

		private const float PausedDurationForAdvert = 20f;
		protected const InterstitialPlacement InterstitialDisplayPlacement = InterstitialPlacement.AfterGame;

		public const string BonusDescriptionKey = "Bonus_Description";

		private const float SleepThreshold = 60f;
		private const float MaximumAdvertWaitTime = 5.0f;

		private float enterMenuTime;
		private float startGameTime;
		private float gameDuration;
		private float continueOfferTime;

		private TemplateAnalyticsManager.ContinueReason continueReason;

		private bool updatedNadsScore;
		private DallaVo.Utilities.Adverts.BannerPosition currentBannerPosition;

        private bool bannerAdvertHidden;

        private int activePauseCount;
		private int inactivePauseCount;

		private bool autoStarting;

		private float pausedTime;
		private bool levelCompleted;

		private float sessionStartTime;
		private float sleepDuration;

		private bool restartGameReady;

        private bool soundMuted;

        private bool customAdvertShowing;

        private State gameState;

        private UiConfigurationDataStorageAsset cachedUiConfiguration;

		protected FirebaseInvitesController invitesController;

		private bool seenExtraLifeAdvert;

		protected abstract void AddExtraLife();

		protected abstract bool ContinueGameAllowed { get; }

		protected abstract void LoadAssets(AssetManager.IHandle parentHandle);

		protected abstract void LoadAssetsAfterScene(IScene scene, AssetManager.IHandle parentHandle);

		protected abstract void SetupScene(IScene scene);

		protected abstract void StartGame(StartGameReason reason);

		public abstract void ResetGame();

		public event Action<Dictionary<string, object>> GameCompleteAnalyticsEvent;

        private event Action OnClosedNadsPromotion;

		private string ScoreLeaderboardId
		{
			get
			{
				if (Application.platform == RuntimePlatform.IPhonePlayer)
				{
					return Application.identifier + ".score";
				}
				else if (Application.platform == RuntimePlatform.Android)
				{
					return RuntimeConfiguration.googleLeaderboardId;
				}

				return "";
			}
		}

        public int GameCount { get; private set; }
        public int GameCountSinceAdvert { get; private set; }

        protected float GameStartTime { get; private set; }
        protected float InterstitialShownTime { get; private set; }
        protected float RewardedShownTime { get; private set; }
        public DebugVideoMode DebugVideoModeValue { get; private set; }

		protected float AdvertShownTime
		{
			get
			{
				return Mathf.Max(InterstitialShownTime, RewardedShownTime);
			}
		}

        [DebugManager.Option("Marketing Mode")]
        public bool DebugMarketingMode
        {
            get { return PlayerPrefs.GetInt(GameManagerDebugMarketingKey, 0) != 0; }
            private set
            {
                PlayerPrefs.SetInt(GameManagerDebugMarketingKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        [DebugManager.Option("Promo Video Mode/Enable", DebugManager.OptionFlag.CloseWhenPressed)]
        protected bool EnableDebugVideoMode
        {
            get { return DebugVideoModeValue != DebugVideoMode.Inactive; }
            set
            {
                if (value)
                {
                    if (DebugVideoModeValue == DebugVideoMode.Inactive)
                        DebugVideoModeValue = DebugVideoMode.Active;
                }
                else
                {
                    ContinueDebugVideoMode = true;
                    DebugVideoModeValue = DebugVideoMode.Inactive;
                }
            }
        }

        [DebugManager.Option("Promo Video Mode/Continue", DebugManager.OptionFlag.CloseWhenPressed | DebugManager.OptionFlag.HideValue)]
        protected bool ContinueDebugVideoMode
        {
            set
            {
                if (DebugVideoModeValue == DebugVideoMode.Failed)
                {
                    LoadMainMenu(RecordState, false);
                    DebugVideoModeValue = DebugVideoMode.Inactive;
                }
            }
        }

		public virtual bool GdprBasicWelcome { get { return true; } }

		BaseTemplateGameManager.GdprMode GdprWelcomeMode { get { return GdprBasicWelcome ? BaseTemplateGameManager.GdprMode.BasicWelcome : BaseTemplateGameManager.GdprMode.Welcome; } }

		public bool GdprAgeConfirmed
		{
            get { return PlayerPrefs.GetInt(GameManagerGdprAgeKey, GdprBasicWelcome ? 1 : 0) != 0; }
            private set
            {
                PlayerPrefs.SetInt(GameManagerGdprAgeKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
		}

		public bool AcceptedAllGdpr { get { return AcceptedGdprAnalytics && AcceptedGdprAds; } }

		public bool AcceptedGdprAnalytics
		{
            get { return PlayerPrefs.GetInt(GameManagerGdprAnalyticsKey, GdprBasicWelcome ? 1 : 0) != 0; }
            private set
            {
                PlayerPrefs.SetInt(GameManagerGdprAnalyticsKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
		}

		public bool AcceptedGdprAds
		{
            get { return PlayerPrefs.GetInt(GameManagerGdprAdsKey, GdprBasicWelcome ? 1 : 0) != 0; }
            private set
            {
                PlayerPrefs.SetInt(GameManagerGdprAdsKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
		}

		public bool CompletedGdpr
		{
            get { return PlayerPrefs.GetInt(GameManagerGdprCompletedKey, 0) != 0; }
            private set
            {
                PlayerPrefs.SetInt(GameManagerGdprCompletedKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
		}

		public virtual bool SoundEnabled
		{
			get 
			{
                return PlayerPrefs.GetInt(GameManagerSoundEnabledKey, 1) != 0;
			}
            set
			{
                if (!Muted)
                {
                    AudioListener.volume = value ? Volume : 0.0f;
                }

                if(mainMenuPanel != null)
                {
                    mainMenuPanel.EnableMusicButton(value);
                }

                if (SoundEnabled != value)
                {
                    PlayerPrefs.SetInt(GameManagerSoundEnabledKey, value ? 1 : 0);
                    PlayerPrefs.Save();
                }
			}
		}

        public virtual bool MusicEnabled
        {
            get
            {
                return PlayerPrefs.GetInt(GameManagerMusicEnabledKey, 1) != 0;
            }
            set
            {
                if (MusicEnabled != value)
                {
                    PlayerPrefs.SetInt(GameManagerMusicEnabledKey, value ? 1 : 0);
                    PlayerPrefs.Save();
                }
            }
        }

        public virtual float Volume
        {
            get { return PlayerPrefs.GetFloat(GameManagerSoundVolumeKey, 1.0f); }
            set
            {
                PlayerPrefs.SetFloat(GameManagerSoundVolumeKey, value);

                if (!soundMuted && SoundEnabled)
                {
                    AudioListener.volume = value;
                }
            }
        }

        public virtual bool Muted
        {
            get { return soundMuted; }
            set
            {
                soundMuted = value;
                if (SoundEnabled)
                    AudioListener.volume = soundMuted ? 0.0f : Volume;
            }
        }

		public virtual bool HapticEnabled
		{
			get 
			{
                return PlayerPrefs.GetInt(GameManagerHapticEnabledKey, 1) != 0;
			}
            set
			{
				HapticFeedback.enabled = value;

                if (HapticEnabled != value)
                {
                    PlayerPrefs.SetInt(GameManagerHapticEnabledKey, value ? 1 : 0);
                    PlayerPrefs.Save();

                    HapticFeedback.SelectionVibrate();
                }
			}
		}

        protected virtual string DefaultPlayerName { get { return ""; } }
        protected virtual int MaximumPlayerNameLength { get { return 0; } }

        public virtual string PlayerName
        {
            get
            {
                return PlayerPrefs.GetString(GameManagerPlayerNameKey, DefaultPlayerName);
            }
            set
            {
                string actualName = MaximumPlayerNameLength > 0 ? value.Substring(0, Mathf.Min(value.Length, MaximumPlayerNameLength)) : value;
                PlayerPrefs.SetString(GameManagerPlayerNameKey, actualName);
                PlayerPrefs.Save();
            }
        }

		public int TotalGamesPlayed
		{
			get
			{
                return PlayerPrefs.GetInt(GameManagerGamesPlayedKey);
			}
			private set
			{
                PlayerPrefs.SetInt(GameManagerGamesPlayedKey, value);
                PlayerPrefs.Save();
			}
		}

		public bool FirstPlay
		{
			get { return TotalGamesPlayed == 0; }
		}

        protected int TotalInterstitialWatched
        {
            get
            {
                return PlayerPrefs.GetInt(GameManagerTotalInterstitialWatchedKey);
            }
            private set
            {
                PlayerPrefs.SetInt(GameManagerTotalInterstitialWatchedKey, value);
                PlayerPrefs.Save();
            }
        }

        protected int TotalRewardedWatched
        {
            get
            {
                return PlayerPrefs.GetInt(GameManagerTotalRewardedWatchedKey);
            }
            private set
            {
                PlayerPrefs.SetInt(GameManagerTotalRewardedWatchedKey, value);
                PlayerPrefs.Save();
            }
        }

		public bool PausedActive { get { return activePauseCount > 0; } }
		public bool PausedInactive { get { return inactivePauseCount > 0; } }

        protected State GameState
        {
            get { return gameState; }
			private set
			{
                if (PausedActive || PausedInactive)
                    throw new InvalidOperationException("Cannot change the game state while paused");

                gameState = value;
			}
        }

        protected int ContinueCount
        {
            get;
            private set;
        }
 
        public UiConfigurationDataStorageAsset UiConfiguration
		{
			get
			{
				if (cachedUiConfiguration == null)
				{
					var assetLoader = Resources.Load<UiDataStorageLoader>(UiConfigurationName);

					if (assetLoader != null)
					{
						cachedUiConfiguration = (UiConfigurationDataStorageAsset)assetLoader.UiAsset;
					}
				}

				return cachedUiConfiguration;
			}
		}

		protected new GameTemplateInitialiser TemplateInitialiser
		{
			get { return (GameTemplateInitialiser)base.TemplateInitialiser; }
		}

		public DebugManager DebugManager
		{
			get { return TemplateInitialiser.DebugManager; }
		}

		protected KeyboardManager KeyboardManager
		{
			get { return TemplateInitialiser.KeyboardManager; }
		}

        protected TemplateStoreManager StoreManager
		{
			get { return TemplateInitialiser.StoreManager; }
		}

		protected ScreenCaptureManager ScreenCaptureManager
		{
			get { return TemplateInitialiser.ScreenCaptureManager; }
		}

		protected TemplateUiManager UiManager
		{
			get { return TemplateInitialiser.UiManager; }
		}

        public double GameExperimentMultiplier1 { get { return ExperimentManager.GameMultiplier1.Value; } }
        public double GameExperimentMultiplier2 { get { return ExperimentManager.GameMultiplier2.Value; } }
        public double GameExperimentMultiplier3 { get { return ExperimentManager.GameMultiplier3.Value; } }
        public int GameExperimentLimit1 { get { return ExperimentManager.GameLimit1.Value; } }
        public int GameExperimentLimit2 { get { return ExperimentManager.GameLimit2.Value; } }
        public int GameExperimentLimit3 { get { return ExperimentManager.GameLimit3.Value; } }

        protected virtual int MaximumContinueCount { get { return 1; } }

		public override bool AdvertsSupported
		{
			get { return AdvertManager.Available; }
		}

		protected bool VoodooReleaseMode
		{
#if RELEASE_MODE
			get { return true; }
#else
			get { return false; }
#endif
		}

        private DallaVo.Utilities.Adverts.BannerPosition GetBannerPosition(bool visible, RuntimeConfiguration.BannerSetting setting)
        {
            if (visible && setting != RuntimeConfiguration.BannerSetting.Default)
            {
                return (DallaVo.Utilities.Adverts.BannerPosition)Enum.Parse(typeof(DallaVo.Utilities.Adverts.BannerPosition), setting.ToString());
            }

            return DallaVo.Utilities.Adverts.BannerPosition.Bottom;
        }

        bool LaunchBannerVisible { get { return !NoAdsMode && RuntimeConfiguration.launchBannerSetting != RuntimeConfiguration.BannerSetting.Disabled; } }

        DallaVo.Utilities.Adverts.BannerPosition LaunchBannerPosition { get { return GetBannerPosition(LaunchBannerVisible, RuntimeConfiguration.launchBannerSetting); } }

        bool MenuBannerVisible { get { return !NoAdsMode && RuntimeConfiguration.menuBannerSetting != RuntimeConfiguration.BannerSetting.Disabled; } }

        DallaVo.Utilities.Adverts.BannerPosition MenuBannerPosition { get { return GetBannerPosition(MenuBannerVisible, RuntimeConfiguration.menuBannerSetting); } }

        bool GameBannerVisible { get { return !NoAdsMode && RuntimeConfiguration.gameBannerSetting != RuntimeConfiguration.BannerSetting.Disabled; } }

        DallaVo.Utilities.Adverts.BannerPosition GameBannerPosition { get { return GetBannerPosition(GameBannerVisible, RuntimeConfiguration.gameBannerSetting); } }

        bool ContinueBannerVisible { get { return CanShowAdvert(AdType.Banner) && RuntimeConfiguration.continueBannerSetting != RuntimeConfiguration.BannerSetting.Disabled; } }

        DallaVo.Utilities.Adverts.BannerPosition ContinueBannerPosition { get { return GetBannerPosition(ContinueBannerVisible, RuntimeConfiguration.continueBannerSetting); } }

		protected bool IsTouchOverUi(Vector2 position)
		{
			return IsTouchOverMainMenu(position) || IsTouchOverContinue(position) || IsTouchOverBonus(position);
		}

        private void InitialiseInvites()
		{
			invitesController = new FirebaseInvitesController(url => {});
		}

        private void InitialiseAdverts()
        {
			if (InitialiseAdvertManager())
				SetBannerPosition(BannerState.Launch);
        }

        private void HideBannerAdvert(bool hide = true)
        {
			AdvertManager.HideBannerAdvert(hide || NoAdsMode || AdsBannersDisabledMode);
        }

        protected bool ExtraLifeAvailable
		{
			get
			{
                if (CanShowAdvert(AdType.VideoReward) && !seenExtraLifeAdvert)
				{
                    int extraLifeAtGameCount = ExperimentManager.InitialExtraLifeAtGameCount.Value;
                    int repeatInterval = ExperimentManager.ExtraLifeAtGameCount.Value;
                    int gameCount = GameCount + 1;

                    if (extraLifeAtGameCount > 0)
                    {
                        if (gameCount >= extraLifeAtGameCount)
                        {
                            if (repeatInterval > 0)
                            {
                                return (gameCount - extraLifeAtGameCount) % repeatInterval == 0;
                            }

                            return gameCount == extraLifeAtGameCount;
                        }
                    }
                    else
                    {
                        return repeatInterval > 0 && gameCount % repeatInterval == 0;
                    }
				}

				return false;
			}
		}

		private void ShowExtraLifeAdvert()
		{
            ShowRewardedAdvert(AdvertServedReason.ExtraLife, AddExtraLife, null, true);

            seenExtraLifeAdvert = true;
		}

		protected virtual void PauseActive(bool pause)
		{
			HandlePause(pause);
		}

		protected virtual void PauseInactive(bool pause)
		{
			HandlePause(pause);
		}

		protected virtual void HandlePause(bool pause)
		{
            Time.timeScale = pause ? 0f : 1f;
		}

		private bool CanRequestAdvert(AdType type)
		{
            return !AdsDisabledMode && (type != AdType.Banner || !AdsBannersDisabledMode) && (type != AdType.Banner || LaunchBannerVisible || MenuBannerVisible || GameBannerVisible || ContinueBannerVisible);
		}

        private void SetBannerPosition(BannerState state)
        {
            DallaVo.Utilities.Adverts.BannerPosition position;

            switch (state)
            {
                case BannerState.Launch:
                    position = LaunchBannerPosition;
                    break;

                case BannerState.Menu:
                    position = MenuBannerPosition;
                    break;

                case BannerState.Game:
                    position = GameBannerPosition;
                    break;

                case BannerState.Continue:
                    position = ContinueBannerPosition;
                    break;

                default:
                    throw new NotImplementedException();
            }

			if (position != currentBannerPosition)
			{
				AdvertManager.SetBannerPosition(position);
				currentBannerPosition = position;
			}
        }

		protected virtual void OnAdvertLoaded(AdType type)
		{
			Trigger(new NotificationAdvertLoaded(type));
		}

		private void RequestAdvert(AdType type)
		{
			if (CanRequestAdvert(type))
			{
                if (AdvertManager.RequestAdvert(type, () => {
					OnAdvertLoaded(type);
					AnalyticsManager.LogAdvertLoaded(type);
					}, message => {
					AnalyticsManager.LogAdvertRequestFailed(type, message);
				}))
					AnalyticsManager.LogAdvertRequested(type);
			}
		}

		private void RequestAdverts(bool requestBanner)
		{
			if (requestBanner)
				RequestAdvert(AdType.Banner);

			RequestAdvert(AdType.VideoReward);
			RequestAdvert(AdType.Interstitial);
		}

		private AdvertUnavailableReason GetAdvertUnavailableReason(AdType type, string placementTag = null)
		{
			if (!AdvertManager.Available)
				return AdvertUnavailableReason.Unsupported;

            if (AdsDisabledMode || (type == AdType.Banner && AdsBannersDisabledMode))
				return AdvertUnavailableReason.Experiment;

            if (NoAdsMode)
				return AdvertUnavailableReason.Purchased;

			if (!AdvertManager.HasAdvert(type))
				return AdvertUnavailableReason.Unavailable;

			return AdvertUnavailableReason.None;
		}

        bool CanShowAdvertType(AdType type)
		{
            if (type == AdType.VideoReward)
            {
                return !AdsDisabledMode;
            }

            if (type == AdType.Banner)
            {
                return !AdsBannersDisabledMode && !NoAdsMode;
            }

            return !NoAdsMode;
		}

        private bool CanShowAdvert(AdType type)
		{
            return ((Application.isEditor && type != AdType.Banner) || AdvertManager.HasAdvert(type)) && CanShowAdvertType(type);
		}

        protected virtual void OnInterstitialWatched(AdvertServedReason reason)
		{
            TotalInterstitialWatched++;
		}

        protected virtual void OnInterstitialFailed(AdvertServedReason reason)
        {
        }

        protected virtual void OnRewardedWatched()
		{
            TotalRewardedWatched++;
		}

		private void OnPlayVideoAdvert()
		{
			PauseGame(true);
            Muted = true;
		}

		private void OnVideoAdvertEnd()
		{
			PauseGame(false);
            Muted = false;
		}

        private void ShowAdvert(AdType type, AdvertServedReason reason, Action onFinished, Action onCancelled, Action onFailed)
        {
            RequestAdverts(false);

            if (CanShowAdvert(type))
			{
                if (type != AdType.Banner)
				{
                    OnPlayVideoAdvert();
				}

                var onServed = new Action<AdvertServedStatus, Action, string>((status, action, error) => {
					AnalyticsManager.LogAdvertServed(type, reason, status, AdvertUnavailableReason.None, error);

                    if (type != AdType.Banner)
					{
						OnVideoAdvertEnd();
					}

					if (action != null)
						action();
				});

                if(Application.isEditor && type != AdType.Banner)
				{
                    StartCoroutine(DisplayEditorAdvert(type, () => {
						onServed(AdvertServedStatus.Default, onFinished, null);
                    }, () => {
						onServed(AdvertServedStatus.Default, onCancelled, null);
					}));
				}
                else if (AdvertManager.DisplayAdvert(type, () => {
						onServed(AdvertServedStatus.Default, onFinished, null);
				}, () => {
					onServed(AdvertServedStatus.Cancelled, onCancelled, null);
				}, error => {
					onServed(AdvertServedStatus.Error, onFailed, error);
                }, (reward, amount) => {
                    AnalyticsManager.LogAdvertRewardGiven(type, reward, amount);
                }, reason.ToString()))
                {
                    AnalyticsManager.LogAdvertStarted(type, reason);
                }
			}
			else
			{
				if (onFailed != null)
					onFailed();
			}
		}

		private IEnumerator DisplayEditorAdvert(AdType type, Action onWatched, Action onCancelled)
		{
            bool cancelled = false;

            busyPanel.Show(type.ToString());

			for (float timer = 0.0f; timer < 1.5f; timer += Time.unscaledDeltaTime)
			{
                if (UnityEngine.Input.GetKey(KeyCode.Escape))
				{
                    cancelled = true;
					break;
				}

				yield return null;
			}

            busyPanel.Visible = false;

			if (cancelled)
			{
				if (onCancelled != null)
					onCancelled();
			}
			else
			{
				if (onWatched != null)
					onWatched();
			}
		}

        protected float SecondsSinceStartup { get { return Time.realtimeSinceStartup; } }

        private void ShowInterstitialAdvert(AdvertServedReason reason, Action onFinished)
		{
            Action onWatched = () => {
				InterstitialShownTime = SecondsSinceStartup;
				GameCountSinceAdvert = 0;
				OnInterstitialWatched(reason);

				if (onFinished != null)
					onFinished();
			};

            ShowAdvert(AdType.Interstitial, reason, onWatched, onWatched, () => {
				if (onFinished != null)
					onFinished();
				OnInterstitialFailed(reason);
			});
		}

		private void ShowRewardedAdvert(AdvertServedReason reason, Action onFinished, Action onCancelledOrFailed, bool refill = false)
		{
            ShowAdvert(AdType.VideoReward, reason, () => {
				RewardedShownTime = SecondsSinceStartup;
				GameCountSinceAdvert = 0;

				OnRewardedWatched();

                if (onFinished != null)
                    onFinished();

                RequestAdverts(false);
			}, () => {
				RewardedShownTime = SecondsSinceStartup;

                if (onCancelledOrFailed != null)
                    onCancelledOrFailed();

                RequestAdverts(false);
			}, onCancelledOrFailed);
		}

        protected bool HasBonusUnlockContent()
		{
            if (Application.isEditor)
            {
                return true;
            }

			return CanShowAdvert(AdType.VideoReward);
		}

        protected virtual void ShowBonusOffer(string placementTag)
        {
            AnalyticsManager.LogBonusOffered(placementTag);
        }

        protected void BeginUnlockBonusProcess(Action onSuccess, Action onFail)
		{
            if (Application.isEditor)
            {
                onSuccess();
                return;
            }

			ShowAdvert(AdType.VideoReward, AdvertServedReason.Bonus, () => {
                AnalyticsManager.LogBonusAccepted("Bonus");

                if (onSuccess != null)
                {
                    onSuccess();
                }

                RequestAdverts(false);
			}, () => {
                if (onFail != null)
                {
                    onFail();
                }

                RequestAdverts(false);
			}, onFail);
		}

        private bool AllowBonus { get { return RuntimeConfiguration.gameSettings.allowBonus && AdvertManager.Available; } }

        protected void ShowBonus(Action onSuccess, Action onFailure, string bonusDescription)
        {
            if (!AllowBonus)
                throw new InvalidOperationException("'Allow Bonus' must be set in the runtime configuration");

            AnalyticsManager.LogBonusOffered(bonusDescription);

            bonusPanel.Show(() => {
                AnalyticsManager.LogBonusAccepted(bonusDescription);

                if (onSuccess != null)
                {
                    onSuccess();
                }
            }, onFailure, bonusDescription);
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();

			SoundEnabled = SoundEnabled;
			MusicEnabled = MusicEnabled;
            HapticEnabled = HapticEnabled;
        }

		protected override void OnActivate(bool firstActivation)
		{
			base.OnActivate(firstActivation);

            if (firstActivation)
            {
				InitialiseLocalNotifications();
				InitialiseInvites();
                InitialiseAdverts();
            }

			AnalyticsManager.sessionEndedEvent += OnSessionEnded;
        }

        private void OnSessionEnded()
        {
            GameCount = 0;
            GameCountSinceAdvert = 0;
        }

        protected override void OnDeactivate()
        {
			AnalyticsManager.sessionEndedEvent -= OnSessionEnded;
            
            base.OnDeactivate();
        }

        protected override void OnShutdown()
        {
			AdvertManager.UnregisterIdentifierReadyAction(OnAdvertIdentifierReady);

            base.OnShutdown();

			invitesController.Dispose();
			invitesController = null;
        }

        MenuState LaunchState { get { return HighScore != 0 ? MenuState.Launch : MenuState.FirstLaunch; } }
        MenuState RecordState { get { return HighScore <= PreviousHighScore ? MenuState.NoRecord : MenuState.NewRecord; } }

        private float SessionLength
		{
			get { return SecondsSinceStartup - sessionStartTime - sleepDuration; }
		}

        public void Startup(Action completionAction)
        {
            sessionStartTime = SecondsSinceStartup;

            LoadMainMenu(LaunchState, false, completionAction);
        }

        public override void OnLoadSceneAssets(AssetManager.IHandle parentHandle)
		{
			base.OnLoadSceneAssets(parentHandle);

			LoadBusy(parentHandle);
			LoadTips(parentHandle);
			LoadAssets(parentHandle);

            if (AllowBonus)
                LoadBonus(parentHandle);
		}

		public override void OnAssetSceneLoaded(IScene scene, AssetManager.IHandle parentHandle)
		{
			base.OnAssetSceneLoaded(scene, parentHandle);
			LoadAssetsAfterScene(scene, parentHandle);
		}

        public override void OnAssetLoadingComplete(IScene scene)
        {
            base.OnAssetLoadingComplete(scene);

			bannerAdvertHidden = !LaunchBannerVisible;

            UpdateNadsScore();

            StartCoroutine(WaitForLoadActions(scene));
        }

        private void OnAdvertIdentifierReady()
        {
            if (AdvertManager.IdentifierSupported && !AdvertManager.TrackingEnabled)
            {
                AcceptedGdprAds = false;
            }
        }

        private IEnumerator WaitForLoadActions(IScene scene)
        {
            float abortTime = SecondsSinceStartup + MaximumAdvertWaitTime;

            if (AdvertManager.Available)
            {
                while (!AdvertManager.Activated && !AdvertManager.Failed && SecondsSinceStartup < abortTime)
                {
                    yield return null;
                }

				bool loadingGdpr = false;

				if (GdprApplicable)
                {
					AdvertManager.RegisterIdentifierReadyAction(OnAdvertIdentifierReady);

					if (CompletedGdpr)
					{
						if (!AcceptedAllGdpr)
						{
							LoadGdprBanner();
						}

						UpdateGdpr();

						RequestAdverts(LaunchBannerVisible);
					}
                    else
                    {
						loadingGdpr = true;

						ShowGdpr(GdprWelcomeMode, () => {
							loadingGdpr = false;
					   });
                    }
                }
                else
                {
					UpdateGdpr();

					RequestAdverts(LaunchBannerVisible);
				}

				while (loadingGdpr || ShowingGdpr)
				{
					yield return null;
				}

                while (AdvertManager.RequestCount > 0 && SecondsSinceStartup < abortTime)
                {
                    yield return null;
                }
            }

            TemplateInitialiser.UnloadLogoSplash();

            SetupScene(scene);
        }

        void ShowGdpr(GdprMode mode, System.Action onComplete = null)
        {
			LoadGdpr(GdprAgeConfirmed ? mode : GdprWelcomeMode, onComplete);
        }

		private void ProcessStartGame(StartGameReason reason)
		{
            RequestAdverts(GameBannerVisible);
            HideBannerAdvert(!GameBannerVisible);
            SetBannerPosition(BannerState.Game);

            startGameTime = SecondsSinceStartup;
			GameState = State.Started;

			StartGame(reason);

			autoStarting = false;
			levelCompleted = false;
			restartGameReady = false;
		}

        [Obsolete("Use NextTurn() instead of HasCompletedLevel and wait for the action before continuing")]
        public void HasCompletedLevel()
        {
            NextTurn(null);
        }

        public void NextTurn(Action onComplete)
        {
            GameCount++;
            GameCountSinceAdvert++;

            RequestAdverts(false);
            ShowCustomInterstitial(AdvertServedReason.NextTurn, onComplete);
        }

        public void LifeLost(Action onComplete)
        {
            ShowCustomInterstitial(AdvertServedReason.LifeLost, onComplete);
        }

        public bool RecoverLifeAvailable
        {
			get { return CanShowInterstitialForReason(AdvertServedReason.RecoverLife) && IsInterstitialApplicable(AdvertServedReason.RecoverLife) && CanShowAdvert(AdType.Interstitial);
            }
        }

        public void RecoverLife(Action onComplete)
        {
            ShowCustomInterstitial(AdvertServedReason.RecoverLife, onComplete);
        }

        protected virtual bool CanShowInterstitialBlocker(AdvertServedReason reason, out string message)
        {
            message = null;
            return false;
        }

        void ShowCustomInterstitial(AdvertServedReason reason, Action onComplete)
        {
            if (CanShowInterstitialForReason(reason) && IsInterstitialApplicable(reason))
            {
                if (CanShowAdvert(AdType.Interstitial))
                {
					Action showInterstitialAction = () => {
						customAdvertShowing = true;
						ShowInterstitialAdvert(reason, () => {
							customAdvertShowing = false;
                            if (onComplete != null)
                            {
                                onComplete();
                            }
						});
					};

					string message;

					if (CanShowInterstitialBlocker(reason, out message))
					{
						AnalyticsManager.LogInterstitialBlocker(true);

						LoadContinue(MenuState.None, 0, null, null, null, () => 
                        {
							AnalyticsManager.LogInterstitialBlocker(false);
							showInterstitialAction();
						}, message);
					}
					else
					{
						showInterstitialAction();
					}
				}
                else
                {
                    AnalyticsManager.LogAdvertServed(AdType.Interstitial, reason, AdvertServedStatus.Default, GetAdvertUnavailableReason(AdType.Interstitial), null);

                    if (onComplete != null)
                    {
                        onComplete();
                    }

                    OnInterstitialFailed(reason);
                }
            }
            else
            {
                if (onComplete != null)
                {
                    onComplete();
                }

                OnInterstitialFailed(reason);
            }
        }

        private string SelectedEnvironmentId
        {
            get
            {
                if (StoreManager.HasProductsOfClass(TemplateStoreManager.ProductClass.Environment) && StoreManager.GetProductClassSelectMode(TemplateStoreManager.ProductClass.Environment) == TemplateStoreManager.SelectMode.Single)
                {
                    var product = StoreManager.GetSelectedProduct(TemplateStoreManager.ProductClass.Environment);

                    if (product != null)
                    {
                        return product.Id;
                    }
                }

                return null;
            }
        }

        private int Currency
        {
            get
            {
                if (StoreManager.Available)
                    return StoreManager.Currency;

                return -1;
            }
        }

        protected void HandleStartGame(StartGameReason reason)
		{
			if (reason != StartGameReason.Continuation)
			{
				float playInMenuTime = SecondsSinceStartup - enterMenuTime;

				if (GameCount++ == 0)
				{
                    GameStartTime = InterstitialShownTime = SecondsSinceStartup;
				}

                GameCountSinceAdvert++;

                AnalyticsManager.LogProgressionStartGame();

				AnalyticsManager.LogStartMinigame(playInMenuTime, SelectedEnvironmentId);

                UpdateNadsScore();

				PreviousHighScore = HighScore;

                const AdvertServedReason advertServedReason = AdvertServedReason.StartGame;

                if (!DisplayRequest() && InterstitialBeforeGame && CanShowInterstitialForReason(advertServedReason) && IsInterstitialApplicable(advertServedReason))
                {
                    if (CanShowAdvert(AdType.Interstitial))
                    {
                        string message;

                        if (CanShowInterstitialBlocker(advertServedReason, out message))
                        {
                            AnalyticsManager.LogInterstitialBlocker(true);

                            LoadContinue(MenuState.None, 0, null, null, null, () => 
                            {
								AnalyticsManager.LogInterstitialBlocker(false);
                                ShowInterstitialAdvert(advertServedReason, () => {
									ProcessStartGame(reason);
								});
							}, message);
                        }
						else
						{
							ShowInterstitialAdvert(advertServedReason, () => {
								ProcessStartGame(reason);
							});
						}
					}
					else
					{
						AnalyticsManager.LogAdvertServed(AdType.Interstitial, advertServedReason, AdvertServedStatus.Default, GetAdvertUnavailableReason(AdType.Interstitial));

                        ProcessStartGame(reason);

						OnInterstitialFailed(advertServedReason);
					}
                }
                else
                {
                    ProcessStartGame(reason);

					OnInterstitialFailed(advertServedReason);
                }
            }
            else
            {
                AnalyticsManager.LogContinue(TemplateAnalyticsManager.ContinueState.Claimed, continueReason);

				ProcessStartGame(reason);
            }
        }
        
		private void HandleAutoStart()
		{
			if (autoStarting == false)
			{
				autoStarting = true;

				CloseMainMenu();

                HandleStartGame(levelCompleted ? StartGameReason.LevelComplete : StartGameReason.NewGame);
			}
		}

		public bool CanAutoStartGame
		{
            get { return RuntimeConfiguration.gameSettings.autoStartGame && !waitingForAutoStart && GameState == State.Reset; }
		}

		bool waitingForAutoStart;

		public void AutoStartGame()
		{
            if (GameState != State.Reset)
                throw new InvalidOperationException("AutoStartGame cannot be called while the game is in state: " + GameState);
            
			if (waitingForAutoStart == true)
				throw new InvalidOperationException("Already waiting for auto-start");

            if (RuntimeConfiguration.gameSettings.autoStartGame)
            {
                StartCoroutine(WaitForAutoStart());
            }
		}

		private IEnumerator WaitForAutoStart()
		{
			waitingForAutoStart = true;

			while (PausedInactive)
			{
				yield return null;
			}

			waitingForAutoStart = false;

			HandleAutoStart();
		}

		protected virtual void OnRestartGameReady()
		{
			restartGameReady = true;

			if (instantAutoRestart == true)
				HandleInstantAutoRestartGame();
		}

		public bool CanAutoRestartGame
		{
            get { return (RuntimeConfiguration.gameSettings.autoRestartGame || levelCompleted) && !waitingForAutoRestart; }
		}

		bool waitingForAutoRestart;
		bool instantAutoRestart;

		void HandleInstantAutoRestartGame()
		{
			waitingForAutoRestart = false;
			instantAutoRestart = false;

			HandleAutoStart();
		}

		public void AutoRestartGame(float delay = 2.0f)
		{
			if (waitingForAutoRestart == true)
				throw new InvalidOperationException("Already waiting for auto-restart");

			waitingForAutoRestart = true;
			instantAutoRestart = delay <= 0f;

			if (instantAutoRestart == true)
			{
				if (restartGameReady == true)
					HandleInstantAutoRestartGame();
			}
			else if (RuntimeConfiguration.gameSettings.autoRestartGame || levelCompleted)
			{
				StartCoroutine(WaitForAutoRestart(delay));
			}
			else
			{
				waitingForAutoRestart = false;
			}
		}

		private IEnumerator WaitForAutoRestart(float delay)
		{
			float restartTime = SecondsSinceStartup + delay;

			while (!restartGameReady)
			{
				yield return null;
			}

			while (SecondsSinceStartup < restartTime || PausedInactive)
			{
				yield return null;
			}

			waitingForAutoRestart = false;

			HandleAutoStart();
		}

		private void PauseGame(bool pause)
        {
            if (GameState == State.Started)
            {
                if (pause)
                {
                    if (activePauseCount++ == 0)
                    {
                        PauseActive(true);
                    }
                }
                else
                {
                    if (--activePauseCount == 0)
                    {
                        PauseActive(false);
                    }
                }
            }
            else
            {
                if (pause)
                {
                    if (inactivePauseCount++ == 0)
                    {
                        PauseInactive(true);
                    }
                }
                else
                {
                    if (--inactivePauseCount == 0)
                    {
                        PauseInactive(false);
                    }
                }
            }
		}

        protected virtual void OnApplicationPause(bool paused)
        {
			NotificationsOnApplicationPause(paused);

            if (paused)
			{
				if (GameState == State.Reset)
				{
					AnalyticsManager.LogPaused(SecondsSinceStartup - enterMenuTime);
				}
				else
				{
					AnalyticsManager.LogPaused(null);
				}

                PlayerPrefs.Save();

				PauseGame(true);

				pausedTime = SecondsSinceStartup;
			}
			else
			{
				enterMenuTime = SecondsSinceStartup;

				float sleepTime = SecondsSinceStartup - pausedTime;

				if (sleepTime > SleepThreshold)
				{
					sleepDuration += sleepTime;
				}

				PauseGame(false);
			}
        }

        private bool ContinueGameAvailable
        {
            get
            {
                var continuesRemaining = MaximumContinueCount == 0 || ContinueCount < MaximumContinueCount;
                var shareAvailable = (ContinueButtonsState & ContinueButton.Share) == ContinueButton.Share;
                var continueButtonAvailable = shareAvailable || CanShowAdvert(AdType.VideoReward);

                return continueButtonAvailable && continuesRemaining && ContinueGameConditionsMet && ContinueGameAllowed;
            }
        }

        bool InterstitialBeforeGame
        {
			get { return false; }
        }

        bool InterstitialAfterGame
        {
			get { return true; }
        }

        protected virtual bool CanShowInterstitialForReason(AdvertServedReason reason)
        {
            return true;
        }

		protected virtual bool IsInterstitialApplicable(AdvertServedReason reason)
		{
			return !AdvertManager.AdvertCapped(AdType.Interstitial, reason.ToString(), null) && InterstitialApplicable;
		}

        protected virtual bool InterstitialApplicable
        {
            get
            {
                int initialAdvertAfterGameCount = ExperimentManager.InitialAdvertAfterGameCount.Value;
                int advertGap = initialAdvertAfterGameCount > 0 && TotalInterstitialWatched == 0 ? initialAdvertAfterGameCount : ExperimentManager.AdvertAfterGameCount.Value;
                float timeBetweenAdverts = (float)ExperimentManager.AdvertInterval.Value;
                float advertBlockTime = (float)ExperimentManager.AdvertBlockTime.Value;
                float firstSessionAdvertBlockTime = (float)ExperimentManager.FirstSessionAdvertBlockTime.Value;
                float sinceAdvertShown = SecondsSinceStartup - AdvertShownTime;
                float sinceGameStarted = SecondsSinceStartup - GameStartTime;
                float gameSessionBlockTime = AnalyticsManager.FirstSession ? Mathf.Max(advertBlockTime, firstSessionAdvertBlockTime) : advertBlockTime;

                if (gameSessionBlockTime < 1.0f || sinceGameStarted > gameSessionBlockTime)
                {
                    if (timeBetweenAdverts >= 1.0f && sinceAdvertShown > timeBetweenAdverts)
                    {
                        return true;
                    }

                    return advertGap > 0 && GameCountSinceAdvert >= advertGap;
                }

            	return false;
            }
		}

        private void StoreContinueReason()
        {
			bool regularInterval = ContinueGameRegularInterval;
			bool score = ContinueGameScoreValid;

			if (regularInterval && score)
			{
				continueReason = TemplateAnalyticsManager.ContinueReason.IntervalAndScore;
			}
			else if (regularInterval)
			{
				continueReason = TemplateAnalyticsManager.ContinueReason.Interval;
			}
			else if (score)
			{
				continueReason = TemplateAnalyticsManager.ContinueReason.Score;
			}
			else
			{
				throw new InvalidOperationException("There was no reason for the continue");
			}
        }

        bool ContinueGameRegularInterval
        {
            get
            {
                int initialRewardAfterGameCount = ExperimentManager.InitialRewardAfterGameCount.Value;
                int rewardAfterGameCount = ExperimentManager.RewardAfterGameCount.Value;

                if (initialRewardAfterGameCount > 0)
                {
                    if (GameCount >= initialRewardAfterGameCount)
                    {
                        if (rewardAfterGameCount > 0)
                        {
                            return (GameCount - initialRewardAfterGameCount) % rewardAfterGameCount == 0;
                        }

                        return GameCount == initialRewardAfterGameCount;
                    }
                }
                else
                {
                    return rewardAfterGameCount > 0 && GameCount % rewardAfterGameCount == 0;
                }

                return false;
            }
        }

        bool ContinueGameScoreValid
        {
            get
            {
                int percentageOfPreviousScore = PreviousHighScore == 0 ? 0 : Score * 100 / PreviousHighScore;
                int lowScorePercentageThreshold = ExperimentManager.RewardScorePercentageLow.Value;
                int highScorePercentageThreshold = ExperimentManager.RewardScorePercentageHigh.Value;

                return percentageOfPreviousScore >= lowScorePercentageThreshold && (highScorePercentageThreshold == 0 || percentageOfPreviousScore <= highScorePercentageThreshold);
            }
        }

        bool ContinueGameConditionsMet
        {
            get
            {
                int continueScoreMinimum = ExperimentManager.RewardScoreMinimum.Value;

                return Score >= continueScoreMinimum && (ContinueGameRegularInterval || ContinueGameScoreValid);
            }
        }

        protected virtual ContinueButton ContinueButtonsState { get { return ContinueButton.Continue; } }

        protected virtual void ContinueShare()
        {
        }

		enum BannerState
		{
			Launch,
			Menu,
			Game,
			Continue
		}

        [Flags]
        public enum ContinueButton
        {
            Skip = 1 << 0,
            Continue = 1 << 1,
            Share = 1 << 2,
            SkipIap = 1 << 3,
            ContinueTop = 1 << 4,
        }

        public enum StopGameReason
        {
            Failed,
            LevelComplete,
        }

        [Flags]
        public enum SettingsAvailability
        {
            Sound = 1 << 0,
            Haptic = 1 << 1,
            Name = 1 << 2,
            Restore = 1 << 3,
            Music = 1 << 4,
            Gdpr = 1 << 5,
        }

        public enum SkipType
        {
            Default,
            Iap
        }

        public enum DebugVideoMode
        {
            Inactive,
            Active,
            Failed,
        }

        public enum MenuState
        {
            FirstLaunch,
            Launch,
            NewRecord,
            NoRecord,
            LevelComplete,
            None,
        }

        public enum StartGameReason
        {
            NewGame,
            Continuation,
            Skip,
            LevelComplete,
        }

        public enum StoreProductState
        {
            Unpurchased,
            Highlighted,
            Purchased,
            Selected
        }

        private void HandleContinueGameSkipIap(string reasonDescription)
        {
            Busy = true;

            IapManager.PurchaseContinueSkipAndConfirm(id => {
                CloseContinue();

                Busy = false;

                ContinueCount++;
                HandleStartGame(StartGameReason.Skip);
            }, (product, failureReason) => {
                Busy = false;
            });
        }

        private void HandleContinueGameSkip(string reasonDescription)
        {
            HandleContinueGameAdvert(reasonDescription, StartGameReason.Skip, AdvertServedReason.Skip);
        }

        private void HandleContinueGameAdvert(string reasonDescription, StartGameReason startGameReason = StartGameReason.Continuation, AdvertServedReason adReason = AdvertServedReason.Continue)
        {
            ShowRewardedAdvert(adReason, () => {
                ContinueCount++;
                HandleStartGame(startGameReason);
            }, () => {
                HandleStopGame(StopGameReason.Failed, reasonDescription, false);
            });
        }

        protected enum State
        {
            Reset,
            Started,
            Stopped
        }

        private void HandleStopGame(StopGameReason reason, string reasonDescription, bool fromContinue = false)
        {
            const AdvertServedReason advertServedReason = AdvertServedReason.StopGame;

            if (InterstitialAfterGame && CanShowInterstitialForReason(advertServedReason) && IsInterstitialApplicable(advertServedReason))
            {
                if (CanShowAdvert(AdType.Interstitial))
                {
                    string message;
                            
                    if (!fromContinue && CanShowInterstitialBlocker(advertServedReason, out message))
                    {
                        AnalyticsManager.LogInterstitialBlocker(true);

                        LoadContinue(MenuState.None, 0, null, null, null, () => 
                        {
                            AnalyticsManager.LogInterstitialBlocker(false);
                            ShowInterstitialAdvert(advertServedReason, () => 
                            {
                                ProcessStopGame(reason, reasonDescription);
                            });
                        }, message);
                    }
                    else
                    {
                        ShowInterstitialAdvert(advertServedReason, () => 
                        {
                            ProcessStopGame(reason, reasonDescription);
                        });
                    }
                }
                else
                {
                    AnalyticsManager.LogAdvertServed(AdType.Interstitial, advertServedReason, AdvertServedStatus.Default, GetAdvertUnavailableReason(AdType.Interstitial));

                    ProcessStopGame(reason, reasonDescription);

					OnInterstitialFailed(advertServedReason);
                }
            }
            else
            {
                ProcessStopGame(reason, reasonDescription);

                OnInterstitialFailed(advertServedReason);
            }
        }

        private void ProcessStopGame(StopGameReason reason, string reasonDescription)
		{
            HideBannerAdvert(!MenuBannerVisible);
			SetBannerPosition(BannerState.Menu);

			RequestAdverts(MenuBannerVisible);

			AnalyticsManager.LogProgressionStopGame(reason == StopGameReason.LevelComplete, Score);

            var eventParameters = new Dictionary<string, object>();

            if (GameCompleteAnalyticsEvent != null)
            {
                GameCompleteAnalyticsEvent(eventParameters);
            }

			AnalyticsManager.LogMinigameCompleted(Score, Level, gameDuration, SelectedEnvironmentId, Currency, reason, reasonDescription, eventParameters);

			gameDuration = 0f;
			PreviousScore = Score;
			Score = 0;
            ContinueCount = 0;
			GameState = State.Reset;
 
			seenExtraLifeAdvert = false;

			if (DebugVideoModeValue == DebugVideoMode.Active && reason == StopGameReason.Failed)
			{
				DebugVideoModeValue = DebugVideoMode.Failed;
			}
			else
			{
                var state = levelCompleted ? MenuState.LevelComplete : RecordState;

				LoadMainMenu(state, false, () => {
					OnRestartGameReady();
				});

                EvaluateDisplayRequest(state);
			}

			ResetGame();

			TotalGamesPlayed++;
		}

        void UpdateNadsScore()
        {
        }

        void UpdateGdpr()
        {
			if(!GdprApplicable || AcceptedGdprAnalytics)
				 AnalyticsManager.Activate();
			else
				AnalyticsManager.Deactivate();

            AdvertManager.UpdateConsent(GdprAgeConfirmed, AcceptedGdprAds);
        }

		protected virtual bool LeaderboardVisible { get { return false; } }

		protected virtual void DisplayLeaderboard()
		{
		}

        public virtual void StopGame(StopGameReason reason, string reasonDescription = null)
        {
			if (GameState != State.Started)
				throw new InvalidOperationException("Game cannot be stopped in the: " + GameState + ": state");

            if (customAdvertShowing)
            {
                throw new InvalidOperationException("NextTurn() has been called and has not yet complete. Wait until it is complete before calling StopGame()");
            }

			gameDuration += SecondsSinceStartup - startGameTime;

			PlayerPrefs.Save();

			GameState = State.Stopped;

			levelCompleted = reason == StopGameReason.LevelComplete;

			if (reason == StopGameReason.Failed)
			{
				if (ContinueGameAvailable)
				{
					HideBannerAdvert(!ContinueBannerVisible);
					SetBannerPosition(BannerState.Continue);

					StoreContinueReason();

                    var buttonsState = ContinueButtonsState;
                    
                    if(!CanShowAdvert(AdType.VideoReward))
                    {
                        buttonsState &= ~(ContinueButton.Skip | ContinueButton.Continue);
                    }

					LoadContinue(RecordState, buttonsState, () => {
						continueOfferTime = SecondsSinceStartup;
						AnalyticsManager.LogContinue(TemplateAnalyticsManager.ContinueState.Offered, continueReason);
					}, () => {
						if (GameState != State.Stopped)
							throw new InvalidOperationException("Game cannot be started from the: " + GameState + ": state");

                        HandleContinueGameAdvert(reasonDescription);
					}, type => {
						if (GameState != State.Stopped)
							throw new InvalidOperationException("Game cannot be started from the: " + GameState + ": state");

                        switch (type)
						{
							case SkipType.Default:
								HandleContinueGameSkip(reasonDescription);
								break;

							case SkipType.Iap:
								HandleContinueGameSkipIap(reasonDescription);
								break;
						}
					}, () => {
                        HandleStopGame(StopGameReason.Failed, reasonDescription, true);

                    }, null);

					return;
				}
			}

            HandleStopGame(reason, reasonDescription);
		}

        private int currentScore;

		public int Score
		{
            get { return currentScore; }
			set
			{
				currentScore = value;

                if (!PlayerPrefs.HasKey(GameManagerHighScoreKey) || currentScore > PlayerPrefs.GetInt(GameManagerHighScoreKey))
				{
                    HighScore = currentScore;
				}
			}  
		}

        [DebugManager.Option("Gameplay/Level")]
        public int Level
        {
            get
            {
                if (!PlayerPrefs.HasKey(GameManagerLevelKey))
                {
                    return 0;
                }

                return PlayerPrefs.GetInt(GameManagerLevelKey);
            }
            set { PlayerPrefs.SetInt(GameManagerLevelKey, value); }
		}

		public int HighScore
		{
            get
            {
                if (!PlayerPrefs.HasKey(GameManagerHighScoreKey))
                {
                    return 0;
                }

                return PlayerPrefs.GetInt(GameManagerHighScoreKey);
            }
            private set { PlayerPrefs.SetInt(GameManagerHighScoreKey, value); }
		}

		public int PreviousScore
		{
			get;
			private set;
		}

		public int PreviousHighScore
        {
            get;
            private set;
		}

        public int StreakDays
		{
			get { return 0;}
		}

        private bool IsTouchOverBonus(Vector2 position)
        {
            return bonusPanel != null && bonusPanel.IsTouchOver(position);
        }

        private void LoadBonus(AssetManager.IHandle parentHandle)
		{
            DefaultAsynchronousOperation<BonusPanel> panelOperation = default(DefaultAsynchronousOperation<BonusPanel>);
            panelOperation.completionAction += panel => bonusPanel = panel;

			UiManager.Load("uiscene_bonus", this, panelOperation, parentHandle);
		}

        BusyPanel busyPanel;

        public bool Busy
        {
            get { return busyPanel.Visible; }
            set { busyPanel.Visible = value; }
		}

        private void LoadBusy(AssetManager.IHandle parentHandle)
		{
            DefaultAsynchronousOperation<BusyPanel> panelOperation = default(DefaultAsynchronousOperation<BusyPanel>);
            panelOperation.completionAction += panel => busyPanel = panel;

			UiManager.Load("uiscene_busy", this, panelOperation, parentHandle);
		}

        ContinuePanel continuePanel;

		private void CloseContinue()
		{
			if (continuePanel != null)
			{
				UiManager.Close(continuePanel);
                continuePanel = null;
			}
		}

        protected void HideContinue(bool hide = true)
        {
            continuePanel.SceneSetActive(!hide);
        }

        private bool IsTouchOverContinue(Vector2 position)
		{
            return continuePanel != null && continuePanel.IsTouchOver(position);
        }

        BonusPanel bonusPanel;

        private void LoadContinue(MenuState state, ContinueButton buttonsState, Action completionAction = null, Action continueAction = null, Action<SkipType> skipAction = null, Action bypassAction = null, string bypassText = null)
		{
            var panelOperation = new DefaultAsynchronousOperation<ContinuePanel>(panel => continuePanel = panel);

            var data = new ContinuePanelData(state, buttonsState, continueAction, skipAction, bypassAction, bypassText);

			UiManager.Load("uiscene_continue", this, data, panelOperation, null, () => {
				if (completionAction != null)
					completionAction();
			});
		}

        GdprPanel gdprPanel;

        void CloseGdpr()
        {
            if (gdprPanel != null)
            {
                var menuState = gdprPanel.menuState;

                UiManager.Close(gdprPanel);

                gdprPanel = null;

                if (menuState != null)
                {
					LoadMainMenu(menuState.Value, true);
                }
            }
        }

		private bool ShowingGdpr
		{
			get { return gdprPanel != null; }
		}

        void LoadGdpr(GdprMode mode, System.Action completionAction = null)
		{
            var panelOperation = new DefaultAsynchronousOperation<GdprPanel>(panel => { gdprPanel = panel; gdprPanel.menuState = CloseMainMenu(true); });

			UiManager.Load("uiscene_gdpr", this, new GdprPanelData(mode), panelOperation, null, () => {
				if (completionAction != null)
					completionAction();
			});
		}

        GdprBannerPanel gdprBannerPanel;

        void CloseGdprBanner()
        {
            if (gdprBannerPanel != null)
            {
                UiManager.Close(gdprBannerPanel);

                gdprBannerPanel = null;
            }
        }

        private void LoadGdprBanner(Action completionAction = null)
        {
            var panelOperation = new DefaultAsynchronousOperation<GdprBannerPanel>(panel => gdprBannerPanel = panel);

            var data = new GdprBannerPanelData();

            UiManager.Load("uiscene_gdpr_banner", this, data, panelOperation, null, () =>
            {
                if (completionAction != null)
                    completionAction();
            });
		}

        LocalNotificationManager LocalNotificationManager { get { return TemplateInitialiser.LocalNotificationManager; } }

        private void OnClosedNadsFirstTime()
        {
            LocalNotificationManager.RegisterForNotifications();
            OnClosedNadsPromotion -= OnClosedNadsFirstTime;
        }

        void InitialiseLocalNotifications()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer && !FirstPlay)
            {
                OnClosedNadsPromotion += OnClosedNadsFirstTime;
            }
        }

        void NotificationsOnApplicationPause(bool pause)
		{
			if(pause)
			{
                if(shouldDisplayNotifications)
                {
                    const int notificationCount = 10;
                    int[] choices = new int[notificationCount];

                    for (int i = 0; i < notificationCount; i++)
                    {
                        choices[i] = i + 1;
                    }

                    for (int shuffleIndex = 0; shuffleIndex < notificationCount; shuffleIndex++)
                    {
                        int swapIndexOne = shuffleIndex;
                        int swapIndexTwo = UnityEngine.Random.Range(0, notificationCount);
                        int temp = choices[swapIndexOne];
                        choices[swapIndexOne] = choices[swapIndexTwo];
                        choices[swapIndexTwo] = temp;
                    }

                    int notificationNumber = 0;

                    foreach (var notificationVariable in ExperimentManager.AllNotificationInfoVariables)
                    {
                        int notificationId = choices[notificationNumber];
                        int timeMinutes = Mathf.RoundToInt(notificationVariable.Value.x);
                        float notificationProbability = notificationVariable.Value.y;

                        if (notificationProbability > 0f && UnityEngine.Random.Range(0, 100) < notificationProbability)
                        {
                            string titleIdentifier = "notification_";

                            if (notificationId < notificationCount)
                            {
                            	titleIdentifier += "0";
                            }

                            titleIdentifier += notificationId;

                            string text = DataManager.ConvertLocalisationText(LocalisationHelper.FormatLocalisationKey("notification", titleIdentifier));
                            string title = Application.productName;

                            LocalNotification localNotification = new LocalNotification(TimeSpan.FromMinutes(timeMinutes), notificationNumber, title, text);
                            LocalNotificationManager.ScheduleNotification(localNotification);
                        }

                        ++notificationNumber;
                    }
                }
			}
			else
            {
                LocalNotificationManager.CancelAllNotifications();
			}
		}

        protected MainMenuPanel mainMenuPanel;

        MenuState? CloseMainMenu(bool submenu = false)
        {
            MenuState? menuState = null;

            if (mainMenuPanel != null)
            {
                menuState = mainMenuPanel.MenuState;

                UiManager.Close(mainMenuPanel);

                mainMenuPanel = null;

                if (submenu)
                {
                    PauseGame(true);
                }
            }

            return menuState;
        }

        private bool IsTouchOverMainMenu(Vector2 position)
		{
            return mainMenuPanel != null && mainMenuPanel.IsTouchOver(position);
        }

        protected virtual void OnMainMenuLoad() { }

        private void LoadMainMenu(MenuState state, bool submenu, Action completionAction = null)
		{
            var panelOperation = new DefaultAsynchronousOperation<MainMenuPanel>(panel => mainMenuPanel = panel);

            var data = new MainMenuPanelData(state);

			UiManager.Load("uiscene_main_menu", this, data, panelOperation, null, () => {
                enterMenuTime = SecondsSinceStartup;

                OnMainMenuLoad();

				if (completionAction != null)
					completionAction();

                if (submenu)
                {
                    PauseGame(false);
                }
			});
        }

        private const string MainMenuPanelKey = "MainMenuPanel";
        private const string GameCountKey = "GameCount";
        private const string PromotionCountKey = "PromoCount";

        private const string MainMenuPanelGameCountKey = GameManagerKey + "_" + MainMenuPanelKey + "_" + GameCountKey;
        private const string MainMenuPanelPromotionCountKey = GameManagerKey + "_" + MainMenuPanelKey + "_" + PromotionCountKey;

        private const string ReviewLastSeenDayKey = "ReviewLastSeenDay";
		private const string NotificationsLastSeenDayKey = "NotificationsLastSeenDay";

        private const string GameManagerReviewLastSeenDayKey = GameManagerKey + "_" + ReviewLastSeenDayKey;
		private const string GameManagerNotificationsLastSeenDayKey = GameManagerKey + "_" + NotificationsLastSeenDayKey;

        int ReviewLastSeenDay
		{
			get { return PlayerPrefs.GetInt(GameManagerReviewLastSeenDayKey, 0); }
			set
			{
                PlayerPrefs.SetInt(GameManagerReviewLastSeenDayKey, value);
                PlayerPrefs.Save();
			}
		}

        int NotificationsLastSeenDay
		{
			get { return PlayerPrefs.GetInt(GameManagerNotificationsLastSeenDayKey, 0); }
			set
			{
                PlayerPrefs.SetInt(GameManagerNotificationsLastSeenDayKey, value);
                PlayerPrefs.Save();
			}
		}

        int RequestDay
        {
			get { return (int)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds / 86400; }
        }

		bool ReviewSeenToday
		{
			get { return ReviewLastSeenDay == RequestDay; }
		}

		bool NotificationsSeenToday
		{
			get { return NotificationsLastSeenDay == RequestDay; }
        }

        int AppReviewMinimumGamePlays { get { return ExperimentManager.AppReviewMinimumGamePlays.Value; } }
        int AppReviewMinimumHighScore { get { return ExperimentManager.AppReviewMinimumHighScore.Value; } }
        int AppReviewMinimumLevel { get { return ExperimentManager.AppReviewMinimumLevel.Value; } }

        int NotificationsMinimumGamePlays { get { return ExperimentManager.NotificationsMinimumGamePlays.Value; } }
        int NotificationsMinimumHighScore { get { return ExperimentManager.NotificationsMinimumHighScore.Value; } }
        int NotificationsMinimumLevel { get { return ExperimentManager.NotificationsMinimumLevel.Value; } }

        bool ReviewDisabled { get { return RuntimeConfiguration.gameSettings.disableReview; } }
        bool NotificationsDisabled { get { return RuntimeConfiguration.gameSettings.disableNotifications; } }

        bool shouldDisplayReview;
		bool shouldDisplayNotifications;

        void EvaluateDisplayRequest(MenuState menuState)
        {
            bool reduceAdverts = (menuState == MenuState.NewRecord || menuState == MenuState.LevelComplete);

            if (reduceAdverts)
            {
                if (!ReviewDisabled && !ReviewSeenToday && TotalGamesPlayed >= AppReviewMinimumGamePlays && HighScore >= AppReviewMinimumHighScore && Level >= AppReviewMinimumLevel)
                {
                    shouldDisplayReview = true;
                }

                if (!NotificationsDisabled && !NotificationsSeenToday && TotalGamesPlayed >= NotificationsMinimumGamePlays && HighScore >= NotificationsMinimumHighScore && Level >= NotificationsMinimumLevel)
                {
                    shouldDisplayNotifications = true;
                }
            }
        }

        bool DisplayRequest()
        {
            if(shouldDisplayReview)
            {
                ReviewLastSeenDay = RequestDay;
                shouldDisplayReview = false;
            }
            else if(shouldDisplayNotifications)
            {
                NotificationsLastSeenDay = RequestDay;
                shouldDisplayNotifications = false;
            }

			return true;
        }

		private const string UnlockRandomKey = "UNLOCK RANDOM";
        private const string BuyNowKey = "BUY NOW";

        StorePanel storePanel;

        private void CloseStore()
        {
			if (storePanel != null)
			{
                storePanel.Close(() => {
                    var menuState = storePanel.menuState;

                    if (storePanel.Changed)
                    {
                        Trigger(new NotificationStoreChange());
                    }

                    UiManager.Close(storePanel);

                    storePanel = null;

                    if (menuState != null)
                    {
                        LoadMainMenu(menuState.Value, true);
                    }
                });
			}
        }

		public void LoadStore(TemplateStoreManager.ProductClass productClass, Action completionAction = null, Action closedAction = null)
		{
			var panelOperation = new DefaultAsynchronousOperation<StorePanel>(panel => { storePanel = panel; storePanel.menuState = CloseMainMenu(true); if (closedAction != null) { Action closedEvent = null; closedEvent = () =>
			{
				closedAction();
				storePanel.closedEvent -= closedEvent;
			}; storePanel.closedEvent += closedEvent; } HideBannerAdvert(); });

            var data = new StorePanelData(productClass, StoreManager.ProductMap);

            UiManager.Load("uiscene_store", this, data, panelOperation, null, () => { 
                AnalyticsManager.LogStoreOpened(productClass);

                if (completionAction != null)
                {
                    completionAction();
                }
            });
		}

        TipsPanel tipsPanel;

        private void LoadTips(AssetManager.IHandle parentHandle)
		{
            DefaultAsynchronousOperation<TipsPanel> panelOperation = default(DefaultAsynchronousOperation<TipsPanel>);
            panelOperation.completionAction += panel => tipsPanel = panel;

			UiManager.Load("uiscene_tips", this, panelOperation, parentHandle);
		}

        private void ShowStreakTips()
        {
			var list = new List<Tip>();

            list.Add(new Tip("loc_template_tip_title_0", "loc_template_tip_description_0"));
            list.Add(new Tip("loc_template_tip_title_1", "loc_template_tip_description_1"));
            list.Add(new Tip("loc_template_tip_title_2", "loc_template_tip_description_2"));

			tipsPanel.SetTipList(list);
        }

        class BonusPanel : TemplateUiManager.Panel
        {
            private readonly UiDataPanelBonus PanelData;
            private Action successAction;
            private Action failureAction;
            private string placement;

            public BonusPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelBonus>();
            }

            public override void OnClose(bool recycle)
            {
            }

            public override void Setup(bool recycled, TemplateGameManager gameManager)
            {
                if (!recycled)
                {
                    PanelData.rootCanvas.disabled.Value = true;

                    PanelData.bonusAnimate.reachedStartOfPlaybackEvent += () => {
                        PanelData.rootCanvas.disabled.Value = true;
                    };

                    PanelData.closeButton.pressedAction += () => {
                        PanelData.bonusAnimate.AnimateState = UiDataStorageNodeAnimate.State.Backward;

                        if (failureAction != null)
                            failureAction();
                    };

                    PanelData.proceedButton.pressedAction += () => {
                        PanelData.bonusAnimate.AnimateState = UiDataStorageNodeAnimate.State.Backward;

                        gameManager.ShowRewardedAdvert(AdvertServedReason.Bonus, successAction, failureAction, true);
                    };
                }
            }

            public void Show(Action onSuccess, Action onFailure, string placement)
            {
                PanelData.bonusAnimate.AnimateState = UiDataStorageNodeAnimate.State.Forward;
                PanelData.rootCanvas.disabled.Value = false;

                this.successAction = onSuccess;
                this.failureAction = onFailure;
                this.placement = placement;
            }
        }
        
        class BusyPanel : TemplateUiManager.Panel
        {
            private readonly UiDataPanelBusy PanelData;

            private bool disabled;

            public BusyPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelBusy>();
            }

            public override void OnClose(bool recycle)
            {
            }

			public override void Setup(bool recycled, TemplateGameManager gameManager)
			{
                Visible = false;
			}

            public void Show(string message)
            {
                Visible = true;
                PanelData.messageText.text.Value = message;
            }

            public bool Visible
            {
                get { return !disabled; }
                set
                {
                    disabled = !value;

                    PanelData.rootCanvas.disabled.Value = disabled;

                    if (!value)
                    {
                        PanelData.messageText.text.Unset();
                    }
                }
            }
        }

        class ContinuePanelData : TemplateUiManager.IPanelData
        {
            public readonly MenuState State;
            public readonly ContinueButton ButtonsState;
            public readonly Action Continue;
            public readonly Action<SkipType> Skip;
            public readonly Action Bypass;
            public readonly string BypassText;

            public ContinuePanelData(MenuState menuState, ContinueButton buttonsState, Action continueAction, Action<SkipType> skipAction, Action bypassAction, string bypassText)
            {
                State = menuState;
                ButtonsState = buttonsState;
                Continue = continueAction;
                Skip = skipAction;
                Bypass = bypassAction;
                BypassText = bypassText;
            }
        }

        class ContinuePanel : TemplateUiManager.Panel<ContinuePanelData>
        {
            private readonly UiDataPanelContinue PanelData;
            private ContinuePanelData ContinueData;
            private TemplateGameManager gameManager;

            public ContinuePanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelContinue>();
            }

            private void Continue()
            {
                gameManager.CloseContinue();

                ContinueData.Continue();
            }

            private void Skip()
            {
                gameManager.CloseContinue();
                ContinueData.Skip(SkipType.Default);
            }

            private void SkipIap()
            {
                ContinueData.Skip(SkipType.Iap);
            }

            private void Bypass()
            {
                gameManager.CloseContinue();

                ContinueData.Bypass();
            }

            private void Share()
            {
                gameManager.ContinueShare();
            }

            public override void OnClose(bool recycle)
            {
                PanelData.continueButton.pressedAction -= Continue;
                PanelData.skipButton.pressedAction -= Skip;
                PanelData.skipButtonIAP.pressedAction -= SkipIap;
                PanelData.noThanksButton.pressedAction -= Bypass;
                PanelData.shareButton.pressedAction -= Share;
            }

            public override void Setup(bool recycled, TemplateGameManager ownerGameManager, ContinuePanelData data)
            {
                var state = data.State;
                PanelData.continueState.ClearState();
                PanelData.continueState.SetState(data.ButtonsState);

                ContinueData = data;
                gameManager = ownerGameManager;

                if (string.IsNullOrEmpty(data.BypassText))
                    PanelData.noThanksText.text.Unset();
                else
                    PanelData.noThanksText.text.Value = data.BypassText;

                PanelData.continueButton.pressedAction += Continue;
                PanelData.skipButton.pressedAction += Skip;
                PanelData.skipButtonIAP.pressedAction += SkipIap;
                PanelData.noThanksButton.pressedAction += Bypass;
                PanelData.shareButton.pressedAction += Share;

                PanelData.score.SetNumber(gameManager.Score);
                PanelData.highScore.SetNumber(gameManager.HighScore);
                PanelData.menuSelector.CurrentState = state;

                PanelData.scoreSelector.CurrentBooleanState = !gameManager.RuntimeConfiguration.gameSettings.disableScoreDisplay;

                var iapManager = gameManager.IapManager;

                if (iapManager.ContinueSkipSupported)
                {
                    PanelData.skipPrice.text.Value = iapManager.ContinueSkipPrice;
                }
            }
        }

        class GdprPanelData : TemplateUiManager.IPanelData
        {
            public readonly GdprMode Mode;

            public GdprPanelData(GdprMode gdprMode)
            {
                Mode = gdprMode;
            }
        }

		class GdprPanel : TemplateUiManager.Panel<GdprPanelData>, IDebugLogType
		{
			private readonly UiDataPanelGdpr PanelData;
            private TemplateGameManager gameManager;
			private bool delete;
            private string name;
            private string email;

			public MenuState? menuState;

            private AdvertManager AdvertManager { get { return gameManager.AdvertManager; } }
            private bool AgeConfirmed { get { return gameManager.GdprAgeConfirmed; } }

            public GdprPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
				PanelData = GetPanelData<UiDataPanelGdpr>();
			}

			public override void OnClose(bool recycle)
			{
                PanelData.acceptButton.pressedAction -= OnClose;
                PanelData.rejectButton.pressedAction -= OnReject;
                PanelData.settingsButton.pressedAction -= OnSettings;
                PanelData.informationButton.pressedAction -= OnInformation;
                PanelData.closeButton.pressedAction -= OnClose;
                PanelData.ageSwitch.toggledAction -= OnAgeToggled;
                PanelData.backButton.pressedAction -= OnBack;
                PanelData.forgetButton.pressedActionShared -= OnAccess;
                PanelData.accessButton.pressedActionShared -= OnAccess;
                PanelData.nameButton.changedActionWithValue -= OnNameChanged;
                PanelData.emailButton.changedActionWithValue -= OnEmailChanged;
                PanelData.policyButton.pressedActionShared -= OnUrl;
                PanelData.partnerButton.pressedActionShared -= OnUrl;
                PanelData.iosResetButton.pressedActionShared -= OnUrl;
                PanelData.androidResetButton.pressedActionShared -= OnUrl;
                PanelData.sendButton.pressedAction -= OnSend;

                ShutdownAdvertisingIdentifier();
			}

			public override void Setup(bool recycled, TemplateGameManager ownerGameManager, GdprPanelData data)
			{
                gameManager = ownerGameManager;

                PanelData.modeSelector.CurrentState = data.Mode;
                PanelData.fadeAnimate.AnimateState = UiDataStorageNodeAnimate.State.Forward;

                PanelData.acceptButton.pressedAction += OnClose;
                PanelData.rejectButton.pressedAction += OnReject;
                PanelData.settingsButton.pressedAction += OnSettings;
                PanelData.informationButton.pressedAction += OnInformation;
                PanelData.closeButton.pressedAction += OnClose;
                PanelData.ageSwitch.toggledAction += OnAgeToggled;
                PanelData.backButton.pressedAction += OnBack;
                PanelData.forgetButton.pressedActionShared += OnAccess;
                PanelData.accessButton.pressedActionShared += OnAccess;
                PanelData.nameButton.changedActionWithValue += OnNameChanged;
                PanelData.emailButton.changedActionWithValue += OnEmailChanged;
                PanelData.policyButton.pressedActionShared += OnUrl;
                PanelData.partnerButton.pressedActionShared += OnUrl;
                PanelData.iosResetButton.pressedActionShared += OnUrl;
                PanelData.androidResetButton.pressedActionShared += OnUrl;
                PanelData.sendButton.pressedAction += OnSend;

                SetupAdvertisingIdentifier();
                SetupAgeAccess();
                SetupAccessSend();
            }

            private void SetupAdvertisingIdentifier()
			{
                ClearAdvertIdentifier();

                AdvertManager.RegisterIdentifierReadyAction(RefreshAvailability);
				AdvertManager.RegisterIdentifierReadyAction(RefreshAdvertIdentifier);
                AdvertManager.RegisterIdentifierReadyAction(RefreshOptions);
			}

			private void ClearAdvertIdentifier()
			{
                PanelData.idfaText.text.Unset();
                PanelData.limitedSelector.CurrentBooleanState = false;
                PanelData.adsSwitch.pressEnabled.Value = false;
                PanelData.forgetButton.pressEnabled.Value = false;
                PanelData.accessButton.pressEnabled.Value = false;
            }

            private void RefreshAvailability()
            {
                if (!AdvertManager.TrackingEnabled)
                {
                    var state = PanelData.modeSelector.CurrentState;

                    if (state == GdprMode.Access)
                    {
                        PanelData.modeSelector.CurrentState = GdprMode.Information;
                    }
                }
            }

			private void RefreshAdvertIdentifier()
			{
                PanelData.idfaText.text.Value = AdvertManager.Identifier;

                if (AdvertManager.TrackingEnabled)
                {
					PanelData.limitedSelector.CurrentBooleanState = false;
                    PanelData.adsSwitch.pressEnabled.Value = AgeConfirmed;
                    PanelData.forgetButton.pressEnabled.Value = true;
                    PanelData.accessButton.pressEnabled.Value = true;
                }
                else
                {
					PanelData.limitedSelector.CurrentBooleanState = true;
                    PanelData.adsSwitch.pressEnabled.Value = false;
                    PanelData.forgetButton.pressEnabled.Value = Application.isEditor;
                    PanelData.accessButton.pressEnabled.Value = Application.isEditor;
                }
            }

            public override void OnPause(bool paused)
            {
                base.OnPause(paused);

                if (paused)
                {
                    ClearAdvertIdentifier();
                }
            }

            private void ShutdownAdvertisingIdentifier()
            {
				AdvertManager.UnregisterIdentifierReadyAction(RefreshOptions);
				AdvertManager.UnregisterIdentifierReadyAction(RefreshAdvertIdentifier);
                AdvertManager.UnregisterIdentifierReadyAction(RefreshAvailability);
            }

            private void RefreshOptions()
            {
                PanelData.analyticsSwitch.state.Value = gameManager.AcceptedGdprAnalytics;
                PanelData.adsSwitch.state.Value = gameManager.AcceptedGdprAds && AdvertManager.TrackingEnabled;
            }

            private void SetupAgeAccess()
			{
                PanelData.acceptButton.pressEnabled.Value = gameManager.GdprAgeConfirmed;
			}

            private void SetupAccessSend()
            {
                PanelData.sendButton.pressEnabled.Value = !string.IsNullOrEmpty(name) && EmailHelper.ValidateAddress(ref email);
            }

			private void OnClose()
			{
                bool analyticsAccepted = PanelData.analyticsSwitch.state.Value;
                bool adsAccepted = PanelData.adsSwitch.state.Value;

                bool rejectedAnalytics = gameManager.AcceptedGdprAnalytics && !analyticsAccepted;
                bool rejectedAds = gameManager.AcceptedGdprAds && !adsAccepted;

                gameManager.AcceptedGdprAnalytics = analyticsAccepted;
				gameManager.AcceptedGdprAds = adsAccepted;
				gameManager.CompletedGdpr = true;

                gameManager.UpdateGdpr();

				PanelData.fadeAnimate.AnimateState = UiDataStorageNodeAnimate.State.Backward;

                if (gameManager.AcceptedAllGdpr)
                {
                    Close();
                }
                else if (PanelData.modeSelector.CurrentState == GdprMode.Welcome)
				{
					PanelData.modeSelector.CurrentState = GdprMode.Confirm;
				}
				else if(PanelData.modeSelector.CurrentState == GdprMode.Confirm)
                {
					Close(() => {
						gameManager.LoadGdprBanner();
					});
                }
				else
				{
					Close(() => {
						if (rejectedAnalytics | rejectedAds)
						{
							gameManager.LoadGdprBanner();
						}
					});
				}
			}

            private void Close(Action closeAction = null)
            {
                Action<string> onCloseComplete = null;

                onCloseComplete = state => {
                    PanelData.modeSelector.stateCompleteAction -= onCloseComplete;

					gameManager.CloseGdpr();

                    if (closeAction != null)
						closeAction();
                };

				PanelData.modeSelector.stateCompleteAction += onCloseComplete;
                PanelData.modeSelector.CurrentState = GdprMode.None;
            }

			private void OnReject()
			{
				var state = PanelData.modeSelector.CurrentState;

				if (state == GdprMode.BasicWelcome)
				{
					PanelData.modeSelector.CurrentState = GdprMode.BasicConfirm;
				}
			}

			private void OnAccess(UiDataStorageNodeButton button)
			{
				delete = button == PanelData.forgetButton;

				PanelData.modeSelector.CurrentState = GdprMode.Access;
				PanelData.accessTitleText.text.Value = delete ? PanelData.deleteTitle : PanelData.accessTitle;
			}

			private void OnBack()
			{
				var state = PanelData.modeSelector.CurrentState;

				if (state == GdprMode.Information)
				{
					PanelData.modeSelector.CurrentState = GdprMode.Settings;
				}
				else if (state == GdprMode.Access)
				{
					PanelData.modeSelector.CurrentState = GdprMode.Information;
				}
			}

			private void OnNameChanged(string value)
			{
				name = value;

				SetupAccessSend();
			}

			private void OnEmailChanged(string value)
			{
				email = value;

				SetupAccessSend();
			}

            private void OnUrl(UiDataStorageNodeUrlButton urlData)
            {
                string closeText = gameManager.DataManager.ConvertLocalisationText(PanelData.webClose);

                WebView.OpenWebView(urlData.Url, urlData.Title, closeText, true, true, WebView.Orientation.Unspecified);
            }

			private void OnSend()
			{
                if (AdvertManager.IdentifierReady)
                {
					string recipient = "dataprotection@requests.example";
                    string identifier = AdvertManager.Identifier;
					string mode = delete ? "Delete" : "Access";
					string platform = PanelData.deviceSelector.CurrentStateString;
					string subject = mode + " my data [" + identifier + "]";
					string message = "mode: " + mode + "\nname: " + name + "\nemail: " + email + "\nadvertising_identifier: [" + identifier + "]\nplatform: " + platform + "\ngame: " + Application.productName;

					EmailHelper.SendEmail(recipient, subject, message);

                    OnBack();
                }
			}

			private void OnInformation()
			{
                PanelData.modeSelector.CurrentState = GdprMode.Information;
			}

			private void OnSettings()
			{
                PanelData.modeSelector.CurrentState = GdprMode.Settings;
			}

			private void OnAgeToggled()
			{
                gameManager.GdprAgeConfirmed = PanelData.ageSwitch.state.Value;

                SetupAgeAccess();

                if (AdvertManager.IdentifierReady)
                {
					RefreshAdvertIdentifier();
				}
            }
		}

        class GdprBannerPanelData : TemplateUiManager.IPanelData
        {
            public GdprBannerPanelData()
            {
            }
        }

        class GdprBannerPanel : TemplateUiManager.Panel<GdprBannerPanelData>
        {
            private readonly UiDataPanelGdprBanner PanelData;
			private TemplateGameManager gameManager;

            public GdprBannerPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelGdprBanner>();
            }

            public override void OnClose(bool recycle)
            {
                PanelData.settingsButton.pressedAction -= OnSettings;
                PanelData.closeButton.pressedAction -= OnClose;
            }

            public override void Setup(bool recycled, TemplateGameManager ownerGameManager, GdprBannerPanelData data)
            {
                gameManager = ownerGameManager;

		        PanelData.settingsButton.pressedAction += OnSettings;
		        PanelData.closeButton.pressedAction += OnClose;
            }

			private void OnClose()
			{
                gameManager.CloseGdprBanner();
            }

            private void OnSettings()
			{
                gameManager.CloseGdprBanner();
				gameManager.ShowGdpr(GdprMode.Settings);
			}
		}

        public class MainMenuPanelData : TemplateUiManager.IPanelData
        {
            public readonly MenuState State;

            public MainMenuPanelData(MenuState menuState)
            {
                State = menuState;
            }
        }

        protected class MainMenuPanel : TemplateUiManager.Panel<MainMenuPanelData>
        {
            public readonly IScene Scene;
            public readonly UiDataPanelMainMenu PanelData;

            public MenuState MenuState { get; private set; }

            public MainMenuPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                Scene = uiScene;
                PanelData = GetPanelData<UiDataPanelMainMenu>();
            }

            private int GameCount
            {
                get { return PlayerPrefs.GetInt(MainMenuPanelGameCountKey, 0); }
                set { PlayerPrefs.SetInt(MainMenuPanelGameCountKey, value); }
            }

            private int PromotionCount
            {
                get { return PlayerPrefs.GetInt(MainMenuPanelPromotionCountKey, 0); }
                set { PlayerPrefs.SetInt(MainMenuPanelPromotionCountKey, value); }
            }

            private bool storeAvailable;

            private bool BounceAndBadgeCombined(TemplateStoreManager storeManager, UiDataStorageNodeBounce bounce, UiDataStorageNodeSelectorToggle badgeSelector, UiDataStorageNodeNumberText badgeText, bool bounceAllowed)
            {
                if (storeManager.ShowCombined)
                {
                    int count = 0;

                    storeManager.ForEachCombined(productClass => {
                        count += storeManager.GetAffordableProductCount(productClass);
                    });

                    if (count > 0)
                    {
                        bounce.animation.Value = bounceAllowed ? UiDataStorageNodeBounce.Animation.Level1 : UiDataStorageNodeBounce.Animation.None;

                        badgeSelector.CurrentBooleanState = true;
                        badgeText.SetNumber(count);

                        return true;
                    }
                    else
                    {
                        bounce.animation.Value = UiDataStorageNodeBounce.Animation.None;

                        badgeSelector.CurrentBooleanState = false;
                    }
                }

                return false;
            }

			private bool BounceAndBadgeProductClass(TemplateStoreManager storeManager, TemplateStoreManager.ProductClass productClass, UiDataStorageNodeBounce bounce, UiDataStorageNodeSelectorToggle badgeSelector, UiDataStorageNodeNumberText badgeText, bool bounceAllowed)
            {
                if (storeManager.ShowProductClass(productClass))
                {
                    int count = storeManager.GetAffordableProductCount(productClass);

                    if (count > 0)
                    {
                        bounce.animation.Value = bounceAllowed ? UiDataStorageNodeBounce.Animation.Level1 : UiDataStorageNodeBounce.Animation.None;

                        badgeSelector.CurrentBooleanState = true;
                        badgeText.SetNumber(count);

                        return true;
                    }
                    else
                    {
                        bounce.animation.Value = UiDataStorageNodeBounce.Animation.None;

                        badgeSelector.CurrentBooleanState = false;
                    }
                }

                return false;
            }

            private void StopBounce()
            {
                if(storeAvailable)
                {
                    PanelData.storeCombinedBounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                    PanelData.storeBasicBounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                    PanelData.storePremiumBounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                    PanelData.storeEnvironmentBounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                    PanelData.storeSpecialBounce.animation.Value = UiDataStorageNodeBounce.Animation.None;
                }
            }

            private bool BounceAndBadge(TemplateStoreManager storeManager)
            {
                bool badgeShown = false;

                badgeShown |= BounceAndBadgeProductClass(storeManager, TemplateStoreManager.ProductClass.Environment, PanelData.storeEnvironmentBounce, PanelData.storeEnvironmentButtonBadgeSelector, PanelData.storeEnvironmentBadgeText, !badgeShown);
                badgeShown |= BounceAndBadgeProductClass(storeManager, TemplateStoreManager.ProductClass.Special, PanelData.storeSpecialBounce, PanelData.storeSpecialButtonBadgeSelector, PanelData.storeSpecialBadgeText, !badgeShown);
                badgeShown |= BounceAndBadgeProductClass(storeManager, TemplateStoreManager.ProductClass.Premium, PanelData.storePremiumBounce, PanelData.storePremiumButtonBadgeSelector, PanelData.storePremiumBadgeText, !badgeShown);
                badgeShown |= BounceAndBadgeProductClass(storeManager, TemplateStoreManager.ProductClass.Basic, PanelData.storeBasicBounce, PanelData.storeBasicButtonBadgeSelector, PanelData.storeBasicBadgeText, !badgeShown);
                badgeShown |= BounceAndBadgeCombined(storeManager, PanelData.storeCombinedBounce, PanelData.storeCombinedButtonBadgeSelector, PanelData.storeCombinedBadgeText, !badgeShown);

                return badgeShown;
            }

            private void OnCurrencyChange(TemplateStoreManager.CurrencyChangeNotification notification)
			{
                BounceAndBadge(notification.Manager);
            }

            private bool EnableProductClass(TemplateGameManager gameManager, TemplateStoreManager.ProductClass productClass, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId buttonId, UiDataStorageNodeButton button, UiDataStorageNodeText text, UiDataStorageNodeImage textBackingImage)
            {
                var storeManager = gameManager.StoreManager;

                if (storeManager.ShowProductClass(productClass))
                {
                    PanelData.navigationButtonMask.SetState(buttonId);

                    button.pressedAction += () => {
                        gameManager.LoadStore(productClass);
                    };

                    var subtitle = storeManager.GetProductClassMenuSubtitle(productClass);

                    text.text.Value = subtitle;
                    textBackingImage.disabled.Value = string.IsNullOrEmpty(subtitle);

                    return true;
                }

                return false;
            }

            private bool EnableCombined(TemplateGameManager gameManager, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId buttonId, UiDataStorageNodeButton button, UiDataStorageNodeText text, UiDataStorageNodeImage textBackingImage)
            {
                var storeManager = gameManager.StoreManager;

                if (storeManager.ShowCombined)
                {
                    PanelData.navigationButtonMask.SetState(buttonId);

                    button.pressedAction += () => {
                        gameManager.LoadStore(storeManager.CombinedProductClass);
                    };

                    var subtitle = storeManager.CombinedMenuSubtitle;

                    text.text.Value = subtitle;
                    textBackingImage.disabled.Value = string.IsNullOrEmpty(subtitle);

                    return true;
                }

                return false;
            }

            private bool SetStoreAvailability(TemplateGameManager gameManager)
            {
                bool storeButtonEnabled = false;

                storeButtonEnabled |= EnableCombined(gameManager, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.StoreCombined, PanelData.storeCombinedButton, PanelData.storeCombinedText, PanelData.storeCombinedTextBackingImage);
                storeButtonEnabled |= EnableProductClass(gameManager, TemplateStoreManager.ProductClass.Basic, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.StoreBasic, PanelData.storeBasicButton, PanelData.storeBasicText, PanelData.storeBasicTextBackingImage);
                storeButtonEnabled |= EnableProductClass(gameManager, TemplateStoreManager.ProductClass.Premium, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.StorePremium, PanelData.storePremiumButton, PanelData.storePremiumText, PanelData.storePremiumTextBackingImage);
                storeButtonEnabled |= EnableProductClass(gameManager, TemplateStoreManager.ProductClass.Special, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.StoreSpecial, PanelData.storeSpecialButton, PanelData.storeSpecialText, PanelData.storeSpecialTextBackingImage);
                storeButtonEnabled |= EnableProductClass(gameManager, TemplateStoreManager.ProductClass.Environment, UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.StoreEnvironment, PanelData.storeEnvironmentButton, PanelData.storeEnvironmentText, PanelData.storeEnvironmentTextBackingImage);

                return storeButtonEnabled;
            }

            private void SetupIap(TemplateGameManager gameManager)
			{
                Action<string, UnityEngine.Purchasing.PurchaseFailureReason> onFailure = (id, failureReason) => {
					gameManager.Busy = false;
				};

				PanelData.noAdsButton.pressEnabled.Value = false;
				PanelData.restoreButton.pressEnabled.Value = false;

				gameManager.IapManager.RegisterNoAdsAvailableAction(() => { 
					PanelData.noAdsButton.pressEnabled.Value = true;
                    PanelData.restoreButton.pressEnabled.Value = true;
				});

				PanelData.noAdsButton.pressedAction += () => {
					var iapManager = gameManager.IapManager;

					if (iapManager.PurchaseNoAdsAndConfirm(id => { gameManager.Busy = false; PanelData.navigationButtonMask.UnsetState(UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.NoAds); gameManager.HideBannerAdvert(); }, onFailure))
						gameManager.Busy = true;
				};
            }

            public override void OnClose(bool recycle)
            {
                if (!recycle)
                {
                    StopListener<NotificationSingleTouchAndLift>(this);
                }

                StopListener<TemplateStoreManager.CurrencyChangeNotification>(this);
                
                StopBounce();

                ShutdownSettings();
            }

            private void ShutdownSettings()
            {
                if (PanelData.settingsMenuSelector.CurrentBooleanState)
                {
                    PanelData.settingsMenuAnimate.ReachedStartOfPlayback();
                }
            }

			private void SetupSettings(TemplateGameManager gameManager)
			{
                if (gameManager.RuntimeConfiguration.gameSettings.showSettings)
                {
                    PanelData.navigationButtonMask.SetState(UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.Settings);
                }

                PanelData.settingsMenuAnimate.reachedStartOfPlaybackEvent += () => {
                    gameManager.PauseGame(false);
					PanelData.settingsMenuSelector.CurrentBooleanState = false;
                };

                PanelData.settingsButton.pressedAction += () => ShowSettings(gameManager);

                PanelData.settingsCloseButton.pressedUpAction += () => ShowSettings(gameManager, false);

                if (gameManager.RuntimeConfiguration.gameSettings.enableSound)
                {
					PanelData.settingsAvailability.SetState(TemplateGameManager.SettingsAvailability.Sound);
                }

                if (gameManager.RuntimeConfiguration.gameSettings.enableMusic)
                {
                    PanelData.settingsAvailability.SetState(TemplateGameManager.SettingsAvailability.Music);
                }

                if (HapticFeedback.Available)
                {
					PanelData.settingsAvailability.SetState(TemplateGameManager.SettingsAvailability.Haptic);
                }

                if (gameManager.RuntimeConfiguration.gameSettings.showPlayerName)
                {
                    PanelData.settingsAvailability.SetState(TemplateGameManager.SettingsAvailability.Name);
                }

				PanelData.soundButton.pressedAction += () => {
                    PanelData.soundEnabledSelector.CurrentBooleanState = gameManager.SoundEnabled = !gameManager.SoundEnabled;
                    PanelData.musicEnabledSelector.CurrentBooleanState = gameManager.MusicEnabled && gameManager.SoundEnabled;
				};

				PanelData.musicButton.pressedAction += () => {
                    gameManager.MusicEnabled = !gameManager.MusicEnabled;
                    PanelData.musicEnabledSelector.CurrentBooleanState = gameManager.MusicEnabled && gameManager.SoundEnabled;
                };

				PanelData.hapticButton.pressedAction += () => {
                    PanelData.hapticEnabledSelector.CurrentBooleanState = gameManager.HapticEnabled = !gameManager.HapticEnabled;
				};

                PanelData.nameButton.pressedAction += () => {
					gameManager.KeyboardManager.OpenKeyboard(gameManager.PlayerName, name => {
						PanelData.nameText.text.Value = gameManager.PlayerName = name;
					});
				};

                Action refreshGdpr = () => {
                    if (gameManager.GdprApplicable)
                    {
						PanelData.settingsAvailability.SetState(TemplateGameManager.SettingsAvailability.Gdpr);
                    }
                    else
                    {
						PanelData.settingsAvailability.UnsetState(TemplateGameManager.SettingsAvailability.Gdpr);
                    }
                };

				PanelData.gdprButton.pressedAction += () => {
					gameManager.CloseGdprBanner();

					gameManager.ShowGdpr(GdprMode.Settings);
				};

				gameManager.AdvertManager.RegisterActivatedAction(refreshGdpr);
				gameManager.AdvertManager.RegisterFailedAction(refreshGdpr);
            }

            private void ShowSettings(TemplateGameManager gameManager, bool show = true)
            {
				if (show)
				{
					if (!PanelData.settingsMenuSelector.CurrentBooleanState)
					{
						gameManager.PauseGame(true);

						PanelData.settingsMenuSelector.CurrentBooleanState = true;
						PanelData.settingsMenuAnimate.AnimateState = UiDataStorageNodeAnimate.State.Forward;
					}
				}
                else
				{
                    PanelData.settingsMenuAnimate.AnimateState = UiDataStorageNodeAnimate.State.Backward;
				}
            }

            public override void Setup(bool recycled, TemplateGameManager gameManager, MainMenuPanelData data)
            {
                MenuState = data.State;

				if (!recycled)
				{
					PanelData.startButton.pressedAction += () => {
						gameManager.CloseMainMenu();

						if (gameManager.GameState != State.Reset)
							throw new InvalidOperationException("Game cannot be started from the: " + gameManager.GameState + ": state");

                        gameManager.HandleStartGame(StartGameReason.NewGame);
					};

					PanelData.extraLifeButton.pressedAction += () => {
						gameManager.ShowExtraLifeAdvert();
						PanelData.extraLifeSelector.CurrentBooleanState = false;
					};

                    System.Action<NotificationAdvertLoaded> receiveAdvertLoadedEvent = notification => {
                        if (notification.AdvertType == AdType.VideoReward)
                        {
                            PanelData.extraLifeSelector.CurrentBooleanState = gameManager.ExtraLifeAvailable;
                        }
                    };

					Listen<NotificationAdvertLoaded>(this, receiveAdvertLoadedEvent);

                    SetupIap(gameManager);

					if (SetStoreAvailability(gameManager))
					{
                        storeAvailable = true;
					}
					else
					{
						PanelData.currencySelector.CurrentBooleanState = false;
					}

                    System.Action<NotificationStoreChange> receiveStoreChangeEvent = notification =>
                    {
                        PanelData.currency.SetNumber(gameManager.StoreManager.Currency);
                    };

                    Listen<NotificationStoreChange>(this, receiveStoreChangeEvent);

					PanelData.leaderboardButton.pressedAction += () => {
						gameManager.DisplayLeaderboard();
                    };
    
					SetupSettings(gameManager);

					if (gameManager.LeaderboardVisible)
						PanelData.navigationButtonMask.SetState(UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.Leaderboards);
				}

				PanelData.soundEnabledSelector.CurrentBooleanState = gameManager.SoundEnabled;
				PanelData.musicEnabledSelector.CurrentBooleanState = gameManager.MusicEnabled;
				PanelData.hapticEnabledSelector.CurrentBooleanState = gameManager.HapticEnabled;
                PanelData.nameText.text.Value = gameManager.PlayerName;
				PanelData.settingsMenuSelector.CurrentBooleanState = false;

                BounceAndBadge(gameManager.StoreManager);

                if (storeAvailable)
                {
                    Listen<TemplateStoreManager.CurrencyChangeNotification>(this, OnCurrencyChange);
                    EnableRewardButton(gameManager, recycled);
                }

                if (gameManager.RuntimeConfiguration.gameSettings.neverDisplayLogo || (PanelData.logo.sprite.Assigned && PanelData.logo.sprite.Value == null))
                {   
                    EnableLogo(false);
                }
                else
                {
                    if (gameManager.RuntimeConfiguration.gameSettings.disableLogoAfterPlay)
                    {
                        if (MenuState != MenuState.FirstLaunch && MenuState != MenuState.Launch)
                        {
                            EnableLogo(false);
                        }
                    }
                    else
                    {
                        EnableLogo(MenuState != MenuState.LevelComplete);
                    }
                }

                EnableMusicButton(gameManager.SoundEnabled);
                
                PanelData.musicEnabledSelector.CurrentBooleanState = gameManager.MusicEnabled && gameManager.SoundEnabled;
                PanelData.streakSelector.CurrentState = UiDataStorageNodeSelectorToggle.State.Off;
                PanelData.scoreSelector.CurrentBooleanState = !gameManager.RuntimeConfiguration.gameSettings.disableScoreDisplay;

                if (storeAvailable)
                {
                    PanelData.currency.SetNumber(gameManager.StoreManager.Currency);
                }
                PanelData.highScore.SetNumber(gameManager.HighScore);
                PanelData.previousScore.SetNumber(gameManager.PreviousScore);
                PanelData.stateSelector.CurrentState = MenuState;
                PanelData.bannerSelector.CurrentState = gameManager.RuntimeConfiguration.menuBannerSetting;
                PanelData.extraLifeSelector.CurrentBooleanState = gameManager.ExtraLifeAvailable;

				if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight)
				{
                    PanelData.bannerSelector.CurrentState = RuntimeConfiguration.BannerSetting.Default;
				}

                var startButtonSelector = PanelData.startButtonSelector;

				if (MenuState == MenuState.LevelComplete)
				{
					startButtonSelector.CurrentBooleanState = false;
				}
                else
                {
					var settings = gameManager.RuntimeConfiguration.gameSettings;

					startButtonSelector.CurrentBooleanState = ((!settings.autoStartGame || (MenuState != MenuState.FirstLaunch && MenuState != MenuState.Launch)) && (!settings.autoRestartGame || MenuState == MenuState.FirstLaunch || MenuState == MenuState.Launch));
                }
            }

            private void EnableRewardButton(TemplateGameManager gameManager, bool recycled)
            {
                var storeManager = gameManager.StoreManager;

                if (gameManager.CanShowAdvert(AdType.VideoReward))
                {
                    PanelData.navigationButtonMask.SetState(UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.Reward);
                    PanelData.rewardAmountText.SetNumber(storeManager.RewardCurrency);
                }

                if (!recycled)
                {
                    PanelData.rewardButton.pressedAction += () => {
                        PanelData.navigationButtonMask.UnsetState(UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId.Reward);
                        gameManager.ShowRewardedAdvert(AdvertServedReason.Store, () => {
                            storeManager.AwardCurrency(storeManager.RewardCurrency);

                            PanelData.currency.SetNumber(gameManager.StoreManager.Currency);
                        }, null, true);
                    };
                }
            }

            public void EnableLogo(bool enable)
			{
                PanelData.logo.disabled.Value = !enable;
			}

			public void EnableMusicButton(bool enable)
			{
                PanelData.musicButton.pressEnabled.Value = enable;
			}

            public bool Disabled
            {
                get { return PanelData.rootCanvas.disabled.Value; }
                set { PanelData.rootCanvas.disabled.Value = value; }
            }
        }

        class StorePanelData : TemplateUiManager.IPanelData
        {
			public readonly TemplateStoreManager.ProductClass InitialProductClass;

            public readonly Dictionary<TemplateStoreManager.ProductClass, List<TemplateStoreManager.Product>> ProductMap;

            public StorePanelData(TemplateStoreManager.ProductClass productClass, Dictionary<TemplateStoreManager.ProductClass, List<TemplateStoreManager.Product>> storeProductMap)
            {
				InitialProductClass = productClass;

                ProductMap = storeProductMap;
            }
        }

        class StorePanel : TemplateUiManager.Panel<StorePanelData>
        {
            private readonly UiDataPanelStore PanelData;
            List<UiDataStorageNodeList> gridList;
            Dictionary<TemplateStoreManager.Product, ProductCell> productCellMap;
            Dictionary<int, TemplateStoreManager.ProductClass> pageClassMap;

            private Dictionary<int, List<TemplateStoreManager.Product>> pageProductMap;

            class ProductCell
            {
                public readonly UiDataStorageNodeSelectorStoreProductState StateSelector;
                public readonly UiDataStorageNodeTransform Transform;
                public readonly UiDataStorageNodeImage Image;

                public ProductCell(UiDataStorageNodeSelectorStoreProductState productStateSelector, UiDataStorageNodeTransform productTransform, UiDataStorageNodeImage productImage)
                {
                    StateSelector = productStateSelector;
                    Transform = productTransform;
                    Image = productImage;
                }
            }

			public event Action closedEvent;

            public StorePanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelStore>();

				productCellMap = new Dictionary<TemplateStoreManager.Product, ProductCell>();
				pageClassMap = new Dictionary<int, TemplateStoreManager.ProductClass>();
				pageProductMap = new Dictionary<int, List<TemplateStoreManager.Product>>();
                gridList = new List<UiDataStorageNodeList>();
            }

			public bool Changed
			{
                get { return modified; }
			}

			int CurrentPage
			{
				get { return PanelData.productsPageSnap.FirstInstancePage; }
			}

			TemplateStoreManager.ProductClass CurrentProductClass
			{
                get { return pageClassMap[CurrentPage]; }
			}

            private void RefreshPage(TemplateStoreManager storeManager)
            {
                purchaseProductList = pageProductMap[CurrentPage].Where(item => !item.Purchased).ToList();

                var productClass = CurrentProductClass;

                EnablePurchaseButton(IsPurchaseAvailable(storeManager), storeManager.ProductClassHasIndividualCost(productClass));

                bool individualCost = storeManager.ProductClassHasIndividualCost(productClass);

                int selectableCount = storeManager.GetAffordableProductCount(productClass);

                PanelData.purchaseBadgeSelector.CurrentBooleanState = selectableCount > 0;
                PanelData.purchaseBadgeText.SetNumber(selectableCount);

                PanelData.productSelectSelector.CurrentBooleanState = individualCost;
                PanelData.productSelectText.text.Value = "SELECT " + storeManager.GetProductClassTitle(productClass);
            }

            private void PageChanged(TemplateStoreManager storeManager)
            {
                RefreshPage(storeManager);

                var productClass = CurrentProductClass;

				var individual = storeManager.ProductClassHasIndividualCost(productClass);

				PanelData.costSelector.CurrentBooleanState = !individual;
                PanelData.cost.SetNumber(storeManager.GetProductClassCost(productClass));
                PanelData.pageTitle.text.Value = storeManager.GetProductClassTitle(productClass);
                PanelData.pageSubtitle.text.Value = storeManager.GetProductClassSubtitle(productClass);
            }

			private bool IsPurchaseAvailable(TemplateStoreManager storeManager)
			{
				var productClass = CurrentProductClass;

				if (storeManager.ProductClassHasIndividualCost(productClass))
				{
					return purchaseProduct != null && purchaseProduct.Affordable;
				}
				else
				{
                    return storeManager.IsProductClassAffordable(productClass) && purchaseProductList.Count > 0;
				}
			}

            private int ProductClassPage(TemplateStoreManager.ProductClass productClass)
            {
                int page = 0;

                foreach (var pair in pageClassMap)
                {
                    if (pair.Value == productClass)
                    {
						page = pair.Key;

                        bool anyUnpurchased = false;

                        foreach (var product in pageProductMap[pair.Key])
                        {
                            if(!product.Purchased)
                            {
                                anyUnpurchased = true;
                                break;
                            }
                        }

                        if(anyUnpurchased)
                        {
                            break;
                        }
                    }
                }

				return page;
            }

			public override void OnClose(bool recycle)
			{
				if (closedEvent != null)
					closedEvent();
			}

            private void EnablePurchaseButton(bool enable, bool individualCost = false)
            {
                PanelData.purchaseBounce.animation.Value = enable ? UiDataStorageNodeBounce.Animation.Level1 : UiDataStorageNodeBounce.Animation.None;

                PanelData.purchaseButton.pressEnabled.Value = enable;
                PanelData.purchaseText.text.Value = individualCost ? BuyNowKey : UnlockRandomKey;
            }

            private bool modified;
            private bool backingOut;
            public MenuState? menuState;
			private List<TemplateStoreManager.Product> purchaseProductList;
            private TemplateStoreManager.Product purchaseProduct;

            public override void Setup(bool recycled, TemplateGameManager gameManager, StorePanelData data)
			{
                modified = false;
                backingOut = false;

                var storeManager = gameManager.StoreManager;

				if (!recycled)
				{
					int page = 0;

					foreach (var productClass in Enum.GetValues(typeof(TemplateStoreManager.ProductClass)).Cast<TemplateStoreManager.ProductClass>())
					{
						var productList = data.ProductMap[productClass];

						if (productList.Count > 0)
						{
							int count = 0;

                            var pageMode = storeManager.GetProductClassPageMode(productClass);
                            UiDataStorageNodeList pageList;
                            int productsPerPage;

                            switch (pageMode)
                            {
                                case TemplateStoreManager.PageMode.Nine:
									pageList = PanelData.pageListX9;
                                    productsPerPage = 9;
									break;

                                case TemplateStoreManager.PageMode.Four:
									pageList = PanelData.pageListX4;
                                    productsPerPage = 4;
									break;

                                default:
                                    throw new NotImplementedException();
                            }
                            
							gridList.Add(Manager.CloneListElement<UiDataStorageNodeList>(this, pageList, null, false));
							pageClassMap.Add(page, productClass);

							foreach (var product in productList)
							{
                                if (count == productsPerPage)
								{
									page++;

									count = 0;

                                    gridList.Add(Manager.CloneListElement<UiDataStorageNodeList>(this, pageList, null, false));
									pageClassMap.Add(page, productClass);
								}

								AddProduct(storeManager, page, product);

								count++;
							}

							page++;
						}
					}

					PanelData.backButton.pressedAction += () => {
						BackOut(gameManager);
                    };

					EnablePurchaseButton(false);

					PanelData.reward.SetNumber(storeManager.RewardCurrency);

                    PanelData.productsPageSnap.targetPage.Value = ProductClassPage(data.InitialProductClass);
                    PanelData.productsPageSnap.instanceRegistered += identifier => { PageChanged(storeManager); };

                    int previousPage = 0;

                    PanelData.productsPageSnap.instancePageChanged += identifier => {
                        purchaseProduct = null;
                        RefreshProductState(storeManager, pageClassMap[previousPage]);
                        previousPage = CurrentPage;
                        PageChanged(storeManager);

                        HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Medium);
                    };

					PanelData.productsPageSnap.instanceDraggedOverLimit += (identifier, limit, held) => {
						if (limit.x < 0.0f && !held)
						{
							BackOut(gameManager);
						}
					};

					PanelData.purchaseEffectBounce.finishedAction += () => {
						PanelData.purchaseEffectTransform.UnfollowOtherElement();
						PanelData.purchaseEffectBounce.animation.Unset();
					};

					PanelData.purchaseButton.pressedAction += () => {
						EnablePurchaseButton(false);

						var inputBlocker = Manager.BlockInput();

                        Action<TemplateStoreManager.Product> animationFinished = product => {
                            product.Purchase();

							var cell = productCellMap[product];
                            var productSelector = cell.StateSelector;
                            var image = cell.Image;
							productSelector.CurrentState = GetProductState(storeManager, product);
							image.sprite.Value = GetProductIcon(product);
							SetProductMaterial(image, product);
							product.Selected = true;

							RefreshProductState(storeManager);
							RefreshPage(storeManager);

							PanelData.currency.SetCountValues(PanelData.currency.RawCurrentValue, storeManager.Currency);
							PanelData.currency.animateCountDataStorage.AnimateState = UiDataStorageNodeAnimate.State.Start;
							PanelData.currency.animateCountDataStorage.AnimateState = UiDataStorageNodeAnimate.State.Forward;

                            HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Heavy);

                            if (PanelData.purchaseEffectBounceAnimation.Assigned)
							{
								PanelData.purchaseEffectTransform.FollowOtherElement(cell.Transform, UiDataStorageNodeTransform.FollowMode.Rectangle);
								PanelData.purchaseEffectBounce.animation.Value = PanelData.purchaseEffectBounceAnimation.AssignedValue;
							}

							inputBlocker.Dispose();

							if (storeManager.ShowPurchaseEffect(product.Class))
							{
								ShowPurchaseEffect(storeManager, product);
							}

							modified = true;
						};

                        var productClass = CurrentProductClass;

                        if (storeManager.ProductClassHasIndividualCost(productClass))
						{
							var product = purchaseProduct;

                            purchaseProduct = null;

                            PanelData.productSelectSelector.CurrentBooleanState = true;

							animationFinished(product);
						}
						else
						{
                            Manager.StartCoroutine(ChooseProduct(storeManager, productClass, animationFinished));
						}
					};

					PanelData.rewardButton.pressedAction += () => {
						gameManager.ShowRewardedAdvert(AdvertServedReason.Store, () => {
							storeManager.AwardCurrency(storeManager.RewardCurrency);

							PanelData.rewardButton.pressEnabled.Value = false;

							PanelData.currency.SetCountValues(PanelData.currency.RawCurrentValue, storeManager.Currency);
							PanelData.currency.animateCountDataStorage.AnimateState = UiDataStorageNodeAnimate.State.Start;
							PanelData.currency.animateCountDataStorage.AnimateState = UiDataStorageNodeAnimate.State.Forward;

                            EnablePurchaseButton(IsPurchaseAvailable(storeManager), storeManager.ProductClassHasIndividualCost(CurrentProductClass));

							modified = true;
						}, () => { PanelData.rewardButton.pressEnabled.Value = false; }, true);
					};
				}
				else
				{
                    int page = ProductClassPage(data.InitialProductClass);

                    if (page != PanelData.productsPageSnap.FirstInstancePage)
						PanelData.productsPageSnap.targetPage.Value = page;
					else
						PageChanged(storeManager);
				}

				PanelData.rewardAvailableSelector.CurrentBooleanState = gameManager.CanShowAdvert(AdType.VideoReward);
				PanelData.rewardButton.pressEnabled.Value = true;
				PanelData.currency.SetCountValues(storeManager.Currency, storeManager.Currency);
				PanelData.purchaseEffectSelector.CurrentBooleanState = false;

				Action endOfPlayback = null;

				IDisposable rootInputBlocker = Manager.BlockInput();

				endOfPlayback = () => {
					rootInputBlocker.Dispose();
					PanelData.rootAnimate.reachedEndOfPlaybackEvent -= endOfPlayback;
				};

				PanelData.rootAnimate.AnimateState = UiDataStorageNodeAnimate.State.Forward;
				PanelData.rootAnimate.reachedEndOfPlaybackEvent += endOfPlayback;
            }

			private void BackOut(TemplateGameManager gameManager)
			{
				if (!backingOut)
				{
                    gameManager.HideBannerAdvert(!gameManager.MenuBannerVisible);

					gameManager.CloseStore();

					backingOut = true;
				}
			}

			public void Close(Action completionAction)
			{
				Action startOfPlayback = null;

                IDisposable rootInputBlocker = Manager.BlockInput();

				startOfPlayback = () => {
                    rootInputBlocker.Dispose();
                    PanelData.rootAnimate.reachedStartOfPlaybackEvent -= startOfPlayback;
					if (completionAction != null)
						completionAction();
                };

				PanelData.rootAnimate.AnimateState = UiDataStorageNodeAnimate.State.Backward;
				PanelData.rootAnimate.reachedStartOfPlaybackEvent += startOfPlayback;
            }

			private void ShowPurchaseEffect(TemplateStoreManager storeManager, TemplateStoreManager.Product product)
			{
                PanelData.purchaseEffectSelector.CurrentBooleanState = true;
				PanelData.purchaseEffectAnimation.AnimateState = UiDataStorageNodeAnimate.State.Forward;
				PanelData.purchaseEffectImage.sprite.Value = product.Icon;
				PanelData.puchaseEffectProductText.text.Value = product.Name;

				Action animationEnd = null;
				Action animationStart = null;

				animationEnd = () => {
					Action buttonPressed = null;

					buttonPressed = () => {
						PanelData.purchaseEffectAnimation.AnimateState = UiDataStorageNodeAnimate.State.Backward;
						PanelData.purchaseEffectAnimation.reachedStartOfPlaybackEvent += animationStart;
						PanelData.purchaseEffectButton.pressedAction -= buttonPressed;
					};

					PanelData.purchaseEffectButton.pressedAction += buttonPressed;
                    PanelData.purchaseEffectPrefab.prefab.Value = storeManager.GetPurchaseEffectObject(product.Class);
					PanelData.purchaseEffectAnimation.reachedEndOfPlaybackEvent -= animationEnd;
				};

				animationStart = () => {
					PanelData.purchaseEffectSelector.CurrentBooleanState = false;
                    
                    PanelData.purchaseEffectAnimation.reachedStartOfPlaybackEvent -= animationStart;
					PanelData.purchaseEffectPrefab.prefab.Unset();
				};

				PanelData.purchaseEffectAnimation.reachedEndOfPlaybackEvent += animationEnd;
			}

            private IEnumerator ChooseProduct(TemplateStoreManager storeManager, TemplateStoreManager.ProductClass productClass, Action<TemplateStoreManager.Product> onComplete)
            {
				int productCount = purchaseProductList.Count;
                int index = UnityEngine.Random.Range(0, productCount);
                float timer = 0.0f;
                float cycleTimer = 0.0f;
				float cycleDuration = 0.075f;

				productCellMap[purchaseProductList[index]].StateSelector.CurrentState = StoreProductState.Highlighted;

				if (productCount > 1)
				{
					do
					{
						cycleTimer += Time.unscaledDeltaTime;

						if (cycleTimer > cycleDuration)
						{
							productCellMap[purchaseProductList[index]].StateSelector.CurrentState = StoreProductState.Unpurchased;

							index += UnityEngine.Random.Range(1, productCount);
							index %= productCount;

							productCellMap[purchaseProductList[index]].StateSelector.CurrentState = StoreProductState.Highlighted;

                            HapticFeedback.ImpactVibrate(HapticFeedback.ImpactStyle.Light);

                            cycleTimer -= cycleDuration;
						}

						cycleDuration += 0.075f * Time.unscaledDeltaTime;

						timer += Time.unscaledDeltaTime;

						yield return null;
					} while (timer < 4.0f);
				}

                yield return new WaitForSecondsRealtime(1.0f);

                onComplete(purchaseProductList[index]);
            }

			private Sprite GetProductIcon(TemplateStoreManager.Product product)
			{
				if (product.Purchased || product.PreviewIcon == null)
				{
					return product.Icon;
				}

				return product.PreviewIcon;
			}

			private void SetProductMaterial(UiDataStorageNodeImage image, TemplateStoreManager.Product product)
			{
				if (!product.Purchased && product.PreviewIcon == null && PanelData.unpurchasedProductMaterial.Assigned)
				{
                    image.material.Value = PanelData.unpurchasedProductMaterial.AssignedValue;
				}
				else
				{
                    image.material.Unset();
				}
			}

            private StoreProductState GetProductState(TemplateStoreManager storeManager, TemplateStoreManager.Product product)
			{
				if (product.Purchased)
				{
					if (!product.Selected)
					{
                        return StoreProductState.Purchased;
					}
					else
					{
                        return StoreProductState.Selected;
					}
				}
				else
				{
                    if (storeManager.ProductClassHasIndividualCost(product.Class) && ReferenceEquals(product, purchaseProduct))
					{
						return StoreProductState.Highlighted;
					}
					else
					{
						return StoreProductState.Unpurchased;
					}
				}
			}

            private void RefreshProductState(TemplateStoreManager storeManager)
			{
                RefreshProductState(storeManager, CurrentProductClass);
			}

			private void RefreshProductState(TemplateStoreManager storeManager, TemplateStoreManager.ProductClass productClass)
            {
                foreach (var product in storeManager.ProductMap[productClass])
                {
                    var cell = productCellMap[product];
                    cell.StateSelector.CurrentState = GetProductState(storeManager, product);
                }
            }

            private void AddProduct(TemplateStoreManager storeManager, int page, TemplateStoreManager.Product product)
			{
                var list = gridList[page];

				var element = Manager.CloneListElement<UiDataStorageNodeCell>(this, list, null, false);
				var image = element.FindNode<UiDataStorageNodeImage>(PanelData.productIcon);
				var footer = element.FindNode<UiDataStorageNodeText>(PanelData.productFooter);
				var header = element.FindNode<UiDataStorageNodeText>(PanelData.productHeader);
				var headerSelector = element.FindNode<UiDataStorageNodeSelectorToggle>(PanelData.productHeaderSelector);
				var state = element.FindNode<UiDataStorageNodeSelectorStoreProductState>(PanelData.productState);
                var button = element.FindNode<UiDataStorageNodeButton>(PanelData.productButton);
                var productTransform = element.FindNode<UiDataStorageNodeTransform>(PanelData.productTransform);

				if (storeManager.ProductClassHasIndividualCost(product.Class))
				{
                    footer.text.Value = "{currency_symbol}" + product.IndividualCost;
					header.text.Value = product.Name;
					headerSelector.CurrentBooleanState = true;
				}
				else
				{
					footer.text.Value = product.Name;
					headerSelector.CurrentBooleanState = false;
				}

				image.sprite.Value = GetProductIcon(product);

				SetProductMaterial(image, product);

				state.CurrentState = GetProductState(storeManager, product);

				button.pressedAction += () => {
					if (!product.Selected)
					{
						if (product.Purchased)
						{
							product.Selected = true;

							RefreshProductState(storeManager);

							modified = true;
						}
						else if (storeManager.ProductClassHasIndividualCost(product.Class))
						{
							purchaseProduct = product;
                            RefreshProductState(storeManager);

							EnablePurchaseButton(IsPurchaseAvailable(storeManager), true);
							PanelData.productSelectSelector.CurrentBooleanState = false;
						}
					}
				};

                productCellMap.Add(product, new ProductCell(state, productTransform, image));

                if(!pageProductMap.ContainsKey(page))
                {
					pageProductMap.Add(page, new List<TemplateStoreManager.Product>());
                }

                pageProductMap[page].Add(product);
            }
        }

		class TipsPanel : TemplateUiManager.Panel
		{
            private List<Tip> list;
            private readonly UiDataPanelTips PanelData;
			private bool disabled;
			private int tipIndex;

			int Count
			{
                get { return list.Count; }
			}

			int Index
			{
                get { return tipIndex; }
				set
				{
					tipIndex = value;

                    var tip = list[tipIndex];

					PanelData.pageNumber.SetNumber(tipIndex + 1);
					PanelData.titleText.text.Value = tip.Title;
					PanelData.titleSelector.CurrentBooleanState = !string.IsNullOrEmpty(tip.Title);
					PanelData.bodyText.text.Value = tip.Body;
				}
			}

			public TipsPanel(IScene uiScene, UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelTips>();
            }

			public bool Enabled
			{
				set
				{
                    PanelData.rootCanvas.disabled.Value = !value;
					PanelData.rootCanvasGroup.interactable.Value = value;
				}
			}

			public override void OnClose(bool recycle)
			{
			}

            public override void Setup(bool recycled, TemplateGameManager gameManager)
			{
				Enabled = false;
                PanelData.tapButton.pressedAction += () => {
					if (Index < Count - 1)
					{
						Index++;
					}
					else
					{
						ClearTipList();
					}
                };
			}

			public void ClearTipList()
			{
				list = null;
				Enabled = false;
			}

            public void SetTipList(List<Tip> tipList)
			{
				if (tipList == null || tipList.Count == 0)
				{
					throw new ArgumentException("Invalid tip list");
				}

				list = tipList;

                Index = 0;

				PanelData.pageCount.SetNumber(list.Count);
				PanelData.pageSelector.CurrentBooleanState = list.Count > 1;

				Enabled = true;
			}
		}

		class Tip
		{
			public readonly string Title;
			public readonly string Body;

			public Tip(string titleText, string bodyText)
			{
				Title = titleText;
				Body = bodyText;
			}
		}
	}
}
