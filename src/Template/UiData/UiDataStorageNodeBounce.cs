/*
 * Runs a bounce transition when the assigned animation changes. The constructor subscribes Refresh
 * to the animation node, so each change reaches it. Refresh takes the value, or null while
 * unassigned, and skips it when it equals the last one shown. A transition starts when the new
 * value is above None or while one is still playing, and the callback given to Transition clears
 * playing and raises finishedAction.
 */
using System;
using DallaVo.Ui;

namespace Template
{
    /// <summary>
    /// A bounce played when its animation value changes; a started or stopped bounce finishes on the next frame.
    /// </summary>
    [Serializable]
    public class UiDataStorageNodeBounce : UiDataStorageNode
    {
        public enum Animation
        {
            None,
            Level1,
        }

        public UiDataStorageNodeValue<Animation> animation = new UiDataStorageNodeValue<Animation>();

        private Animation? shown;
        private bool playing;

        public event Action finishedAction;

        public UiDataStorageNodeBounce()
        {
            animation.changedAction += Refresh;
        }

        private void Refresh()
        {
            var next = animation.Assigned ? animation.Value : (Animation?)null;
            if (next == shown)
            {
                return;
            }

            shown = next;
            // Level1 starts a transition, and None set during it starts another because playing is
            // still true. None set while idle only updates shown, and an unassigned value (null)
            // acts the same, since null > None is false.
            if (playing || next > Animation.None)
            {
                playing = true;
                Transition(() =>
                {
                    playing = false;
                    OnFinished();
                });
            }
        }

        public void OnFinished()
        {
            finishedAction?.Invoke();
        }

        public override string ToString()
        {
            return animation.ToString();
        }
    }
}
