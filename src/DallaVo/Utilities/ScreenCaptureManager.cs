namespace DallaVo.Utilities
{
    /// <summary>
    /// Manager for screen captures; the game takes none, so it only takes part in the lifecycle.
    /// </summary>
    public class ScreenCaptureManager : Manager
    {
    }
}
