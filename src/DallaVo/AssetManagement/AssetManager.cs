#region Using Statements
using System;
using System.Collections.Generic;
using DallaVo.Error;
using DallaVo.Helper;
using UnityEngine;
using Object = UnityEngine.Object;

#if UNITY_EDITOR
using UnityEditor;
#endif
#endregion

namespace DallaVo.AssetManagement
{
    /// <summary>
    ///     Manager for handling AssetBundle and Resources API asset requests.
    /// </summary>
    public class AssetManager : Manager
    {
        #region Statics
        [DebugLogging.Category]
        public static readonly string LogCategory = typeof(AssetManager).FullName;
        #endregion

        #region Fields/Properties
        /// <summary>
        ///     Manager to handle AssetBundles.
        /// </summary>
        private AssetBundleManager assetBundleManager;

        
        /// <summary>
        /// Property to access SceneManager
        /// </summary>
        public SceneManager SceneManager { get; private set; }
        #endregion

        #region Lifetime
        protected override void OnInitialise()
        {
            base.OnInitialise();
            SceneManager = Initialiser.GetManager<SceneManager>();
        }

        protected override void OnActivate(bool firstActivation)
        {
            base.OnActivate(firstActivation);
            Initialiser.TryGetManager(out assetBundleManager);
        }
        #endregion

        #region Implementation
        private bool IsAssetBundleAsset(string assetName)
        {
            return assetBundleManager != null && assetBundleManager.Ready && assetBundleManager.ContainsAsset(assetName);
        }

        private AssetLoader CreateAssetLoader<TAsset>(string assetName, IHandle parentHandle, IAsynchronousOperation<TAsset> asynchronousOperation, Action finaliseAction = null, bool persistDeactivate = false)
        {
            if (string.IsNullOrEmpty(assetName))
            {
                throw new InvalidOperationException("Cannot pass a null or empty file name to Load/Clone. Use CreateAssetLoadGroup if a handle is required");
            }

	        // Create loader
            AssetLoader assetLoader;
            if (IsAssetBundleAsset(assetName))
            {
                // Create asset bundle asset loader
                var assetBundleLoader = new BundleAssetLoader(assetBundleManager);
                assetLoader = assetBundleLoader;
                RegisterManagedObject<AssetManager, BundleAssetLoader>(assetBundleLoader);
            }
            else
            {
                // Create resource only asset loader
                assetLoader = CreateManagedObject<AssetManager, ResourceAssetLoader>();
            }

            if (persistDeactivate)
            {
                this.PersistManagedObject(assetLoader);
            }

            assetLoader.assetName = assetName;

			// Setup callbacks
	        assetLoader.Parent = (AssetLoader)parentHandle;
			assetLoader.CancelledAction = asynchronousOperation.OnCancel;
            assetLoader.ExceptionAction = asynchronousOperation.OnException;
	        assetLoader.FinaliseAction = finaliseAction;

			// Return handle
	        return assetLoader;
        }

        public IHandle CreateAssetLoadGroup(IAsynchronousOperation asynchronousOperation, IHandle parentHandle = null, Action finaliseAction = null, bool persistDeactivate = false)
        {
	        // Create loader
            var assetLoader = CreateManagedObject<AssetManager, GroupAssetLoader>();
	        
            if (persistDeactivate)
            {
                this.PersistManagedObject(assetLoader);
            }

            // Setup callbacks
            assetLoader.SetCompletionAction<object>(unused => asynchronousOperation.OnComplete());
			assetLoader.Parent = (AssetLoader)parentHandle;
			assetLoader.CancelledAction = asynchronousOperation.OnCancel;
			assetLoader.FinaliseAction = finaliseAction;

			// Return handle
			return assetLoader;
        }

        public IHandle LoadAssetScene(string sceneName, IAsynchronousOperation<SceneManager.IScene> asynchronousOperation, IHandle parentHandle = null, Action finaliseAction = null, bool persistDeactivate = false)
        {
            // Setup loader
            var assetLoader = CreateAssetLoader(sceneName, parentHandle, asynchronousOperation, finaliseAction, persistDeactivate);
            assetLoader.SetCompletionAction<SceneManager.IScene>(asynchronousOperation.OnComplete);
            assetLoader.FailedAction = asynchronousOperation.OnFailed;
	        assetLoader.ExceptionAction = asynchronousOperation.OnException;

	        // Load async
	        assetLoader.LoadScene(sceneName);
            
            // Return handle
            return assetLoader;
        }

