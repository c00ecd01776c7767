// Stand-in for the GameAnalytics Unity SDK: every call is recorded as a line in Log instead of being sent.
using System.Collections.Generic;
using System.Globalization;

namespace GameAnalyticsSDK
{
    /// <summary>
    /// Parsed by name from the events' Status values.
    /// </summary>
    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start = 1,
        Complete = 2,
        Fail = 3,
    }

    /// <summary>
    /// Only Debug is defined here, whereas the GameAnalytics SDK's GAErrorSeverity also has
    /// Undefined, Info, Warning, Error and Critical.
    /// </summary>
    public enum GAErrorSeverity
    {
        Debug = 1,
    }

    public static class GameAnalytics
    {
        /// <summary>
        /// One line per call, e.g. "NewProgressionEvent Complete level:2 score=12", for the host to show.
        /// </summary>
        public static readonly List<string> Log = new List<string>();

        private static bool submissionEnabled = true;

        public static void Initialize()
        {
            submissionEnabled = true;
            Log.Add("Initialize");
        }

        public static void SetCustomId(string customId)
        {
            Log.Add("SetCustomId " + customId);
        }

        /// <summary>
        /// While submission is off, events are dropped.
        /// </summary>
        public static void SetEnabledEventSubmission(bool flag)
        {
            submissionEnabled = flag;
            Log.Add("SetEnabledEventSubmission " + flag);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            AddEvent("NewProgressionEvent " + progressionStatus + " " + progression01);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score)
        {
            AddEvent("NewProgressionEvent " + progressionStatus + " " + progression01 + " score=" + score);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02)
        {
            NewProgressionEvent(progressionStatus, progression01 + ":" + progression02);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score)
        {
            NewProgressionEvent(progressionStatus, progression01 + ":" + progression02, score);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03)
        {
            NewProgressionEvent(progressionStatus, progression01 + ":" + progression02 + ":" + progression03);
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score)
        {
            NewProgressionEvent(progressionStatus, progression01 + ":" + progression02 + ":" + progression03, score);
        }

        public static void NewDesignEvent(string eventName)
        {
            AddEvent("NewDesignEvent " + eventName);
        }

        public static void NewDesignEvent(string eventName, float eventValue)
        {
            AddEvent("NewDesignEvent " + eventName + " value=" + eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewErrorEvent(GAErrorSeverity severity, string message)
        {
            AddEvent("NewErrorEvent " + severity + " " + message);
        }

        private static void AddEvent(string line)
        {
            if (submissionEnabled)
            {
                Log.Add(line);
            }
        }
    }
}
