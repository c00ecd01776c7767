// Stand-in for Firebase Analytics: every call is recorded as a line in Log instead of being sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        /// <summary>
        /// One line per call, e.g. "LogEvent game_start level=3 mode=normal", for the host to show.
        /// </summary>
        public static readonly List<string> Log = new List<string>();

        private static bool collectionEnabled = true;

        /// <summary>
        /// While collection is off, events are dropped.
        /// </summary>
        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            collectionEnabled = enabled;
            Log.Add("SetAnalyticsCollectionEnabled " + enabled);
        }

        public static void SetSessionTimeoutDuration(TimeSpan timeSpan)
        {
            Log.Add("SetSessionTimeoutDuration " + timeSpan.TotalSeconds.ToString(CultureInfo.InvariantCulture) + "s");
        }

        public static void SetUserId(string userId)
        {
            Log.Add("SetUserId " + userId);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            if (collectionEnabled)
            {
                Log.Add(string.Join(" ", new[] { "LogEvent", name }.Concat(parameters.Select(parameter => parameter.ToString()))));
            }
        }
    }

    public class Parameter
    {
        public string Name { get; }
        /// <summary>
        /// A string, long or double.
        /// </summary>
        public object Value { get; }

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, double parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public override string ToString()
        {
            return Name + "=" + Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }
}
