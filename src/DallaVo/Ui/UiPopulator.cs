/*
 * Base component for showing a node: OnEnable and LateUpdate both call Populate, which retries
 * Setup until it succeeds and then calls Refresh.
 */
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Behaviour that shows one node: once Setup succeeds, Refresh runs on enable and every frame.
    /// </summary>
    public abstract class UiPopulator : MonoBehaviour
    {
        private bool ready;

        public abstract UiDataStorageNode Node { get; }

        public virtual void Awake()
        {
        }

        public abstract void Register(UiDataStorageNode node);

        protected virtual void OnEnable()
        {
            Populate();
        }

        protected virtual void OnDisable()
        {
        }

        protected void LateUpdate()
        {
            Populate();
        }

        private void Populate()
        {
            if (!ready)
            {
                // Setup is called again on each call until it returns true. After that it is never
                // called again, even across disable and enable.
                ready = Setup();
            }

            if (ready)
            {
                Refresh();
            }
        }

        protected abstract void Refresh();

        protected abstract bool Setup();
    }
}
