/*
 * Passes analytics manager calls on to Firebase Analytics. SetupController checks Firebase
 * dependencies, fixing them asynchronously when needed, and only then sets the session timeout and
 * marks the controller initialised. Activate and Deactivate toggle collection only once that has
 * happened. Event names and parameter keys are rewritten to letters, digits and underscores, and
 * values are typed as long, double or string.
 */
#region Using Statements
using System.Collections.Generic;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Firebase;
using Firebase.Analytics;
using DallaVo.Helper;
#endregion

namespace DallaVo.Analytics
{
    public class FirebaseAnalyticsController : IAnalyticsController, IDebugLogType
    {
        /// <summary>
        /// Stays UnavailableOther until SetupController runs its check.
        /// </summary>
        private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

	    private bool activated;
		private bool initialised;

		private AnalyticsManager manager;

		#region Implementation
		/// <summary>
		/// When dependencies are already available, initialisation happens synchronously. Otherwise
		/// it waits for FixDependenciesAsync and happens only if the re-check reports Available;
		/// until then Activate and Deactivate do nothing.
		/// </summary>
		public void SetupController(AnalyticsManager ownerManager, int sessionTimeout)
        {
	        manager = ownerManager;

            // Check firebase dependences required for analytics to work
            dependencyStatus = FirebaseApp.CheckDependencies();
            if (dependencyStatus != DependencyStatus.Available)
            {
                FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
                {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == DependencyStatus.Available)
                    {
                        InitializeFirebase(sessionTimeout);
                    }
                });
                return;
            }
            InitializeFirebase(sessionTimeout);
        }

        public void Activate()
        {
			if (initialised && !activated)
			{
				FirebaseAnalytics.SetAnalyticsCollectionEnabled(true);
				activated = true;
            }
        }

        public void Deactivate()
        {
            if (initialised && activated)
            {
                FirebaseAnalytics.SetAnalyticsCollectionEnabled(false);
                activated = false;
            }
        }

        /// <summary>
        /// Marks the controller activated as well as initialised, so the manager's Activate call
        /// that follows setup does not reach SetAnalyticsCollectionEnabled here. The timeout is
        /// taken as seconds.
        /// </summary>
        private void InitializeFirebase(int sessionTimeout)
        {
            // Set session length
            FirebaseAnalytics.SetSessionTimeoutDuration(TimeSpan.FromSeconds(sessionTimeout));

            // Ensure analytics are active
			activated = true;
			initialised = true;
        }

	    public void SetPlayerId(string id)
	    {
		    FirebaseAnalytics.SetUserId(id);
	    }

        public void LogCustomEvent(string eventName, Dictionary<string, object> eventData)
        {
            FirebaseAnalytics.LogEvent(
				ConvertName(eventName),
				ConvertEventDataToFirebaseParameters(eventData));
        }

	    /// <summary>
	    /// Every character that is not a letter or digit becomes '_'. A result not starting with a
	    /// letter gets an 'x' prefix, plus '_' unless one already leads. For example, "Level Up!"
	    /// gives "Level_Up_", "3rd" gives "x_3rd" and "_id" gives "x_id".
	    /// </summary>
	    private string ConvertName(string eventName)
        {
            var replaced = eventName.Replace(character => !char.IsLetterOrDigit(character), '_');
            if (!char.IsLetter(replaced[0]))
            {
                return "x" + (replaced[0] == '_' ? "" : "_") + replaced;
            }
            return replaced;
        }

        /// <summary>
        /// Builds one Parameter per key in dictionary order; integer values are widened to long,
        /// other real numbers go to double, and anything else is sent as its ToString text.
        /// </summary>
        private Parameter[] ConvertEventDataToFirebaseParameters(Dictionary<string, object> eventData)
        {
            Parameter[] firebaseEventData = new Parameter[eventData.Keys.Count()];

            int index = 0;
            foreach (var key in eventData.Keys)
            {
                var firebaseKey = ConvertName(key);
                var data = eventData[key];

                Parameter firebaseEventParameter;
                if (data.IsIntegerNumber())
                {
                    long longValue = Convert.ToInt64(data);
                    firebaseEventParameter = new Parameter(firebaseKey, longValue);
                }
                else if (data.IsRealNumber())
                {
                    double doubleValue = Convert.ToDouble(data);
                    firebaseEventParameter = new Parameter(firebaseKey, doubleValue);
                }
                else
                {
                    string stringValue = data.ToString();
                    firebaseEventParameter = new Parameter(firebaseKey, stringValue);
                }

                firebaseEventData[index++] = firebaseEventParameter;
            }

            return firebaseEventData;
        }

        public void LogTransaction(string productId, decimal price, string currency, string transactionId = null, string payload = null)
        {}
        #endregion
    }
}
