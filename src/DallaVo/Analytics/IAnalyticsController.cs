using System.Collections.Generic;

namespace DallaVo.Analytics
{
    /// <summary>
    /// An analytics service that AnalyticsManager creates by reflection and fans events out to.
    /// </summary>
    public interface IAnalyticsController
    {
        void SetupController(AnalyticsManager ownerManager, int sessionTimeout);
        void SetPlayerId(string id);
        void Activate();
        void Deactivate();
        void LogCustomEvent(string eventName, Dictionary<string, object> eventData);
        void LogTransaction(string productId, decimal price, string currency, string transactionId = null, string payload = null);
    }
}
