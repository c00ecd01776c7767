using System.Collections.Generic;
using DallaVo.NotificationManagement;
using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// Starts the program: in Awake it acquires the managers (AcquireManagers), collects every manager on its
    /// GameObject and runs OnRegister on all, then OnInitialise on all, then OnActivate(true) on all, then OnStartup.
    /// A manager acquired later joins the lifecycle at once. On destroy or quit the managers are deactivated and shut
    /// down in reverse order.
    /// </summary>
    public class Initialiser : MonoBehaviour
    {
        private enum Stage
        {
            None,
            Registered,
            Initialised,
            Activated,
            Shutdown,
        }

        private readonly List<Manager> managers = new List<Manager>();
        private Stage stage;

        /// <summary>
        /// The managers in lifecycle order.
        /// </summary>
        internal IReadOnlyList<Manager> Managers => managers;

        protected virtual void Awake()
        {
            // A new initialiser starts a new program: listeners of an earlier one are dropped.
            NotificationCentre.Clear();

            AcquireManagers();

            foreach (var manager in gameObject.GetComponentsInChildren<Manager>(true))
            {
                if (manager.gameObject == gameObject)
                {
                    managers.Add(manager);
                }
            }

            // Managers acquired while a stage runs are brought up to it in Join, so indexed loops see them too.
            stage = Stage.Registered;
            for (int i = 0; i < managers.Count; i++)
            {
                managers[i].Register(this);
            }

            stage = Stage.Initialised;
            for (int i = 0; i < managers.Count; i++)
            {
                managers[i].Initialise();
            }

            stage = Stage.Activated;
            for (int i = 0; i < managers.Count; i++)
            {
                managers[i].Activate();
            }

            OnStartup();
        }

        /// <summary>
        /// Subclasses call AcquireManager for each manager they need here.
        /// </summary>
        protected virtual void AcquireManagers() { }

        /// <summary>
        /// Runs once every manager is active.
        /// </summary>
        protected virtual void OnStartup() { }

        /// <summary>
        /// The manager of type TManager (or derived) on this object, or null.
        /// </summary>
        public TManager GetManager<TManager>() where TManager : Manager
        {
            TryGetManager(out TManager manager);
            return manager;
        }

        public bool TryGetManager<TManager>(out TManager manager) where TManager : Manager
        {
            manager = gameObject.GetComponent<TManager>();
            if (manager == null)
            {
                // A destroyed component compares equal to null: hand out a true null.
                manager = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// The manager of type TManager on this object, added first if missing.
        /// </summary>
        public TManager AcquireManager<TManager>() where TManager : Manager
        {
            var manager = GetManager<TManager>();
            if (manager == null)
            {
                manager = gameObject.AddComponent<TManager>();
            }

            if (stage != Stage.None)
            {
                Join(manager);
            }

            return manager;
        }

        private void Join(Manager manager)
        {
            if (managers.Contains(manager) || stage == Stage.Shutdown)
            {
                return;
            }

            managers.Add(manager);
            manager.Register(this);
            if (stage >= Stage.Initialised)
            {
                manager.Initialise();
            }

            if (stage >= Stage.Activated)
            {
                manager.Activate();
            }
        }

        private void Shutdown()
        {
            if (stage == Stage.None || stage == Stage.Shutdown)
            {
                return;
            }

            stage = Stage.Shutdown;
            for (int i = managers.Count - 1; i >= 0; i--)
            {
                managers[i].Deactivate();
            }

            for (int i = managers.Count - 1; i >= 0; i--)
            {
                managers[i].Shutdown();
            }
        }

        protected virtual void OnApplicationQuit()
        {
            Shutdown();
        }

        protected virtual void OnDestroy()
        {
            Shutdown();
        }
    }
}
