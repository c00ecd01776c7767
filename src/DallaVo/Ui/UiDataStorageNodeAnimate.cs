using System;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// An animation played forward to its end or backward to its start; it gets there on the next frame.
    /// </summary>
    [Serializable]
    public class UiDataStorageNodeAnimate : UiDataStorageNode
    {
        public enum State
        {
            Start,
            Forward,
            Backward,
        }

        private State animateState;

        public event Action reachedStartOfPlaybackEvent;
        public event Action reachedEndOfPlaybackEvent;

        /// <summary>
        /// Start rewinds at once; Forward and Backward play to the end or the start.
        /// </summary>
        public State AnimateState
        {
            get { return animateState; }
            set
            {
                animateState = value;
                Transition(value == State.Forward ? () => reachedEndOfPlaybackEvent?.Invoke() : value == State.Backward ? ReachedStartOfPlayback : (Action)null);
            }
        }

        public void ReachedStartOfPlayback()
        {
            reachedStartOfPlaybackEvent?.Invoke();
        }

        public override string ToString()
        {
            return animateState.ToString();
        }
    }

    /// <summary>
    /// A number that counts from one value to another while its animation plays forward.
    /// </summary>
    [Serializable]
    public class UiDataStorageNodeNumberCount : UiDataStorageNode
    {
        public UiDataStorageNodeAnimate animateCountDataStorage = new UiDataStorageNodeAnimate();

        private int toValue;

        public UiDataStorageNodeNumberCount()
        {
            animateCountDataStorage.reachedEndOfPlaybackEvent += () => RawCurrentValue = toValue;
        }

        public int RawCurrentValue { get; private set; }

        public void SetCountValues(int fromValue, int toValue)
        {
            RawCurrentValue = fromValue;
            this.toValue = toValue;
        }

        public override string ToString()
        {
            return RawCurrentValue.ToString();
        }
    }

    /// <summary>
    /// Pages that snap to targetPage. The on-screen instance registers on the next frame after the
    /// first target and snaps on the next frame after each later one.
    /// </summary>
    [Serializable]
    public class UiDataStorageNodePageSnap : UiDataStorageNode
    {
        private const int InstanceIdentifier = 0;

        public UiDataStorageNodeIntegerValue targetPage = new UiDataStorageNodeIntegerValue();

        private bool registered;

        public event Action<int> instanceRegistered;
        public event Action<int> instancePageChanged;
        public event Action<int, Vector2, bool> instanceDraggedOverLimit;

        public UiDataStorageNodePageSnap()
        {
            targetPage.changedAction += () => Transition(Snap);
        }

        public int FirstInstancePage { get; private set; }

        private void Snap()
        {
            var page = targetPage.Value;
            if (!registered)
            {
                registered = true;
                FirstInstancePage = page;
                instanceRegistered?.Invoke(InstanceIdentifier);
            }
            else if (page != FirstInstancePage)
            {
                FirstInstancePage = page;
                instancePageChanged?.Invoke(InstanceIdentifier);
            }
        }

        public override string ToString()
        {
            return "page " + FirstInstancePage;
        }
    }
}
