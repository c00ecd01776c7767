/*
 * Button nodes that code presses directly. Press checks Enabled, which comes from pressEnabled. If
 * enabled, it raises pressedAction, then the shared event through the virtual OnPressedShared,
 * then pressedUpAction. The URL button swaps the shared event for one that carries its own type.
 * The switch flips its state only after a press that succeeded. The input field stores text and
 * reports each set with its value.
 */
using System;

namespace DallaVo.Ui
{
    [Serializable]
    public class UiDataStorageNodeButton : UiDataStorageNode
    {
        public UiDataStorageNodeBooleanValue pressEnabled = new UiDataStorageNodeBooleanValue();

        public event Action pressedAction;
        public event Action pressedUpAction;
        public event Action<UiDataStorageNodeButton> pressedActionShared;

        /// <summary>
        /// Enabled unless pressEnabled is assigned false.
        /// </summary>
        public bool Enabled => !pressEnabled.Assigned || pressEnabled.Value;

        /// <summary>
        /// A tap (press and release) on the button; false when it is disabled.
        /// </summary>
        public virtual bool Press()
        {
            if (!Enabled)
            {
                return false;
            }

            pressedAction?.Invoke();
            // This runs between press and release, so shared listeners hear of the press before
            // pressedUpAction. Subclasses send it to their own event.
            OnPressedShared();
            pressedUpAction?.Invoke();
            return true;
        }

        protected virtual void OnPressedShared()
        {
            pressedActionShared?.Invoke(this);
        }

        public override string ToString()
        {
            return Enabled ? "enabled" : "disabled";
        }
    }

    [Serializable]
    public class UiDataStorageNodeUrlButton : UiDataStorageNodeButton
    {
        [UnityEngine.SerializeField]
        private string url;
        [UnityEngine.SerializeField]
        private string title;

        public UiDataStorageNodeUrlButton()
        {
        }

        public UiDataStorageNodeUrlButton(string url, string title)
        {
            this.url = url;
            this.title = title;
        }

        public string Url => url;
        public string Title => title;

        /// <summary>
        /// This hides the base event. Pressing a URL button raises only this one, so handlers added
        /// through a base-typed reference's pressedActionShared are never called.
        /// </summary>
        public new event Action<UiDataStorageNodeUrlButton> pressedActionShared;

        protected override void OnPressedShared()
        {
            pressedActionShared?.Invoke(this);
        }
    }

    /// <summary>
    /// A button that flips its state when pressed.
    /// </summary>
    [Serializable]
    public class UiDataStorageNodeSwitch : UiDataStorageNodeButton
    {
        public UiDataStorageNodeBooleanValue state = new UiDataStorageNodeBooleanValue();

        public event Action toggledAction;

        public override bool Press()
        {
            if (!base.Press())
            {
                return false;
            }

            // The state flips after base.Press, so pressedAction and pressedUpAction handlers
            // still read the old state. An unassigned state reads false, so the first press sets
            // it true. The changedAction of state fires before toggledAction.
            state.Value = !state.Value;
            toggledAction?.Invoke();
            return true;
        }

        public override string ToString()
        {
            return (state.Value ? "on" : "off") + (Enabled ? "" : " disabled");
        }
    }

    [Serializable]
    public class UiDataStorageNodeInputField : UiDataStorageNode
    {
        public string Text { get; private set; } = "";

        public event Action<string> changedActionWithValue;

        /// <summary>
        /// Sets the text as if the player typed it.
        /// </summary>
        public void SetText(string text)
        {
            Text = text;
            // This is raised on every call, even when the text is unchanged.
            changedActionWithValue?.Invoke(text);
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
