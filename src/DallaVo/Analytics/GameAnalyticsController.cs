/*
 * Maps the manager's Progression, Design and Debug events onto GameAnalytics SDK calls by reading
 * fixed keys from the event data, and ignores other event names. The first Activate initialises
 * the SDK, since SetupController does nothing. Later Activate and Deactivate calls switch event
 * submission on and off.
 */
#region Using Statements
using GameAnalyticsSDK;
using DallaVo.Helper;
using System;
using System.Collections.Generic;
#endregion

namespace DallaVo.Analytics
{
    public class GameAnalyticsController : IAnalyticsController, IDebugLogType
    {
	    private bool initialised, activated;

		public void SetupController(AnalyticsManager ownerManager, int sessionTimeout)
		{}

        public void SetPlayerId(string id)
        {
            GameAnalytics.SetCustomId(id);
        }

        /// <summary>
        /// The first call only initialises the SDK, a call after Deactivate re-enables submission,
        /// and a call while active changes nothing.
        /// </summary>
        public void Activate()
        {
            if (!initialised)
            {
                GameAnalytics.Initialize();
                initialised = true;
            }
            else if (!activated)
            {
                GameAnalytics.SetEnabledEventSubmission(true);
            }

			activated = true;
        }

        public void Deactivate()
        {
            if (initialised && activated)
            {
                GameAnalytics.SetEnabledEventSubmission(false);
                activated = false;
            }
        }

        #region Implementation
	    /// <summary>
	    /// Returns true for any present value that IsNumber does not treat as a number, but value
	    /// is non-null only when that value is a string.
	    /// </summary>
	    private static bool GetEventDataString(Dictionary<string, object> eventData, string key, out string value)
	    {
		    value = null;
		    if (eventData.TryGetValue(key, out var objectValue) && !objectValue.IsNumber())
		    {
			    value = objectValue as string;
			    return true;
		    }
		    return false;
	    }

	    /// <summary>
	    /// Accepts only a boxed int; a long or short under the key counts as absent.
	    /// </summary>
	    private static bool GetEventDataInteger(Dictionary<string, object> eventData, string key, out int value)
	    {
		    value = 0;
		    if (eventData.TryGetValue(key, out var objectValue) && objectValue is int)
		    {
			    value = (int)objectValue;
			    return true;
		    }
		    return false;
	    }

	    /// <summary>
	    /// Accepts only a boxed float, so a double under the key counts as absent.
	    /// </summary>
	    private static bool GetEventDataFloat(Dictionary<string, object> eventData, string key, out float value)
	    {
		    value = 0;
		    if (eventData.TryGetValue(key, out var objectValue) && objectValue is float)
		    {
			    value = (float)objectValue;
			    return true;
		    }
		    return false;
	    }

	    /// <summary>
	    /// Parses the string as a TEnum member name, case-sensitively. A missing key, an unknown
	    /// name or a null string all return false with the default value, since
	    /// ArgumentNullException derives from ArgumentException.
	    /// </summary>
	    private static bool GetEventDataEnumeration<TEnum>(Dictionary<string, object> eventData, string key, out TEnum value)
	    {
		    value = default(TEnum);
		    if (!GetEventDataString(eventData, key, out var stringValue))
		    {
				return false;
		    }

		    try
		    {
			    value = (TEnum)Enum.Parse(typeof(TEnum), stringValue);
			    return true;
		    }
		    catch (ArgumentException)
		    {
		    }
		    return false;
	    }

	    private void LogProgressionEvent(Dictionary<string, object> eventData)
        {
	        // A missing or unparsable Status falls back to Undefined.
	        if (!GetEventDataEnumeration(eventData, AnalyticsManager.StatusParameterKey, out GAProgressionStatus status))
	        {
		        status = GAProgressionStatus.Undefined;
	        }

	        var hasFirst = GetEventDataString(eventData, AnalyticsManager.FirstParameterKey, out var firstValue);
			var hasSecond = GetEventDataString(eventData, AnalyticsManager.SecondParameterKey, out var secondValue);
			var hasThird = GetEventDataString(eventData, AnalyticsManager.ThirdParameterKey, out var thirdValue);
			var hasScore = GetEventDataInteger(eventData, AnalyticsManager.ScoreParameterKey, out var scoreValue);

			// The overload follows how many consecutive levels are present. Without First nothing
			// is sent, Third is ignored unless Second is present, and Score is appended whenever
			// it is an int.
			if (hasFirst)
            {
				if (hasSecond)
				{
					if (hasThird)
					{
						if (hasScore)
						{
							GameAnalytics.NewProgressionEvent(status, firstValue, secondValue, thirdValue, scoreValue);
						}
						else
						{
							GameAnalytics.NewProgressionEvent(status, firstValue, secondValue, thirdValue);
						}
					}
					else
					{
						if (hasScore)
						{
							GameAnalytics.NewProgressionEvent(status, firstValue, secondValue, scoreValue);
						}
						else
						{
							GameAnalytics.NewProgressionEvent(status, firstValue, secondValue);
						}
					}
				}
				else
				{
					if (hasScore)
					{
						GameAnalytics.NewProgressionEvent(status, firstValue, scoreValue);
					}
					else
					{
						GameAnalytics.NewProgressionEvent(status, firstValue);
					}
				}
	        }
        }

        private static void AddEventDataParameter(Dictionary<string, object> eventData, string key, List<string> parameterList)
        {
	        if (GetEventDataString(eventData, key, out var value))
	        {
		        parameterList.Add(value);
	        }
        }

        /// <summary>
        /// Collects string values under the keys "0", "1", "2" and so on, stopping at the first
        /// missing index; numeric entries are skipped without ending the scan.
        /// </summary>
        private void LogDesignEvent(Dictionary<string, object> eventData)
        {
            var parameterList = new List<string>();
            int index = 0;
            while (eventData.ContainsKey(index.ToString()))
            {
                AddEventDataParameter(eventData, index.ToString(), parameterList);
                index++;
            }

            if (parameterList.Count > 0)
            {
                // For example, "0" = "Shop" and "1" = "Open" give the ID "Shop:Open"; a float
                // under Value is sent with it.
                var designEventId = string.Join(":", parameterList.ToArray());
				if (GetEventDataFloat(eventData, AnalyticsManager.ValueParameterKey, out var value))
				{
					GameAnalytics.NewDesignEvent(designEventId, value);
				}
				else
				{
					GameAnalytics.NewDesignEvent(designEventId);
				}
            }
        }

        /// <summary>
        /// Sends the Value entry's ToString text as a debug-severity error event; without a Value
        /// entry nothing is sent.
        /// </summary>
        private void LogDebugEvent(Dictionary<string, object> eventData)
        {
            if (eventData.TryGetValue(AnalyticsManager.ValueParameterKey, out var debugMessageObject))
            {
                GameAnalytics.NewErrorEvent(GAErrorSeverity.Debug, debugMessageObject.ToString());
            }
        }

        public void LogCustomEvent(string eventName, Dictionary<string, object> eventData)
        {
            switch (eventName)
            {
                case AnalyticsManager.ProgressionEventName:
                    LogProgressionEvent(eventData);
                    break;
                case AnalyticsManager.DesignEventName:
                    LogDesignEvent(eventData);
                    break;
                case AnalyticsManager.DebugEventName:
                    LogDebugEvent(eventData);
                    break;
            }
        }

        public void LogTransaction(string productId, decimal price, string currency, string transactionId = null, string payload = null)
        {}
        #endregion
    }
}
