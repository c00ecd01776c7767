using System;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// A value holder of a panel, shown by one on-screen instance. Its ToString is what a player sees.
    /// </summary>
    public abstract class UiDataStorageNode
    {
        private int transitions;

        /// <summary>
        /// Runs completeAction on the next frame, when the on-screen instance finishes the transition;
        /// a newer transition replaces a pending one.
        /// </summary>
        protected void Transition(Action completeAction)
        {
            var transition = ++transitions;
            EngineHost.NextFrame(() =>
            {
                if (transition == transitions)
                {
                    completeAction?.Invoke();
                }
            });
        }

        public override string ToString()
        {
            return "";
        }
    }

    /// <summary>
    /// A value that is either assigned or left to the scene's default.
    /// </summary>
    [Serializable]
    public class UiDataStorageNodeValue<TValue> : UiDataStorageNode
    {
        private TValue value;

        public event Action changedAction;

        public TValue Value
        {
            get { return value; }
            set
            {
                this.value = value;
                Assigned = true;
                changedAction?.Invoke();
            }
        }

        public bool Assigned { get; private set; }

        public TValue AssignedValue => Assigned ? value : default;

        public void Unset()
        {
            value = default;
            Assigned = false;
            changedAction?.Invoke();
        }

        public override string ToString()
        {
            return Assigned ? Convert.ToString(value) : "";
        }
    }
}
