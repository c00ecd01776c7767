// Stand-in for Firebase Invites (deep links): no invitation link ever arrives.
using System;

namespace DallaVo.DeepLinking
{
    public class FirebaseInvitesController : IDisposable
    {
        public FirebaseInvitesController(Action<string> linkReceivedAction)
        {
            // No link arrives, so the action is never called and not kept.
        }

        public void Dispose()
        {
            // Nothing is held.
        }
    }
}
