// Stand-in for Firebase Instance ID: the token is generated once per run and handed out at once.
using System;
using System.Threading.Tasks;
using Firebase.Analytics;

namespace Firebase.InstanceId
{
    public sealed class FirebaseInstanceId
    {
        public static FirebaseInstanceId DefaultInstance { get; } = new FirebaseInstanceId();

        private readonly string token = Guid.NewGuid().ToString("N");

        public Task<string> GetTokenAsync()
        {
            FirebaseAnalytics.Log.Add("GetTokenAsync " + token);

            return Task.FromResult(token);
        }
    }
}
