using System.Collections.Generic;
using DallaVo;
using UnityEngine;

namespace Template
{
    /// <summary>
    /// Experiment variables of the template. No experiment service is connected, so each keeps the
    /// default value given here.
    /// </summary>
    public class TemplateExperimentManager : Manager
    {
        public ExperimentVariable<double> GameMultiplier1 { get; } = new ExperimentVariable<double>(1.0);
        public ExperimentVariable<double> GameMultiplier2 { get; } = new ExperimentVariable<double>(1.0);
        public ExperimentVariable<double> GameMultiplier3 { get; } = new ExperimentVariable<double>(1.0);
        public ExperimentVariable<int> GameLimit1 { get; } = new ExperimentVariable<int>(0);
        public ExperimentVariable<int> GameLimit2 { get; } = new ExperimentVariable<int>(0);
        public ExperimentVariable<int> GameLimit3 { get; } = new ExperimentVariable<int>(0);

        public ExperimentVariable<bool> AdsDisabled { get; } = new ExperimentVariable<bool>(false);
        public ExperimentVariable<bool> AdsBannersDisabled { get; } = new ExperimentVariable<bool>(false);

        /// <summary>
        /// Seconds between interstitials, and seconds of play before the first one.
        /// </summary>
        public ExperimentVariable<double> AdvertInterval { get; } = new ExperimentVariable<double>(60.0);
        public ExperimentVariable<double> AdvertBlockTime { get; } = new ExperimentVariable<double>(30.0);
        public ExperimentVariable<double> FirstSessionAdvertBlockTime { get; } = new ExperimentVariable<double>(90.0);
        public ExperimentVariable<int> InitialAdvertAfterGameCount { get; } = new ExperimentVariable<int>(3);
        public ExperimentVariable<int> AdvertAfterGameCount { get; } = new ExperimentVariable<int>(2);

        /// <summary>
        /// 0 turns the extra life offer off.
        /// </summary>
        public ExperimentVariable<int> InitialExtraLifeAtGameCount { get; } = new ExperimentVariable<int>(0);
        public ExperimentVariable<int> ExtraLifeAtGameCount { get; } = new ExperimentVariable<int>(0);

        /// <summary>
        /// A continue is offered after every game whose score reaches the minimum.
        /// </summary>
        public ExperimentVariable<int> InitialRewardAfterGameCount { get; } = new ExperimentVariable<int>(0);
        public ExperimentVariable<int> RewardAfterGameCount { get; } = new ExperimentVariable<int>(1);
        public ExperimentVariable<int> RewardScorePercentageLow { get; } = new ExperimentVariable<int>(50);
        public ExperimentVariable<int> RewardScorePercentageHigh { get; } = new ExperimentVariable<int>(0);
        public ExperimentVariable<int> RewardScoreMinimum { get; } = new ExperimentVariable<int>(1);

        public ExperimentVariable<int> AppReviewMinimumGamePlays { get; } = new ExperimentVariable<int>(5);
        public ExperimentVariable<int> AppReviewMinimumHighScore { get; } = new ExperimentVariable<int>(3);
        public ExperimentVariable<int> AppReviewMinimumLevel { get; } = new ExperimentVariable<int>(2);
        public ExperimentVariable<int> NotificationsMinimumGamePlays { get; } = new ExperimentVariable<int>(1);
        public ExperimentVariable<int> NotificationsMinimumHighScore { get; } = new ExperimentVariable<int>(0);
        public ExperimentVariable<int> NotificationsMinimumLevel { get; } = new ExperimentVariable<int>(0);

        /// <summary>
        /// One per local notification: x is the delay in minutes, y the chance in percent.
        /// </summary>
        public IEnumerable<ExperimentVariable<Vector2>> AllNotificationInfoVariables { get; } = new[]
        {
            new ExperimentVariable<Vector2>(new Vector2(60 * 24, 100)),
            new ExperimentVariable<Vector2>(new Vector2(60 * 24 * 3, 100)),
            new ExperimentVariable<Vector2>(new Vector2(60 * 24 * 7, 50)),
        };
    }

    /// <summary>
    /// One experiment variable and its value (an experiment, or a test, may set it).
    /// </summary>
    public class ExperimentVariable<TValue>
    {
        public ExperimentVariable(TValue value)
        {
            Value = value;
        }

        public TValue Value { get; set; }
    }
}
