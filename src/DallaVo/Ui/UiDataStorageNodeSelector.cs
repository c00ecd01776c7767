/*
 * Selector nodes report their current state as text. The generic selector stores a typed state and
 * starts a transition on every set, and the transition raises stateCompleteAction with the state
 * text. The toggle maps that state to a bool. The bitmask node is separate from the selector
 * chain: it keeps a 64-bit mask of enum members and raises no event.
 */
using System;
using System.Linq;
using UnityEngine;

namespace DallaVo.Ui
{
    /// <summary>
    /// Shows one of several states; a state change completes on the next frame with stateCompleteAction.
    /// </summary>
    [Serializable]
    public class UiDataStorageNodeSelector : UiDataStorageNode
    {
        /// <summary>
        /// A plain selector (deviceSelector) shows the state of the running platform.
        /// </summary>
        public virtual string CurrentStateString => Application.platform.ToString();

        /// <summary>
        /// Handlers get the state text read when the transition callback runs, so a state set again
        /// before then is reported as the newer one.
        /// </summary>
        public event Action<string> stateCompleteAction;

        protected void ChangeState()
        {
            Transition(() => stateCompleteAction?.Invoke(CurrentStateString));
        }

        public override string ToString()
        {
            return CurrentStateString;
        }
    }

    [Serializable]
    public class UiDataStorageNodeSelector<TState> : UiDataStorageNodeSelector
    {
        private TState state;

        public TState CurrentState
        {
            get { return state; }
            set
            {
                state = value;
                // Runs on every assignment, even when the value has not changed.
                ChangeState();
            }
        }

        /// <summary>
        /// For the toggle, the default state is Off, the first enum member, so the text starts as
        /// "Off".
        /// </summary>
        public override string CurrentStateString => state.ToString();
    }

    [Serializable]
    public class UiDataStorageNodeSelectorToggle : UiDataStorageNodeSelector<UiDataStorageNodeSelectorToggle.State>
    {
        public enum State
        {
            Off,
            On,
        }

        public bool CurrentBooleanState
        {
            // A new toggle reads false, because the default state is Off.
            get { return CurrentState == State.On; }
            set { CurrentState = value ? State.On : State.Off; }
        }
    }

    /// <summary>
    /// Shows any set of states at once: the members of a [Flags] enum, or of a plain enum by index.
    /// </summary>
    [Serializable]
    public class UiDataStorageNodeSelectorBitmask<TEnum> : UiDataStorageNode
    {
        /// <summary>
        /// One bit per member, or the member's own bits for a [Flags] enum.
        /// </summary>
        private long mask;

        private static long Bits(TEnum state)
        {
            var value = Convert.ToInt64(state);
            // A [Flags] value is used as it is. Otherwise the member's value becomes a bit index;
            // for example, NoAds (2) maps to 1 << 2 = 4.
            return typeof(TEnum).IsDefined(typeof(FlagsAttribute), false) ? value : 1L << (int)value;
        }

        public bool IsSet(TEnum state)
        {
            // Every bit of the member must be set. Because of this, a [Flags] member whose value
            // is 0 always reads as set.
            return (mask & Bits(state)) == Bits(state);
        }

        public void SetState(TEnum state)
        {
            mask |= Bits(state);
        }

        public void UnsetState(TEnum state)
        {
            // Clears every bit of the member, so unsetting a combined flag clears all of its
            // parts.
            mask &= ~Bits(state);
        }

        public void ClearState()
        {
            mask = 0;
        }

        public override string ToString()
        {
            // Set members are listed in Enum.GetValues order; Settings and Reward set give
            // "Settings,Reward", and an empty mask gives "".
            return string.Join(",", Enum.GetValues(typeof(TEnum)).Cast<TEnum>().Where(IsSet));
        }
    }

    [Serializable]
    public class UiDataStorageNodeSelectorNavigationBarBitmask : UiDataStorageNodeSelectorBitmask<UiDataStorageNodeSelectorNavigationBarBitmask.ButtonId>
    {
        /// <summary>
        /// A plain enum, so each button is mapped by its index: Settings is bit 1 and
        /// StoreEnvironment is 1 &lt;&lt; 8 = 256.
        /// </summary>
        public enum ButtonId
        {
            Settings,
            Leaderboards,
            NoAds,
            Reward,
            StoreCombined,
            StoreBasic,
            StorePremium,
            StoreSpecial,
            StoreEnvironment,
        }
    }
}
