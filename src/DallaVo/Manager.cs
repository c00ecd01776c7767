using System;
using System.Collections.Generic;
using DallaVo.NotificationManagement;
using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// Base of every manager. Its Initialiser runs the lifecycle: OnRegister, OnInitialise, OnActivate, and at the end
    /// OnDeactivate and OnShutdown. A manager owns its managed objects: deactivation releases those not persisted,
    /// shutdown releases the rest.
    /// </summary>
    public abstract class Manager : MonoBehaviour
    {
        private readonly List<IManagedObject> managedObjects = new List<IManagedObject>();
        private readonly HashSet<IManagedObject> persistentObjects = new HashSet<IManagedObject>();
        private bool registered, initialised, activated;

        /// <summary>
        /// The initialiser that registered this manager.
        /// </summary>
        protected Initialiser Initialiser { get; private set; }

        #region Lifetime
        protected virtual void OnRegister() { }
        protected virtual void OnInitialise() { }
        protected virtual void OnActivate(bool firstActivation) { }
        protected virtual void OnDeactivate() { }
        protected virtual void OnShutdown() { }

        internal void Register(Initialiser owner)
        {
            if (registered)
            {
                return;
            }

            registered = true;
            Initialiser = owner;
            OnRegister();
        }

        internal void Initialise()
        {
            if (!registered || initialised)
            {
                return;
            }

            initialised = true;
            OnInitialise();
        }

        internal void Activate()
        {
            if (!initialised || activated)
            {
                return;
            }

            // The initialiser activates a manager once, so this is always its first activation.
            activated = true;
            OnActivate(true);
        }

        internal void Deactivate()
        {
            if (!activated)
            {
                return;
            }

            activated = false;
            OnDeactivate();
            ReleaseManagedObjects(false);
        }

        internal void Shutdown()
        {
            if (!initialised)
            {
                return;
            }

            initialised = false;
            OnShutdown();
            ReleaseManagedObjects(true);
        }
        #endregion

        #region Managed objects
        protected TObject CreateManagedObject<TManager, TObject>()
            where TManager : Manager
            where TObject : ManagedObject<TManager>, new()
        {
            var managedObject = new TObject();
            RegisterManagedObject<TManager, TObject>(managedObject);
            return managedObject;
        }

        /// <summary>
        /// Takes ownership of the object and calls its OnInitialise with this manager.
        /// </summary>
        protected void RegisterManagedObject<TManager, TObject>(TObject managedObject)
            where TManager : Manager
            where TObject : ManagedObject<TManager>
        {
            if (managedObjects.Contains(managedObject))
            {
                return;
            }

            managedObjects.Add(managedObject);
            ((IManagedObject)managedObject).Attach(this);
        }

        /// <summary>
        /// Keeps the object alive when this manager is deactivated (it is still released on shutdown).
        /// </summary>
        protected void PersistManagedObject<TManager>(ManagedObject<TManager> managedObject) where TManager : Manager
        {
            if (managedObjects.Contains(managedObject))
            {
                persistentObjects.Add(managedObject);
            }
        }

        /// <summary>
        /// Drops ownership of the object and calls its OnShutdown; an object not owned here is ignored.
        /// </summary>
        public void ReleaseManagedObject<TManager>(ManagedObject<TManager> managedObject) where TManager : Manager
        {
            if (!managedObjects.Remove(managedObject))
            {
                return;
            }

            persistentObjects.Remove(managedObject);
            ((IManagedObject)managedObject).Detach();
        }

        private void ReleaseManagedObjects(bool includePersistent)
        {
            // A released object may release others, so work on a copy and skip those already gone.
            foreach (var managedObject in managedObjects.ToArray())
            {
                if (!managedObjects.Contains(managedObject) || (!includePersistent && persistentObjects.Contains(managedObject)))
                {
                    continue;
                }

                managedObjects.Remove(managedObject);
                persistentObjects.Remove(managedObject);
                managedObject.Detach();
            }
        }
        #endregion

        #region Notifications
        /// <summary>
        /// Delivers the notification to every listener of its type (see NotificationCentre).
        /// </summary>
        protected void Trigger<TNotification>(TNotification notification) where TNotification : INotification
        {
            NotificationCentre.Trigger(notification);
        }

        /// <summary>
        /// Calls the action for every later notification of type TNotification; the listener is the key for StopListener.
        /// </summary>
        public void Listen<TNotification>(object listener, Action<TNotification> action) where TNotification : INotification
        {
            NotificationCentre.Listen(listener, action);
        }

        public void StopListener<TNotification>(object listener) where TNotification : INotification
        {
            NotificationCentre.StopListener<TNotification>(listener);
        }
        #endregion
    }
}
