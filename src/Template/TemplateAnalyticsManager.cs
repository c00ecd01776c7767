/*
 * Logs template analytics events. It keeps a session count and a generated player id in
 * PlayerPrefs and tags every event with the session number. Most log methods build their data with
 * Data, which turns key/value pairs into a dictionary before LogCustomEvent. The session count
 * grows on initialise and again after any pause of at least SessionTimeout seconds.
 */
using System;
using System.Collections.Generic;
using DallaVo.Analytics;
using DallaVo.Utilities.Adverts;
using UnityEngine;

namespace Template
{
    /// <summary>
    /// Turns the template's analytics calls into named events. Game starts and ends are Progression
    /// events that GameAnalyticsController maps; a pause longer than SessionTimeout ends the session.
    /// </summary>
    public class TemplateAnalyticsManager : AnalyticsManager
    {
        /// <summary>
        /// PlayerPrefs keys, and the progression name sent under FirstParameterKey.
        /// </summary>
        private const string PlayerIdKey = "TemplateAnalyticsManager_PlayerId";
        private const string SessionCountKey = "TemplateAnalyticsManager_SessionCount";
        private const string GameProgression = "Game";

        public enum ContinueReason
        {
            Interval,
            Score,
            IntervalAndScore,
        }

        public enum ContinueState
        {
            Offered,
            Claimed,
        }

        /// <summary>
        /// Holds the real time when the application paused, and null while it is not paused.
        /// </summary>
        private float? pausedTime;

        /// <summary>
        /// Raised when the application resumes after a pause longer than SessionTimeout.
        /// </summary>
        public event Action sessionEndedEvent;

        /// <summary>
        /// True during the first session of this install.
        /// </summary>
        public bool FirstSession => SessionCount == 1;

        /// <summary>
        /// Seconds, because it is compared with a realtimeSinceStartup difference.
        /// </summary>
        protected override int SessionTimeout => 60;

        private int SessionCount
        {
            // Reads 0 before the first write.
            get { return PlayerPrefs.GetInt(SessionCountKey, 0); }
            set
            {
                PlayerPrefs.SetInt(SessionCountKey, value);
                // Written to disk at once instead of when the application quits.
                PlayerPrefs.Save();
            }
        }

        protected override void OnInitialise()
        {
            base.OnInitialise();
            // On the first launch the count goes from 0 to 1, so FirstSession stays true until a
            // long pause or the next launch.
            SessionCount++;
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                pausedTime = Time.realtimeSinceStartup;
            }
            else if (pausedTime.HasValue)
            {
                // For example, a pause at 100 s with a resume at 170 s gives 70 ≥ 60, which starts
                // a new session; a resume at 150 s gives 50 and keeps the session.
                bool sessionEnded = Time.realtimeSinceStartup - pausedTime.Value >= SessionTimeout;
                // Cleared so that a second resume with no pause in between changes nothing.
                pausedTime = null;

                if (sessionEnded)
                {
                    SessionCount++;
                    sessionEndedEvent?.Invoke();
                }
            }
        }

        /// <summary>
        /// A new id is made and kept on first use.
        /// </summary>
        protected override string GetPlayerId()
        {
            if (!PlayerPrefs.HasKey(PlayerIdKey))
            {
                PlayerPrefs.SetString(PlayerIdKey, Guid.NewGuid().ToString());
                PlayerPrefs.Save();
            }

            // The default is only used when the key is missing, and the block above prevents that.
            return PlayerPrefs.GetString(PlayerIdKey, "");
        }

        protected override void AddCommonParameters(Dictionary<string, object> eventData)
        {
            // Replaces any value already stored under "Session".
            eventData["Session"] = SessionCount;
        }

        /// <summary>
        /// Builds event data from key/value pairs, leaving out null values and naming enums.
        /// </summary>
        private static Dictionary<string, object> Data(params object[] keysAndValues)
        {
            var eventData = new Dictionary<string, object>();

            // Keys sit at even indices and must be strings, or the cast throws; an odd-length
            // array throws when the last key has no value.
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                var value = keysAndValues[i + 1];

                if (value != null)
                {
                    // For example, Data("AdType", type, "Message", null) gives only AdType, set to
                    // the enum's name. A key that repeats keeps its last value.
                    eventData[(string)keysAndValues[i]] = value is Enum ? value.ToString() : value;
                }
            }