        public IHandle CloneAsset<TAsset>(string assetName, IAsynchronousOperation<TAsset> asynchronousOperation, IHandle parentHandle = null, Action finaliseAction = null, bool persistDeactivate = false) where TAsset : Object
        {
	        // Setup proxy callbacks to clone
	        var loadOperation = new DefaultAsynchronousOperation<TAsset>();
	        loadOperation.completionAction += loadedObject =>
	        {
		        var clonedAsset = Object.Instantiate(loadedObject);
                asynchronousOperation.OnComplete(clonedAsset);
	        };
            loadOperation.failedAction += asynchronousOperation.OnFailed;
            loadOperation.cancelAction += asynchronousOperation.OnCancel;
	        loadOperation.exceptionAction += asynchronousOperation.OnException;

            // Return standard load
            return LoadAsset(assetName, loadOperation, parentHandle, finaliseAction, persistDeactivate);
        }

        public IHandle LoadAsset<TAsset>(string assetName, IAsynchronousOperation<TAsset> asynchronousOperation, IHandle parentHandle = null, Action finaliseAction = null, bool persistDeactivate = false) where TAsset : Object
        {
	        // Setup loader
			var assetLoader = CreateAssetLoader(assetName, parentHandle, asynchronousOperation, finaliseAction, persistDeactivate);
			assetLoader.SetCompletionAction<TAsset>(asynchronousOperation.OnComplete);
	        assetLoader.FailedAction = asynchronousOperation.OnFailed;
	        assetLoader.ExceptionAction = asynchronousOperation.OnException;

	        // Load async
	        assetLoader.Load<TAsset>(assetName);

			// Return handle
	        return assetLoader;
        }
        #endregion

        #region Types
        public interface IHandle : DallaVo.IHandle
        {
            bool Finalised { get; }
        }

        private class BundleAssetLoader : AssetLoader
        {
            private AssetBundleManager assetBundleManager;
            private DallaVo.IHandle handle;

            public BundleAssetLoader(AssetBundleManager manager)
	        {
		        assetBundleManager = manager;
	        }

	        public override void LoadScene(string sceneName)
	        {
		        if (handle != null)
		        {
			        throw new InvalidOperationException("Cannot load two assets with the same AssetLoader");
		        }

		        throw new NotImplementedException("Asset bundle loading is not yet implemented");
	        }

			public override void Load<TAsset>(string assetName)
            {
	            if (handle != null)
	            {
		            throw new InvalidOperationException("Cannot load two assets with the same AssetLoader");
	            }

	            handle = assetBundleManager.LoadAsset<TAsset>(assetName, new Operation<TAsset>(this));
            }

            public override bool Cancel()
            {
	            return base.Cancel() && (handle == null || handle.Cancel());
            }

            private class Operation<TAsset> : IAsynchronousOperation<TAsset>, IAsynchronousOperationFailure
            {
                public Operation(BundleAssetLoader bundleAssetLoader)
                {
                    Loader = bundleAssetLoader;
                }

                public void OnComplete(TAsset asset)
                {
                    Loader.OnComplete(asset);
                }

                public void OnFailed(IError error)
                {
                    Loader.OnFail(error);
                }

                public void OnException(Exception exception)
                {
                    Loader.OnException(exception);
                }

                public void OnCancel()
                {
                    Loader.Cancel();
                }

                private readonly BundleAssetLoader Loader;
            }
        }

        private class GroupAssetLoader : AssetLoader
        {
			private bool cancelled;

            public override void OnInitialise(AssetManager ownerManager)
            {
                base.OnInitialise(ownerManager);
                this.Manager.StartCoroutine(WaitForComplete());
            }

            private System.Collections.IEnumerator WaitForComplete()
            {
                yield return null;
                if (!cancelled)
                {
                    this.OnComplete(null);
                }
            }

            public override bool Cancel()
            {
	            cancelled = true;
	            return base.Cancel();
            }

            public override void LoadScene(string sceneName)
	        {
				throw new InvalidOperationException("Group asset loaders cannot load assets themselves");
			}

	        public override void Load<TypeAsset>(string assetName)
	        {
		        throw new InvalidOperationException("Group asset loaders cannot load assets themselves");
	        }
        }

        private class ResourceAssetLoader : AssetLoader
        {
	        private bool cancelled;
            private SceneManager.ISceneLoadHandle sceneLoadHandle;

