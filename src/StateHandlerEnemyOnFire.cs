/*
 * Sets an enemy on fire for the length of a timer. Entering starts the timer and the fire
 * particles, and when the timer completes it turns the fire off and ends the state.
 */
using UnityEngine;

public class StateHandlerEnemyOnFire : StateHandler
{
    [SerializeField]
    private Game.Timer.BaseTimer stateTimer;
    [SerializeField]
    private ParticleSystem[] particleSystemsFire;

    private void OnEnable()
    {
        foreach(var particleSystem in particleSystemsFire)
        {
            particleSystem.Stop();
        }
    }

    protected override void ProcessStart()
    {
        base.ProcessStart();
        stateTimer.OnTimerComplete += TimerComplete;
        ActivateFireVfx(false);
    }

    protected override void ProcessEnterState()
    {
        base.ProcessEnterState();

        stateTimer.ActivateTimer(true);
        ActivateFireVfx(true);
    }

    private void TimerComplete()
    {
        ActivateFireVfx (false);
        EndState ();
    }

    private void ActivateFireVfx (bool activate)
    {
        foreach (var particleSystem in particleSystemsFire)
        {
            if (activate)
            {
                particleSystem.Play();
            }
            // Turning off only disables emission, so particles already emitted live out their
            // lifetime; Play is called only when turning on.
            var emissions = particleSystem.emission;
            emissions.enabled = activate;
        }
    }
}
