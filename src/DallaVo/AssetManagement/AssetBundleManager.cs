using DallaVo.Error;

namespace DallaVo.AssetManagement
{
    /// <summary>
    /// Asset bundle source. This build ships no bundles: it is ready at once and holds no assets, so every asset
    /// comes from Resources.
    /// </summary>
    public class AssetBundleManager : Manager
    {
        public bool Ready => true;

        public bool ContainsAsset(string assetName)
        {
            return false;
        }

        /// <summary>
        /// Fails at once: no bundle holds the asset.
        /// </summary>
        public IHandle LoadAsset<TAsset>(string assetName, IAsynchronousOperation<TAsset> asynchronousOperation)
        {
            asynchronousOperation.OnFailed(new LogError(typeof(AssetBundleManager).FullName, $"No asset bundle holds '{assetName}'."));
            return new FinishedHandle();
        }

        private class FinishedHandle : IHandle
        {
            public bool Cancel()
            {
                return false;
            }
        }
    }
}
