/*
 * Counts a streak of headshots reported by the level statistics while the game is playing. Once
 * the streak reaches chainedHeadshotsToActivate, it enters a timed flamethrower state. Entering
 * turns on the flame particles, camera shake, flame camera, haptics and audio, speeds up aiming,
 * hides the targetter and blocks normal shots. Each frame a ray grows forward, and every BodyPart
 * it crosses takes delayed non-impact damage. The timer, or the player going Idle or Dead, ends
 * the state and restores the camera, aim speed and effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StateHandlerGunFlamethrower : StateHandler
{
    [SerializeField]
    private GameController gameController;
    [SerializeField]
    private Player player;
    [SerializeField]
    private ParticleSystem[] particleSystemsFlame;
    [SerializeField]
    private Transform rayOrigin;
    [SerializeField]
    private Gun gun;
    [SerializeField]
    private CameraShake cameraShake;
    [SerializeField]
    private int chainedHeadshotsToActivate = 3;
    [SerializeField]
    private float rayLength;
    private float currentRayLength;
    [SerializeField]
    private LayerMask rayLayerMask;

    [SerializeField]
    private float rayAccelerationDuration = 1f;
    [SerializeField]
    private float applyDamageDelay = .2f;
    [SerializeField]
    private Game.Timer.BaseTimer stateTimer;
    RaycastHit[] hitObjects;
    [SerializeField]
    private float aimSpeedMultiplier = 3f;
    [SerializeField]
    private HeadshotStreakUi headshotStreakUi;
    [SerializeField]
    private GameCamera gameCamera;
    [SerializeField]
    private AudioSourceController audioSourceController;

    [SerializeField]
    private HapticController hapticController;

    private int currentHeadshotStreak = 0;

    protected override void ProcessStart()
    {
        base.ProcessStart();
        stateTimer.OnTimerComplete += StateTimerComplete;
        EnableFire (false);
        gameController.OnLevelStart += GameController_OnLevelStart;
        gameController.LevelStatistics.OnHeadshotChainIncremented += HeadshotChainIncremented;
        gameController.LevelStatistics.OnHeadshotChainReset += HeadshotChainReset;
        player.OnStateUpdate += PlayerStateUpdated;
    }

    private void GameController_OnLevelStart()
    {
        currentHeadshotStreak = 0;
    }

    private void EnableFire (bool enable)
    {
        foreach (var particleSystem in particleSystemsFlame)
        {
            var emissions = particleSystem.emission;
            emissions.enabled = enable; 
        }
    }
    protected override void ProcessEnterState()
    {
        base.ProcessEnterState();
        currentRayLength = 0f;
        EnableFire (true);
        stateTimer.ActivateTimer (true);
        cameraShake.Activate (true);
        gameCamera.TransitionCamera(GameCamera.CameraTransition.Flame);
        gun.SetTargettingSpeedMultiplier (aimSpeedMultiplier);
        gun.BlockShots (true);
        gun.ShowTargetter (false);
        gun.InstantReload ();
        hapticController.Play();
        audioSourceController.Play();
    }

    protected override void ProcessUpdateState()
    {
        base.ProcessUpdateState();

        // The ray grows at rayLength / rayAccelerationDuration units per second. For example, a
        // length of 10 over 0.5 s grows at 20 units per second and reaches full length after 0.5
        // s; it uses scaled time.
        currentRayLength = Mathf.MoveTowards (currentRayLength, rayLength, rayLength * (1/rayAccelerationDuration) * Time.deltaTime);
        

        // Each body part still in the ray gets a new delayed-damage coroutine every frame, so
        // damage repeats for as long as it stays hit.
        hitObjects = Physics.RaycastAll (rayOrigin.position, rayOrigin.forward, currentRayLength, rayLayerMask);
        for (int i = 0; i < hitObjects.Length; i ++)
        {
            BodyPart bodyPart = hitObjects [i].collider.gameObject.GetComponent <BodyPart> ();
            if (bodyPart != null)
            {
                StartCoroutine (ApplyNonImpactDamageDelay (bodyPart));
            }
        }
    }

    IEnumerator ApplyNonImpactDamageDelay (BodyPart hitBodyPart)
    {
        yield return new WaitForSeconds (applyDamageDelay);
        hitBodyPart.ApplyNonImpactDamage ();
    }

    protected override void ProcessEndState()
    {
        base.ProcessEndState();
        stateTimer.ActivateTimer (false);
        EnableFire (false);

        gun.SetTargettingSpeedMultiplier (1f);
        gameCamera.TransitionCamera(GameCamera.CameraTransition.Default);
        cameraShake.Activate (false);
        currentHeadshotStreak = 0;
        hapticController.Stop();
        audioSourceController.FadeOut();
    }


    private void StateTimerComplete ()
    {
        // Shots and the targetter are restored only on this timer path; ProcessEndState leaves
        // BlockShots and ShowTargetter unchanged.
        if (IsEnabled)
        {
            gun.BlockShots (false);
            gun.ShowTargetter (true);
        }
        EndState ();
    }


    private void HeadshotChainIncremented (int chain)
    {
        if (gameController.CurrentState != GameController.State.Playing)
        {
            return;
        }

        if (!IsEnabled)
        {
            currentHeadshotStreak ++;
            headshotStreakUi.ShowHeadshot ();

            // Headshots while active are not counted.
            if (currentHeadshotStreak == chainedHeadshotsToActivate)
            {
                // The test is equality rather than >=, so the state triggers only at the exact
                // threshold; ending the state sets the streak back to 0.
                EnterState ();
            }
        }
    }

    private void HeadshotChainReset ()
    {
        if (!IsEnabled)
        {
            headshotStreakUi.ResetStreak ();
        }

        // The counter resets even while the flamethrower is active, but the streak UI is cleared
        // only when it is inactive.
        currentHeadshotStreak = 0;
    }

    private void PlayerStateUpdated (Player.State playerState)
    {
        if (playerState == Player.State.Idle || playerState == Player.State.Dead)
        {
            // EndState does nothing if the state is not active, but the streak UI is still cleared
            // and hidden.
            EndState ();
            headshotStreakUi.ResetStreak ();
            headshotStreakUi.InstantHide ();
        }
    }
}
