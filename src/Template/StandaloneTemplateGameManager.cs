/*
 * Runs the standalone game's startup once scene assets have loaded: it starts the advert manager,
 * then a coroutine waits a limited real time for it, settles GDPR consent through a panel or a
 * reminder banner, waits for pending advert requests, calls OnLoadComplete and unloads the logo
 * splash. Advert display wraps the advert manager's callbacks so each outcome logs analytics and
 * schedules a delayed re-request of that advert type. Interstitials are also gated by
 * experiment-driven timing, measured from the end of loading and from the last shown advert.
 * Consent choices live in PlayerPrefs and reach the analytics and advert managers through
 * UpdateGdpr. Two nested panel classes drive the consent screen and the banner, and the manager
 * keeps their open instances in fields so ShowingGdpr can hold startup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DallaVo;
using DallaVo.SceneManager;
using DallaVo.Ui;
using DallaVo.Utilities.Adverts;
using UnityEngine;



namespace Template
{
    public abstract class StandaloneTemplateGameManager : BaseTemplateGameManager, IDebugLogType
    {
        /// <summary>
        /// Prefix for every PlayerPrefs key below, so each consent value is stored as
        /// "StandaloneGameManager_" plus its own key, e.g. "StandaloneGameManager_GDPRAds".
        /// </summary>
        private const string GameManagerKey = "StandaloneGameManager";
        /// <summary>
        /// Total real-time budget for WaitForInitialise's two advert waits. The deadline is fixed
        /// once, so both waits share it rather than getting five seconds each.
        /// </summary>
        private const float MaximumAdvertWaitTime = 5f;

        /// <summary>
        /// Real time of the last shown advert, the start of the interval in InterstitialApplicable.
        /// Both clocks stay zero until WaitForInitialise finishes.
        /// </summary>
        private float advertShownTime;
        private float gameStartTime;
        /// <summary>
        /// Holds at most one pending delayed re-request; while it is set, further delayed requests
        /// are dropped, not queued.
        /// </summary>
        private Coroutine requestAdvertDelayedCoroutine;

        /// <summary>
        /// Casts the base initialiser, so an initialiser of any other type throws
        /// InvalidCastException on first use.
        /// </summary>
        protected StandaloneTemplateInitialiser TemplateInitialiser => (StandaloneTemplateInitialiser) base.TemplateInitialiser;
        protected DallaVo.Ui.UiManager UiManager => TemplateInitialiser.UiManager;
        public DebugManager DebugManager => TemplateInitialiser.DebugManager;
        
        public override bool AdvertsSupported => AdvertManager.Available;

        /// <summary>
        /// Runs the completion action at once and synchronously, with no startup work of its own.
        /// </summary>
        public void Startup(Action completionAction)
        {
            completionAction();
        }


        /// <summary>
        /// The three advert requests run only when the advert manager's initialisation calls back,
        /// while WaitForInitialise starts at once in parallel and polls for that outcome.
        /// </summary>
        public override void OnAssetLoadingComplete(IScene scene)
        {
            base.OnAssetLoadingComplete(scene);
        
            InitialiseAdvertManager(
                delegate
                {
                    // These requests pass through AllowRequestAdvert, which returns false by
                    // default, so nothing is requested unless a subclass allows the type.
                    RequestAdvert(AdType.Banner);
                    RequestAdvert(AdType.VideoReward);
                    RequestAdvert(AdType.Interstitial);
                });

            StartCoroutine(WaitForInitialise());
        }

        /// <summary>
        /// Hook called once from WaitForInitialise after consent and advert waits, before the logo
        /// splash is unloaded.
        /// </summary>
        protected virtual void OnLoadComplete()
        {
        }
        
        private IEnumerator WaitForInitialise()
        {
            // realtimeSinceStartup ignores timeScale, so a paused game does not stretch the
            // deadline; starting at 2.0 s gives an abort time of 7.0 s.
            var abortTime = Time.realtimeSinceStartup + MaximumAdvertWaitTime;

            if (AdvertManager.Available)
            {
                // Leaves on whichever comes first: activation, failure or the deadline.
                while (!AdvertManager.Activated && !AdvertManager.Failed && Time.realtimeSinceStartup < abortTime)
                {
                    yield return null;
                }

                // Covers the time between asking for the consent panel and its completion
                // callback, before ShowingGdpr alone can be relied on.
                var loadingGdpr = false;

                if (GdprApplicable)
                {
                    // Registered only when GDPR applies; the callback clears ad consent if the
                    // device reports tracking disabled.
                    AdvertManager.RegisterIdentifierReadyAction(OnAdvertIdentifierReady);

                    // A returning player gets the banner if they declined anything, then their
                    // stored consent is pushed to the managers.
                    if (CompletedGdpr)
                    {
                        if (!AcceptedAllGdpr)
                        {
                            LoadGdprBanner();
                        }
                        
                        UpdateGdpr();
                    }
                    else
                    {
                        // A first-time player's consent is pushed later, when the panel's OnClose
                        // calls UpdateGdpr.
                        loadingGdpr = true;

                        ShowGdpr(GdprMode.BasicWelcome, delegate { loadingGdpr = false; });
                    }
                }
                else
                {
                    UpdateGdpr();
                }

                // No deadline here: startup waits as long as the player keeps the consent panel
                // open, since ShowingGdpr only turns false in CloseGdpr.
                while (loadingGdpr || ShowingGdpr)
                {
                    yield return null;
                }

                // Reuses the original deadline, so if consent took longer than five seconds this
                // wait is skipped entirely.
                while (AdvertManager.RequestCount > 0 && Time.realtimeSinceStartup < abortTime)
                {
                    yield return null;
                }
            }
            
            // Also reached when adverts are unavailable, so startup still completes without any
            // advert or consent step.
            yield return null;

            OnLoadComplete();

            TemplateInitialiser.UnloadLogoSplash();

            // Both clocks start here, so the interstitial block time and interval are counted from
            // the end of loading, not from launch.
            this.gameStartTime = this.advertShownTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Returns whether the settings panel was asked for; when GDPR does not apply it returns
        /// false and onComplete is never invoked.
        /// </summary>
        public bool ShowGdprSettings(Action onComplete = null)
        {
            if (GdprApplicable)
            {
                ShowGdpr(GdprMode.Settings, onComplete);
                return true;
            }
            
            return false;
        }

        protected override void OnActivate(bool firstActivation)
        {
            base.OnActivate(firstActivation);
        }

        /// <summary>
        /// Stops a pending delayed re-request so it cannot fire while inactive; clearing the field
        /// lets the next delayed request start a fresh coroutine.
        /// </summary>
        protected override void OnDeactivate()
        {
            if (requestAdvertDelayedCoroutine != null)
            {
                StopCoroutine(requestAdvertDelayedCoroutine);
                requestAdvertDelayedCoroutine = null;
            }
            
            base.OnDeactivate();
        }

        public bool HasAdvert(AdType adType)
        {
            return AdvertManager.HasAdvert(adType);
        }

        /// <summary>
        /// Returns the advert manager's answer on whether display started, and logs the start only
        /// then. Each outcome re-requests the same type, after 1 s on completion or cancel and 10 s
        /// on failure, then runs the caller's callback, then logs the served status.
        /// </summary>
        public bool DisplayAdvert(AdType adType, AdvertServedReason reason, Action completeAction, Action cancelledAction, Action<string> failedAction)
        {
            if (AdvertManager.DisplayAdvert(adType,
                delegate
                {
                    RequestAdvert(adType, 1f);

                    completeAction?.Invoke();
                    
                    AnalyticsManager.LogAdvertServed(adType, reason, AdvertServedStatus.Default);
                },
                delegate
                {
                    RequestAdvert(adType, 1f);

                    cancelledAction?.Invoke();
                    
                    AnalyticsManager.LogAdvertServed(adType, reason, AdvertServedStatus.Cancelled);
                },
                delegate (string error)
                {
                    // Failure waits ten times longer than a normal finish before asking the
                    // network again.
                    RequestAdvert(adType, 10f);

                    failedAction?.Invoke(error);
                    
                    AnalyticsManager.LogAdvertServed(adType, reason, AdvertServedStatus.Error, error: error);
                }))
            {
                AnalyticsManager.LogAdvertStarted(adType, reason);

                return true;
            }

            return false;
        }

        /// <summary>
        /// If any delayed request is pending, of any type, this one is discarded; finishing a video
        /// reward while an interstitial re-request is pending schedules no video reward re-request.
        /// </summary>
        private void RequestAdvert(AdType adType, float delay)
        {
            if (requestAdvertDelayedCoroutine == null)
            {
                requestAdvertDelayedCoroutine = StartCoroutine(RequestAdvertDelayed(adType, delay));
            }
        }

        /// <summary>
        /// The field is cleared only after the request, so a delayed call made from inside that
        /// request would still be dropped.
        /// </summary>
        private IEnumerator RequestAdvertDelayed(AdType adType, float delay)
        {
            yield return new WaitForSeconds(delay);
            
            RequestAdvert(adType);

            requestAdvertDelayedCoroutine = null;
        }
        
        /// <summary>
        /// Immediate request, gated by AllowRequestAdvert. "Requested" is logged only if the
        /// manager accepted the request; loaded or failed results are logged later by its
        /// callbacks.
        /// </summary>
        private void RequestAdvert(AdType adType)
        {
            if (!AllowRequestAdvert(adType))
            {
                return;
            }
            
            if (AdvertManager.RequestAdvert(adType,
                delegate
                {
                    AnalyticsManager.LogAdvertLoaded(adType);
                },
                delegate (string message)
                {
                    AnalyticsManager.LogAdvertRequestFailed(adType, message);
                }))
            {
                AnalyticsManager.LogAdvertRequested(adType);
            }
        }

        /// <summary>
        /// Returning false blocks every request this class makes, including startup and
        /// re-requests; subclasses opt in per advert type.
        /// </summary>
        protected virtual bool AllowRequestAdvert(AdType adType)
        {
            return false;
        }

        public void LogAnalytics(string eventName, Dictionary<string, object> eventData)
        {
            AnalyticsManager.LogGameEvent(eventName, eventData);
        }
        
        /// <summary>
        /// Requests both full-screen types first, then shows the reward. Completion or cancel
        /// resets the advert clock, so the interstitial interval restarts after a reward, while a
        /// failure leaves the clock alone.
        /// </summary>
        public bool ShowVideoReward(AdvertServedReason reason, Action onComplete, Action onCancelled, Action<string> onFailed)
        {
            RequestAdvert(AdType.Interstitial);
            RequestAdvert(AdType.VideoReward);
            
            Action<Action> shownAction = delegate(Action action)
            {
                ResetAdvertShownTime();
                action?.Invoke();
            };

            return DisplayAdvert(AdType.VideoReward, reason,
                () => shownAction(onComplete),
                () => shownAction(onCancelled),
                onFailed);
        }
        
        /// <summary>
        /// Per-reason veto for subclasses, checked before the timing rules.
        /// </summary>
        protected virtual bool CanShowInterstitial(AdvertServedReason reason)
        {
            return true;
        }

        /// <summary>
        /// Example: interval 60, block 120, first-session block 300 in a first session gives a
        /// block of 300; at 310 s of play with the last advert 70 s ago it returns true. A block
        /// below 1 disables blocking, and an interval of 1 or less disables interstitials.
        /// </summary>
        protected virtual bool InterstitialApplicable
        {
            get
            {
                var advertInterval = (float)ExperimentManager.AdvertInterval.Value;
                var blockTime = (float)ExperimentManager.AdvertBlockTime.Value;
                var firstSessionBlockTime = (float)ExperimentManager.FirstSessionAdvertBlockTime.Value;

                // In a first session the longer of the two block times applies.
                var gameSessionBlockTime = AnalyticsManager.FirstSession ? Mathf.Max(blockTime, firstSessionBlockTime) : blockTime;

                var playTime = Time.realtimeSinceStartup - gameStartTime;
                
                if ((gameSessionBlockTime < 1f || playTime > gameSessionBlockTime) && advertInterval > 1f)
                {
                    return ((Time.realtimeSinceStartup - advertShownTime) > advertInterval);
                }

                return false;
            }
        }

        protected void ResetAdvertShownTime()
        {
            advertShownTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Returns false without displaying, and without calling onComplete or onFailed, when
        /// vetoed or too soon. Completion and cancel share one action, so both reset the advert
        /// clock.
        /// </summary>
        public bool ShowInterstitial(AdvertServedReason reason, Action onComplete = null, Action<string> onFailed = null)
        {
            RequestAdvert(AdType.Interstitial);
            RequestAdvert(AdType.VideoReward);
            
            if (CanShowInterstitial(reason) && InterstitialApplicable)
            {
                Action action = delegate
                {
                    ResetAdvertShownTime();
                    onComplete?.Invoke();
                };
                
                return DisplayAdvert(AdType.Interstitial, reason, action, action, onFailed);
            }

            return false;
        }


        #region GDPR

        /// <summary>
        /// Default for unset consent keys: when true, a player with no stored choice counts as
        /// age-confirmed and as accepting analytics and ads.
        /// </summary>
        public virtual bool GdprBasicWelcome => true;
        public bool GdprAgeConfirmed
        {
            // Each setter saves PlayerPrefs at once, so a choice survives a crash right after it.
            get => PlayerPrefs.GetInt(GameManagerGdprAgeKey, GdprBasicWelcome ? 1 : 0) != 0;
            private set
            {
                PlayerPrefs.SetInt(GameManagerGdprAgeKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        public bool AcceptedAllGdpr => AcceptedGdprAnalytics && AcceptedGdprAds;
        
        public bool AcceptedGdprAnalytics
        {
            get => PlayerPrefs.GetInt(GameManagerGdprAnalyticsKey, GdprBasicWelcome ? 1 : 0) != 0;
            private set
            {
                PlayerPrefs.SetInt(GameManagerGdprAnalyticsKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
        public bool AcceptedGdprAds
        {
            get => PlayerPrefs.GetInt(GameManagerGdprAdsKey, GdprBasicWelcome ? 1 : 0) != 0;
            private set
            {
                PlayerPrefs.SetInt(GameManagerGdprAdsKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
        /// <summary>
        /// Defaults to false whatever GdprBasicWelcome says; it is only set when the consent panel
        /// closes through OnClose.
        /// </summary>
        public bool CompletedGdpr
        {
            get => PlayerPrefs.GetInt(GameManagerGdprCompletedKey, 0) != 0;
            private set
            {
                PlayerPrefs.SetInt(GameManagerGdprCompletedKey, value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
        
        /// <summary>
        /// Until age is confirmed, any requested page is replaced by the age confirmation page.
        /// </summary>
        public void ShowGdpr(GdprMode mode, Action onComplete = null)
        {
            LoadGdpr(GdprAgeConfirmed ? mode : GdprMode.AgeConfirm, onComplete);
        }
        
        /// <summary>
        /// Analytics run when GDPR does not apply or analytics were accepted; ad consent and age
        /// confirmation are always passed to the advert manager.
        /// </summary>
        private void UpdateGdpr()
        {
            if (!GdprApplicable || AcceptedGdprAnalytics)
            {
                AnalyticsManager.Activate();
            }
            else
            {
                AnalyticsManager.Deactivate();
            }

            AdvertManager.UpdateConsent(GdprAgeConfirmed, AcceptedGdprAds);
        }
        
        /// <summary>
        /// Runs when the advert manager's identifier becomes available; registered in
        /// WaitForInitialise only when GDPR applies.
        /// </summary>
        private void OnAdvertIdentifierReady()
        {
            // Ad consent is only ever cleared here, never set; the player must turn it back on in
            // settings. The advert manager is told at once.
            if (AdvertManager.IdentifierSupported && !AdvertManager.TrackingEnabled)
            {
                AcceptedGdprAds = false;
                AdvertManager.UpdateConsent(GdprAgeConfirmed, AcceptedGdprAds);
            }
        }

        /// <summary>
        /// Clearing the field is what makes ShowingGdpr false and releases the startup wait.
        /// </summary>
        private void CloseGdpr()
        {
            if (gdprPanel != null)
            {
                UiManager.Close(gdprPanel);
                gdprPanel = null;
            }
        }
        
        
        private GdprPanel gdprPanel;
        private GdprBannerPanel gdprBannerPanel;
        
        protected bool ShowingGdpr => gdprPanel != null;

        
        /// <summary>
        /// Base names of the stored consent values; the prefixed forms below are what PlayerPrefs
        /// actually uses.
        /// </summary>
        private const string GdprAnalyticsKey = "GDPRAnalytics";
        private const string GdprAgeKey = "GDPRAge";
        private const string GdprAdsKey = "GDPRAds";
        private const string GdprConfirmedKey = "GDPR";

        private const string GameManagerGdprAnalyticsKey = GameManagerKey + "_" + GdprAnalyticsKey;
        private const string GameManagerGdprAgeKey = GameManagerKey + "_" + GdprAgeKey;
        private const string GameManagerGdprAdsKey = GameManagerKey + "_" + GdprAdsKey;
        private const string GameManagerGdprCompletedKey = GameManagerKey + "_" + GdprConfirmedKey;

        private void LoadGdpr(GdprMode mode, Action completionAction = null)
        {
            // The callback keeps the panel instance in the gdprPanel field, which makes ShowingGdpr
            // true.
            var panelOperation = new DefaultAsynchronousOperation<GdprPanel>(delegate (GdprPanel panel)
            {
                this.gdprPanel = panel;
                this.gdprPanel.Setup(false, this, new GdprPanelData(mode));
            });

            // The scene name must match the consent UI scene; the caller's completion action is
            // passed as the UiManager load callback.
            UiManager.Load<GdprPanel>("uiscene_gdpr", panelOperation, null, delegate()
            {
                completionAction?.Invoke();
            }, false, true);
        }

        private void CloseGdprBanner()
        {
            if (gdprBannerPanel != null)
            {
                UiManager.Close(gdprBannerPanel);
                gdprBannerPanel = null;
            }
        }

        /// <summary>
        /// The banner instance is tracked separately from gdprPanel, so an open banner does not
        /// count for ShowingGdpr and never holds startup.
        /// </summary>
        private void LoadGdprBanner(Action completionAction = null)
        {
            var panelOperation = new DefaultAsynchronousOperation<GdprBannerPanel>(delegate (GdprBannerPanel panel)
            {
                gdprBannerPanel = panel;
                gdprBannerPanel.Setup(this);
            });
            
            UiManager.Load<GdprBannerPanel>("uiscene_gdpr_banner", panelOperation, null, delegate()
            {
                completionAction?.Invoke();
            }, false, true);
        }

        /// <summary>
        /// The consent screen: modeSelector's state picks the page, button handlers move between
        /// pages, and closing writes the switch states into stored consent.
        /// </summary>
        private class GdprPanel : DallaVo.Ui.UiManager.Panel, IDebugLogType
        {
            private UiDataPanelGdpr PanelData;
            

            private AdvertManager AdvertManager => gameManager.AdvertManager;
            private bool AgeConfirmed => gameManager.GdprAgeConfirmed;

            private StandaloneTemplateGameManager gameManager;
            
            public GdprPanel(DallaVo.SceneManager.IScene uiScene, DallaVo.Ui.UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelGdpr>();
            }

            /// <summary>
            /// Removes the handlers Setup added and the identifier callbacks, so a closed panel
            /// gets no more advert manager calls.
            /// </summary>
            public override void OnShutdown()
            {
                PanelData.acceptButton       .pressedAction                               -= OnClose;
                PanelData.rejectButton       .pressedAction                               -= OnReject;
                PanelData.settingsButton     .pressedAction                               -= OnSettings;
                PanelData.informationButton  .pressedAction                               -= OnInformation;
                PanelData.closeButton        .pressedAction                               -= OnClose;
                PanelData.ageSwitch          .toggledAction                               -= OnAgeToggled;
                PanelData.backButton         .pressedAction                               -= OnBack;
                PanelData.forgetButton       .pressedActionShared                         -= OnAccess;
                PanelData.accessButton       .pressedActionShared                         -= OnAccess;
                PanelData.nameButton         .changedActionWithValue                      -= OnNameChanged;
                PanelData.emailButton        .changedActionWithValue                      -= OnEmailChanged;
                PanelData.policyButton       .pressedActionShared                         -= OnUrl;
                PanelData.partnerButton      .pressedActionShared                         -= OnUrl;
                PanelData.iosResetButton     .pressedActionShared                         -= OnUrl;
                PanelData.androidResetButton .pressedActionShared                         -= OnUrl;
                PanelData.sendButton         .pressedAction                               -= OnSend;

                ShutdownAdvertisingIdentifier();

                base.OnShutdown();
            }
            
            /// <summary>
            /// Handlers are wired first, then identifier callbacks registered, then accept and send
            /// button enablement computed from current state.
            /// </summary>
            public void Setup(bool recycled, StandaloneTemplateGameManager ownerGameManager, GdprPanelData data)
            {
                gameManager = ownerGameManager;
                
                PanelData.modeSelector.CurrentState = data.Mode;
                
                PanelData.fadeAnimate.AnimateState = UiDataStorageNodeAnimate.State.Forward;

                PanelData.acceptButton       .pressedAction                               += OnClose;
                PanelData.rejectButton       .pressedAction                               += OnReject;
                PanelData.settingsButton     .pressedAction                               += OnSettings;
                PanelData.informationButton  .pressedAction                               += OnInformation;
                PanelData.closeButton        .pressedAction                               += OnClose;
                PanelData.ageSwitch          .toggledAction                               += OnAgeToggled;
                PanelData.backButton         .pressedAction                               += OnBack;
                PanelData.forgetButton       .pressedActionShared                         += OnAccess;
                PanelData.accessButton       .pressedActionShared                         += OnAccess;
                PanelData.nameButton         .changedActionWithValue                      += OnNameChanged;
                PanelData.emailButton        .changedActionWithValue                      += OnEmailChanged;
                PanelData.policyButton       .pressedActionShared                         += OnUrl;
                PanelData.partnerButton      .pressedActionShared                         += OnUrl;
                PanelData.iosResetButton     .pressedActionShared                         += OnUrl;
                PanelData.androidResetButton .pressedActionShared                         += OnUrl;
                PanelData.sendButton         .pressedAction                               += OnSend;
                

                SetupAdvertisingIdentifier();
                SetupAgeAccess();
                SetupAccessSend();
            }
            
            /// <summary>
            /// Clears the display first so nothing stale shows before the identifier callbacks
            /// refresh it; the three callbacks are unregistered in reverse order at shutdown.
            /// </summary>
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
            
            /// <summary>
            /// Without tracking, the data access page is abandoned for the information page.
            /// </summary>
            private void RefreshAvailability()
            {
                if (!AdvertManager.TrackingEnabled)
                {
                    var mode = PanelData.modeSelector.CurrentState;

                    if (mode == GdprMode.Access)
                    {
                        PanelData.modeSelector.CurrentState = GdprMode.Information;
                    }
                }
            }

            /// <summary>
            /// The ads switch is usable only with tracking on and age confirmed; without tracking
            /// the forget and access buttons stay usable only in the editor.
            /// </summary>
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
            
            /// <summary>
            /// After a pause the identifier and switches stay cleared until a refresh runs again,
            /// from the identifier callbacks or OnAgeToggled.
            /// </summary>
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
            
            /// <summary>
            /// The ads switch shows on only when ads were accepted and tracking is enabled.
            /// </summary>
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
                // Send needs a name and an address the validator accepts; email is passed by ref,
                // so the validator may rewrite the stored field.
                PanelData.sendButton.pressEnabled.Value = !String.IsNullOrEmpty(name) && DallaVo.Helper.EmailHelper.ValidateAddress(ref email);
            }
            
            /// <summary>
            /// Example: with both stored as accepted, turning ads off on the settings page makes
            /// rejectedAds true, so the panel closes and the banner opens. On the welcome page a
            /// partial acceptance moves to the confirm page instead of closing.
            /// </summary>
            private void OnClose()
            {
                var analytics = PanelData.analyticsSwitch.state.Value;
                var ads = PanelData.adsSwitch.state.Value;
                
                // Must be computed before the setters below overwrite the stored values they
                // compare against.
                var rejectedAnalytics = !analytics && gameManager.AcceptedGdprAnalytics;
                var rejectedAds = !ads && gameManager.AcceptedGdprAds;

                gameManager.AcceptedGdprAnalytics = analytics;
                gameManager.AcceptedGdprAds = ads;
                gameManager.CompletedGdpr = true;
                
                gameManager.UpdateGdpr();
                
                PanelData.fadeAnimate.AnimateState = UiDataStorageNodeAnimate.State.Backward;

                if (gameManager.AcceptedAllGdpr)
                {
                    Close();
                }
                else
                {
                    if (PanelData.modeSelector.CurrentState == GdprMode.Welcome)
                    {
                        PanelData.modeSelector.CurrentState = GdprMode.Confirm;
                    }
                    else if (PanelData.modeSelector.CurrentState == GdprMode.Confirm)
                    {
                        Close(delegate { gameManager.LoadGdprBanner(); });
                    }
                    else
                    {
                        Close(delegate { if (rejectedAnalytics | rejectedAds) { gameManager.LoadGdprBanner(); } });
                    }
                }
            }
            
            /// <summary>
            /// Sets the page to None and waits for the selector to finish that state; the handler
            /// unsubscribes itself so it runs once, then clears the manager's field and runs
            /// closeAction.
            /// </summary>
            private void Close(Action closeAction = null)
            {
                Action<string> onCloseComplete = null;
                onCloseComplete = delegate(string state)
                {
                    PanelData.modeSelector.stateCompleteAction -= onCloseComplete;

                    gameManager.CloseGdpr();
                    closeAction?.Invoke();
                };

                PanelData.modeSelector.stateCompleteAction += onCloseComplete;
                PanelData.modeSelector.CurrentState = GdprMode.None;
            }
            
            /// <summary>
            /// Reject only acts on the basic welcome page, moving to its confirm page; on other
            /// pages it does nothing.
            /// </summary>
            private void OnReject()
            {
                var mode = PanelData.modeSelector.CurrentState;
                if (mode == GdprMode.BasicWelcome)
                {
                    PanelData.modeSelector.CurrentState = GdprMode.BasicConfirm;
                }
            }
            
            /// <summary>
            /// Set by whichever button opened the access page and read later by OnSend to pick
            /// delete or access wording.
            /// </summary>
            private bool delete;
            private void OnAccess(UiDataStorageNodeButton button)
            {
                delete = button == PanelData.forgetButton;

                PanelData.modeSelector.CurrentState = GdprMode.Access;
                
                
                PanelData.accessTitleText.text.Value = delete ? PanelData.deleteTitle : PanelData.accessTitle;
            }
            
            /// <summary>
            /// Back navigation exists only from the information and access pages; other pages stay
            /// as they are.
            /// </summary>
            private void OnBack()
            {
                switch (PanelData.modeSelector.CurrentState)
                {
                    case GdprMode.Information:
                        PanelData.modeSelector.CurrentState = GdprMode.Settings;
                        break;
                    
                    case GdprMode.Access:
                        PanelData.modeSelector.CurrentState = GdprMode.Information;
                        break;
                }
            }

            /// <summary>
            /// Both start null, so send stays disabled until the player types a name and an email.
            /// </summary>
            private string name, email;
            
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
            
            /// <summary>
            /// Opens the button's URL in a web view, with a close label localised through the data
            /// manager.
            /// </summary>
            private void OnUrl(UiDataStorageNodeUrlButton urlData)
            {
                var closeLabel = gameManager.DataManager.ConvertLocalisationText(PanelData.webClose);
                WebView.OpenWebView(urlData.Url, urlData.Title, closeLabel, true, true);
            }

            /// <summary>
            /// Does nothing until the advertising identifier is ready. The subject reads e.g.
            /// "Delete my data [id]", and the body lists mode, name, email, identifier, platform
            /// and product name before returning to the information page.
            /// </summary>
            private void OnSend()
            {
                if (AdvertManager.IdentifierReady)
                {
                    string recipient = "gdpr@privacy.example";
                    string advertId = AdvertManager.Identifier;

                    string headlineLabel = delete ? "Delete" : "Access";
                    string platformLabel = PanelData.deviceSelector.CurrentStateString;


                    string subject = $"{headlineLabel} my data [{advertId}]";
                    string body = $"mode: {headlineLabel}\nname: {name}\nemail: {email}\nadvertising_identifier: [{advertId}]\nplatform: {platformLabel}\ngame: {Application.productName}";

                    DallaVo.Helper.EmailHelper.SendEmail(recipient, subject, body);
                    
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

            /// <summary>
            /// Stores age confirmation at once, then recomputes the accept button and, if the
            /// identifier is ready, the ads switch.
            /// </summary>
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
        
        /// <summary>
        /// Carries the starting page into the panel's Setup.
        /// </summary>
        private class GdprPanelData
        {
            public readonly GdprMode Mode;

            public GdprPanelData(GdprMode gdprMode)
            {
                Mode = gdprMode;
            }
        }

        /// <summary>
        /// Reminder banner: close just dismisses it, while settings dismisses it and opens the
        /// settings page, or age confirmation if age is not yet confirmed.
        /// </summary>
        private class GdprBannerPanel : DallaVo.Ui.UiManager.Panel
        {
            private readonly UiDataPanelGdprBanner PanelData;

            private StandaloneTemplateGameManager standaloneGameManager;
            
            public GdprBannerPanel(DallaVo.SceneManager.IScene uiScene, DallaVo.Ui.UiDataStorage uiData) : base(uiScene, uiData)
            {
                PanelData = GetPanelData<UiDataPanelGdprBanner>();
            }

            /// <summary>
            /// Unsubscribes the two handlers Setup added, after the base shutdown.
            /// </summary>
            public override void OnShutdown()
            {
                base.OnShutdown();

                PanelData.settingsButton.pressedAction -= OnSettings;
                PanelData.closeButton.pressedAction -= OnClose;
            }

            public void Setup(StandaloneTemplateGameManager ownerManager)
            {
                standaloneGameManager = ownerManager;
                
                PanelData.settingsButton.pressedAction += OnSettings;
                PanelData.closeButton.pressedAction += OnClose;
            }

            private void OnClose()
            {
                standaloneGameManager.CloseGdprBanner();
            }

            private void OnSettings()
            {
                standaloneGameManager.CloseGdprBanner();
                standaloneGameManager.ShowGdpr(BaseTemplateGameManager.GdprMode.Settings);
            }
        }

        #endregion
    }
}