            return eventData;
        }

        public void LogAdvertRequested(AdType type) => LogCustomEvent("AdvertRequested", Data("AdType", type));
        public void LogAdvertLoaded(AdType type) => LogCustomEvent("AdvertLoaded", Data("AdType", type));
        public void LogAdvertRequestFailed(AdType type, string message) => LogCustomEvent("AdvertRequestFailed", Data("AdType", type, "Message", message));
        public void LogAdvertStarted(AdType type, AdvertServedReason reason) => LogCustomEvent("AdvertStarted", Data("AdType", type, "Reason", reason));

        public void LogAdvertServed(AdType type, AdvertServedReason reason, AdvertServedStatus status,
            AdvertUnavailableReason unavailableReason = AdvertUnavailableReason.None, string error = null)
        {
            // unavailableReason is always logged, even as None, because an enum is never null; a
            // null error is left out.
            LogCustomEvent("AdvertServed", Data("AdType", type, "Reason", reason, "Status", status, "UnavailableReason", unavailableReason, "Error", error));
        }

        public void LogAdvertRewardGiven(AdType type, string reward, int amount) => LogCustomEvent("AdvertRewardGiven", Data("AdType", type, "Reward", reward, "Amount", amount));
        public void LogBonusOffered(string placement) => LogCustomEvent("BonusOffered", Data("Placement", placement));
        public void LogBonusAccepted(string placement) => LogCustomEvent("BonusAccepted", Data("Placement", placement));
        public void LogInterstitialBlocker(bool shown) => LogCustomEvent("InterstitialBlocker", Data("Shown", shown));

        public void LogProgressionStartGame()
        {
            // The status and progression keys and the event name come from the base class.
            LogCustomEvent(ProgressionEventName, Data(StatusParameterKey, "Start", FirstParameterKey, GameProgression));
        }

        public void LogProgressionStopGame(bool levelComplete, int score)
        {
            // A failed game with a score of 5 logs Status "Fail", the progression "Game" and Score
            // 5.
            LogCustomEvent(ProgressionEventName, Data(StatusParameterKey, levelComplete ? "Complete" : "Fail", FirstParameterKey, GameProgression, ScoreParameterKey, score));
        }

        public void LogStartMinigame(float timeInMenu, string environmentId) => LogCustomEvent("StartMinigame", Data("TimeInMenu", timeInMenu, "EnvironmentId", environmentId));

        /// <summary>
        /// The game's own parameters are added to the event.
        /// </summary>
        public void LogMinigameCompleted(int score, int level, float duration, string environmentId, int currency,
            TemplateGameManager.StopGameReason reason, string reasonDescription, Dictionary<string, object> parameters)
        {
            var eventData = Data("Score", score, "Level", level, "Duration", duration, "EnvironmentId", environmentId, "Currency", currency,
                "Reason", reason, "ReasonDescription", reasonDescription);

            // The game's parameters overwrite standard keys of the same name, such as "Score".
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    eventData[parameter.Key] = parameter.Value;
                }
            }

            LogCustomEvent("MinigameCompleted", eventData);
        }

        public void LogContinue(ContinueState state, ContinueReason reason) => LogCustomEvent("Continue", Data("State", state, "Reason", reason));
        /// <summary>
        /// A null timeInMenu boxes to null, so the event carries no TimeInMenu key.
        /// </summary>
        public void LogPaused(float? timeInMenu) => LogCustomEvent("Paused", Data("TimeInMenu", timeInMenu));
        public void LogStoreOpened(TemplateStoreManager.ProductClass productClass) => LogCustomEvent("StoreOpened", Data("ProductClass", productClass));
        /// <summary>
        /// The data is passed through as it is, without null filtering or enum naming.
        /// </summary>
        public void LogGameEvent(string eventName, Dictionary<string, object> eventData) => LogCustomEvent(eventName, eventData);
    }
}