	        public override void LoadScene(string sceneName)
	        {
                Action<SceneManager.IScene> loadComplete = scene =>
                {
                    if (scene == null)
                    {
                        OnFail(new LogError(LogCategory, $"Failed to load scene: '{sceneName}'."));
                    }
                    else
                    {
                        OnComplete(scene);
                    }
                };
                sceneLoadHandle = this.Manager.SceneManager.LoadSceneAdditive(sceneName, loadComplete, null);
			}

			public override void Load<TypeAsset>(string assetName)
	        {
		        if (string.IsNullOrEmpty(assetName))
		        {
			        throw new ArgumentException("Loading an empty asset is not supported");
		        }

		        var resourceRequest = Resources.LoadAsync<TypeAsset>(assetName);
		        this.Manager.StartCoroutine(WaitForResourceLoad(assetName, resourceRequest));
	        }

	        private System.Collections.IEnumerator WaitForResourceLoad(string assetName, ResourceRequest request)
	        {
		        yield return request;

		        if (cancelled)
		        {
			        yield break;
		        }

		        if (request.asset == null)
		        {
			        OnFail(new LogError(LogCategory, $"Failed to load asset: '{assetName}'."));
		        }
		        else
		        {
			        OnComplete(request.asset);
		        }
	        }

	        public override bool Cancel()
	        {
		        cancelled = true;

                if (sceneLoadHandle != null)
                {
                    sceneLoadHandle.Cancel();
                }

                return base.Cancel();
	        }
        }

        private abstract class AssetLoader : ManagedObject<AssetManager>, IHandle
        {
	        private Action<object> completionAction;
	        private AssetLoader parent;
	        private bool released, finished;
            public string assetName;

            public int ReferenceCount { get; private set; }
	        public bool Finalised => ReferenceCount == 0;

	        public AssetLoader()
	        {
		        ReferenceCount = 1;
	        }

            public AssetLoader Parent
	        {
		        set
		        {
					if (parent != null)
					{
						throw new InvalidOperationException("Parent has already been set");
					}

					// Set parent
					parent = value;

					// Initialise parent if non-null
					if (parent == null)
					{
						return;
					}

					// Sanity
					if (parent.Finalised)
					{
						throw new InvalidOperationException("Parent has already finalised");
					}

					// Adjust parent count
					parent.ReferenceCount++;
		        }
	        }

            public Action CancelledAction { private get; set; }
	        public Action<IError> FailedAction { private get; set; }
            public Action<Exception> ExceptionAction { private get; set; }
	        public Action FinaliseAction { private get; set; }

	        public void SetCompletionAction<TAsset>(Action<TAsset> action)
	        {
		        completionAction = asset =>
		        {
					action?.Invoke((TAsset)asset);
				};
	        }

	        protected void OnComplete(object asset)
	        {
		        if (finished)
		        {
			        return;
		        }

		        completionAction?.Invoke(asset);
                finished = true;
                Finalise();
	        }

	        protected void OnFail(IError error)
	        {
		        if (finished)
		        {
			        return;
		        }

				FailedAction?.Invoke(error);
                finished = true;
                Finalise();
	        }

            protected void OnException(Exception exception)
	        {
		        if (finished)
		        {
			        return;
		        }

		        if (ExceptionAction != null)
		        {
			        ExceptionAction.Invoke(exception);
		        }
                finished = true;
                Finalise();
	        }

			public virtual bool Cancel()
	        {
				if (finished)
				{
					return false;
				}

				CancelledAction?.Invoke();
                finished = true;
                Finalise();
				return true;
	        }

	        public abstract void LoadScene(string sceneName);
	        public abstract void Load<TAsset>(string assetName) where TAsset : Object;

	        protected virtual void Finalise()
	        {
				if (ReferenceCount == 0)
		        {
			        throw new InvalidOperationException("Reference count error");
		        }

		        ReferenceCount--;
				if (ReferenceCount > 0)
				{
					return;
				}

                FinaliseAction?.Invoke();

                if (parent != null)
				{
					parent.Finalise();
				}

				if (released)
				{
					return;
				}

				released = true;
                this.Manager.ReleaseManagedObject(this);
	        }

	        public override void OnShutdown()
	        {
		        if (!released)
		        {
                    released = true;
			        Cancel();
		        }

		        base.OnShutdown();
	        }
        }
        #endregion
    }
}
