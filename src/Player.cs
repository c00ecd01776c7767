/*
 * Drives the player through the Idle, InAction and Dead states and reports each change through
 * OnStateUpdate. While InAction, Update fires the gun on a left click, turns the head by a
 * fraction of the gun's yaw and starts the flamethrower on the F key. The gun's OnShoot event
 * plays the shoot animation. An enemy reaching the kill zone switches to Dead, which plays the
 * death sound and animation.
 */
using System;
using System.Collections;
using UnityEngine;

public class Player : MonoBehaviour
{
    public Action<State> OnStateUpdate;

    [SerializeField]
    private Gun gun;
    [SerializeField]
    private StateHandlerGunFlamethrower stateHandlerFlamethrower;
    [SerializeField]
    private Transform killZoneTransform;
    [SerializeField]
    private Transform bodyTransform;
    private State currentState;
    [SerializeField]
    private Transform headTransform;
    [SerializeField]
    [Range(0, 1)]
    private float fractionHeadMoveToGun;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private string shootAnimationTriggerName;
    [SerializeField]
    private string deathAnimationName;
    [SerializeField]
    private string resetAnimationTriggerName;

    [SerializeField]
    private AudioSourceController audioControllerDeath;
    public Gun Gun => gun;

    private bool justMadePlayerActive;

    /// <summary>
    /// Half the kill zone's local z scale; for example, a scale of 6 gives a radius of 3.
    /// </summary>
    public float KillZoneRadius => killZoneTransform.transform.localScale.z * .5f;

    public float PlayerRadius => bodyTransform.localScale.z * .5f;

    public enum State
    {
        Idle,
        InAction,
        Dead
    }

    private void Start()
    {
        // currentState starts at its default value, Idle, so this call returns at once and raises
        // no OnStateUpdate.
        EnterState(State.Idle);
        gun.OnShoot += OnShootGun;
        ShowPlayer(false);
    }

    public void ShowPlayer(bool show, float delay = 0f)
    {        
        if (Mathf.Approximately(0, delay))
        {
            gameObject.SetActive(show);
            return;
        }

        // With a non-zero delay, a coroutine waits and then calls back with no delay, and that
        // call performs the SetActive.
        StartCoroutine(DelayShowPlayer(show, delay));
    }

    private IEnumerator DelayShowPlayer(bool show, float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowPlayer(show);
    }

    public void MakeIdle()
    {
        stateHandlerFlamethrower.EndState();
        EnterState(State.Idle);
    }

    public void MakeActive()
    {
        EnterState(State.InAction);
        animator.ResetTrigger(resetAnimationTriggerName);
        // Cleared at the end of the next Update, so a click read in that first frame does not
        // shoot.
        justMadePlayerActive = true;
    }

    private void Update()
    {
        if (currentState == State.InAction)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (!justMadePlayerActive)
                {
                    gun.Shoot();
                }
            }

            // For example, a gun yaw of 40 with a fraction of 0.5 turns the head to 20 degrees
            // about the up axis, keeping its x and z angles.
            float rotationValue = gun.LastCalculatedUpAxisRotation * fractionHeadMoveToGun;
            headTransform.eulerAngles = new Vector3(headTransform.eulerAngles.x, rotationValue, headTransform.eulerAngles.z);


            if (Input.GetKeyDown("f"))
            {
                stateHandlerFlamethrower.EnterState();
            }
        }

        justMadePlayerActive = false;
    } 

    private void OnShootGun()
    {
        animator.SetTrigger(shootAnimationTriggerName);
    }

    public void Reset()
    {
        transform.forward = Vector3.forward;
        gun.Reset();

        animator.Play(resetAnimationTriggerName);
        animator.SetTrigger(resetAnimationTriggerName);
    }

    private void EnterState(State state)
    {
        // Re-entering the current state does nothing, so the Dead effects play only once.
        if (currentState == state)
        {
            return;
        }

        switch (state)
        {
            case State.Dead:
                audioControllerDeath.Play();
                animator.SetTrigger(deathAnimationName);
                break;
            case State.Idle:
                break;
            case State.InAction:
                break;
        }

        currentState = state;
        OnStateUpdate?.Invoke(state);
    }

    public void OnEnemyReachedKillzone(Vector3 position)
    {        
        if (currentState != State.Dead)
        {
            EnterState(State.Dead);
        }
    }
}
