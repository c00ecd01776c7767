// Stand-in for the advert networks behind DallaVo's advert manager: always available, it activates a frame after
// initialising, fills each request a frame later and completes each advert it shows on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DallaVo.Utilities.Adverts
{
    public enum AdType
    {
        Banner,
        Interstitial,
        VideoReward,
    }

    public enum AdvertServedReason
    {
        StartGame,
        StopGame,
        NextTurn,
        LifeLost,
        RecoverLife,
        Continue,
        Skip,
        ExtraLife,
        Bonus,
        Store,
    }

    public enum AdvertServedStatus
    {
        Default,
        Cancelled,
        Error,
    }

    public enum AdvertUnavailableReason
    {
        None,
        Unsupported,
        Experiment,
        Purchased,
        Unavailable,
    }

    /// <summary>
    /// RuntimeConfiguration.BannerSetting values other than Default and Disabled are parsed into these by name.
    /// </summary>
    public enum BannerPosition
    {
        Bottom,
        Top,
    }

    public class AdvertManager : Manager
    {
        /// <summary>
        /// Reward handed out with every rewarded advert.
        /// </summary>
        public const string RewardName = "reward";
        public const int RewardAmount = 1;

        private readonly HashSet<AdType> loaded = new HashSet<AdType>();
        private readonly HashSet<AdType> requested = new HashSet<AdType>();
        private readonly List<Action> activatedActions = new List<Action>();
        private readonly List<Action> identifierReadyActions = new List<Action>();

        public bool Available => true;
        public bool Activated { get; private set; }
        /// <summary>
        /// The stand-in never fails, so failed actions are never called.
        /// </summary>
        public bool Failed => false;
        /// <summary>
        /// Requests not yet filled.
        /// </summary>
        public int RequestCount => requested.Count;
        public bool IdentifierSupported => true;
        public bool IdentifierReady => Activated;
        public bool TrackingEnabled => true;
        public string Identifier => "3F2504E0-4F89-41D3-9A0C-0305E82C3301";
        /// <summary>
        /// Consent rules (GDPR) apply to this device (a test may turn them off).
        /// </summary>
        public bool GdprApplicable { get; set; } = true;

        public bool AcceptedAds { get; private set; }
        public bool BannerHidden { get; private set; }
        public BannerPosition BannerPosition { get; private set; }

        protected override void OnInitialise()
        {
            base.OnInitialise();

            EngineHost.NextFrame(() => {
                Activated = true;
                CallAll(activatedActions);
                CallAll(identifierReadyActions);
            });
        }

        /// <summary>
        /// The identifier is read again when the application resumes.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (!paused && IdentifierReady)
            {
                EngineHost.NextFrame(() => CallAll(identifierReadyActions));
            }
        }

        private static void CallAll(List<Action> actions)
        {
            foreach (var action in actions.ToArray())
            {
                action();
            }
        }

        /// <summary>
        /// Kept for later readings; called at once when the identifier is already ready.
        /// </summary>
        public void RegisterIdentifierReadyAction(Action action)
        {
            identifierReadyActions.Add(action);

            if (IdentifierReady)
            {
                action();
            }
        }

        public void UnregisterIdentifierReadyAction(Action action)
        {
            identifierReadyActions.Remove(action);
        }

        public void RegisterActivatedAction(Action action)
        {
            if (Activated)
            {
                action();
            }
            else
            {
                activatedActions.Add(action);
            }
        }

        public void RegisterFailedAction(Action action)
        {
            // Never fails, so the action is never due.
        }

        public bool HasAdvert(AdType type)
        {
            return loaded.Contains(type);
        }

        /// <summary>
        /// False when an advert of the type is already loaded or requested.
        /// </summary>
        public bool RequestAdvert(AdType type, Action loadedAction, Action<string> failedAction)
        {
            if (loaded.Contains(type) || !requested.Add(type))
            {
                return false;
            }

            EngineHost.NextFrame(() => {
                requested.Remove(type);
                loaded.Add(type);
                loadedAction?.Invoke();
            });

            return true;
        }

        /// <summary>
        /// How the adverts shown end: completed unless a test sets Cancelled or Error.
        /// </summary>
        public AdvertServedStatus DisplayOutcome { get; set; }

        /// <summary>
        /// False when no advert of the type is loaded. An interstitial or rewarded advert is used up; a banner stays.
        /// </summary>
        public bool DisplayAdvert(AdType type, Action completeAction, Action cancelledAction, Action<string> failedAction,
            Action<string, int> rewardAction = null, string placement = null)
        {
            if (!HasAdvert(type))
            {
                return false;
            }

            if (type != AdType.Banner)
            {
                loaded.Remove(type);
            }

            EngineHost.NextFrame(() => {
                if (DisplayOutcome == AdvertServedStatus.Cancelled)
                {
                    cancelledAction?.Invoke();
                    return;
                }

                if (DisplayOutcome == AdvertServedStatus.Error)
                {
                    failedAction?.Invoke("no fill");
                    return;
                }

                if (type == AdType.VideoReward)
                {
                    rewardAction?.Invoke(RewardName, RewardAmount);
                }

                completeAction?.Invoke();
            });

            return true;
        }

        /// <summary>
        /// No frequency caps are set.
        /// </summary>
        public bool AdvertCapped(AdType type, string placement, object arg2)
        {
            return false;
        }

        public void HideBannerAdvert(bool hide)
        {
            BannerHidden = hide;
        }

        public void SetBannerPosition(BannerPosition position)
        {
            BannerPosition = position;
        }

        public void UpdateConsent(bool ageConfirmed, bool acceptedAds)
        {
            AcceptedAds = acceptedAds;
        }
    }
}
