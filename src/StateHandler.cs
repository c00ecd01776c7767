 /*
  * Base for states that can be entered and ended. EnterState and EndState do nothing when the
  * handler is already in that condition. Update calls ProcessUpdateState only while enabled, and
  * OnStateEnd fires after ProcessEndState, only on a real end.
  */
 using System;
using UnityEngine;


public abstract class StateHandler : MonoBehaviour
{
    public bool IsEnabled { get; private set; }
    public Action OnStateEnd;


    void Start()
    {
        ProcessStart();
    }

    protected virtual void ProcessStart()
    {
    }

    public void EnterState()
    {
        if (IsEnabled)
        {
            return;
        }

        IsEnabled = true;
        ProcessEnterState();
    }

    protected virtual void ProcessEnterState()
    {
    }

    void Update()
    {
        if (IsEnabled)
        {
            ProcessUpdateState();
        }
    }

    protected virtual void ProcessUpdateState()
    {
    }

    public void EndState()
    {
        if (!IsEnabled)
        {
            return;
        }

        IsEnabled = false;
        ProcessEndState();
        OnStateEnd?.Invoke();
    }

    protected virtual void ProcessEndState()
    {
    }
}
