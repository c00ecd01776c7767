/*
 * Drives one enemy through a state machine. Activate places the enemy and picks either Stationary
 * or a moving state, and each movement controller's completion event moves it one step along a
 * chain: getting the target in sight, then approaching, then running at the target, then reaching
 * the killzone. Body part hits flow into OnHitBodyPart, which subtracts from the shared health
 * component and plays hit animations. Zero overall health, zero head health, a forced explosion,
 * or a fire state that ends while still burning all lead into Dead. Update advances the current
 * movement controller only while no hit animation is timing, and once the death animation's length
 * has elapsed it drops the enemy to Inactive. Reset restores body parts, health and renderers so
 * the enemy can be reused.
 */
using System;
using System.Collections;
using System.Linq;
using Game;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Pairs an Animator state or trigger name with the number of seconds Update waits before
    /// treating the animation as finished; BeginHitAnimation uses both.
    /// </summary>
    [Serializable]
    public class AnimationInfo
    {
        public enum State
        {
            RegularHit = 0,
            DestroyedHit = 1,
            Exploded = 2
        }

        public State state;
        public string animationName;
        public float animationLength;
    }

    [Serializable]
    private class BodyPartAnimationLink
    {
        public BodyPart.BodyPartId bodyPartId;
        [SerializeField]
        private AnimationInfo[] animationInfos;

        /// <summary>
        /// Returns the first entry with the given state, or null if none matches.
        /// </summary>
        public AnimationInfo GetAnimationInfo(AnimationInfo.State state)
        {
            return animationInfos.FirstOrDefault(item => item.state == state);
        }
    }

    public enum EnemyType
    {
        Invalid,
        Regular,
        Fatty,
        Speedy,
    }

    public enum State
    {
        Inactive = 0,
        Stationary,
        MovingToGetTargetInSight,   //Enemies wont start shooting back at player unless they are in sight
        MovingToTarget,             //Enemy starts shooting once target is in sight
        Dead,                        //Dead has been killed by player
        RunningAtTarget,            //Running at target to try and kill them
        ReachedTarget,      //Killzone
        OnFire  //on fire state
    }

    public event Action<Enemy> OnReachedKillzone;
    public event Action<Enemy> OnDeath;
    public event Action<Enemy> OnStateChange;
    public event Action<Vector3> OnHit;

    public EnemyType Type
    {
        get { return enemyType; }
    }

    /// <summary>
    /// True for Stationary, the moving and running states, ReachedTarget and OnFire.
    /// </summary>
    public bool IsActiveAndAlive
    {
        get { return CurrentState != State.Inactive && CurrentState != State.Dead; }
    }

    /// <summary>
    /// For example, a body scale z of 1.2 gives a radius of 0.6.
    /// </summary>
    public float BodyRadius
    {
        get { return bodyTransform.localScale.z * 0.5f; }
    }

    public State CurrentState
    {
        get { return currentState; }
    }

    public GameExperimentManager ExperimentManager { get; private set; }
    public MovementController PreviousUsedMovementController { get; private set; }
    public MovementController CurrentMovementController { get; private set; }

    public Vector3 Position
    {
        get { return transform.position; }
    }

    [SerializeField]
    private float attackSpeed = 3;

    [SerializeField]
    private float changeDeathLayerDelay = 1;

    /// <summary>
    /// Wires every body part and the health component into the hit and death handlers once.
    /// enemyBehaviours is replaced by the behaviours found in children, overriding the serialized
    /// array.
    /// </summary>
    private void Awake()
    {
        foreach (BodyPart bodyPart in bodyParts)
        {
            bodyPart.SetParentInstanceId(GetInstanceID());
            bodyPart.OnDamageInflictedOnBodyPart += OnHitBodyPart;
            bodyPart.OnBodyPartReachedZeroHealth += BodyPart_OnBodyPartReachedZeroHealth;
            bodyPart.OnNonImpactDamageApplied += BodyPart_OnNonImpactDamageApplied;
        }

        healthComponent.OnReachedZeroHealth += HealthComponent_OnReachedZeroHealth;

        // Fire support is optional; the death branch only ends a fire when there is one.
        if (stateHandlerOnFire != null)
        {
            stateHandlerOnFire.OnStateEnd += FireStateEnd;
        }

        enemyBehaviours = GetComponentsInChildren<BaseEnemyBehaviour>();

        foreach (BaseEnemyBehaviour baseEnemyBehaviour in enemyBehaviours)
        {
            baseEnemyBehaviour.OnInitialiseBehaviour(this);
        }
    }

    public void Initialise(GameExperimentManager gameExperimentManager)
    {
        ExperimentManager = gameExperimentManager;
    }

    private void BodyPart_OnNonImpactDamageApplied()
    {
        // Entering OnFire leaves no movement controller assigned, so a burning enemy stops
        // advancing.
        if (CurrentState != State.Dead)
        {
            EnterState(State.OnFire);
        }
    }

    [SerializeField]
    private BodyPart[] bodyParts;
    [SerializeField]
    private AudioSourceController audioControlHit;
    [SerializeField]
    private AudioSourceController audioControlDeathRegular;
    [SerializeField]
    private AudioSourceController audioControlDeathHeadshot;
    [SerializeField]
    private AudioSourceController audioControlExplode;

    [SerializeField]
    private StateHandler stateHandlerOnFire;

    [SerializeField]
    private Transform bodyTransform;
    [SerializeField]
    private BodyPartAnimationLink[] bodyPartAnimationLinks;
    [SerializeField]
    private AnimationInfo regularDeathAnimationInfo;
    [SerializeField]
    private AnimationInfo headshotDeathAnimationInfo;
    [SerializeField]
    private AnimationInfo popDeathAnimationInfo;
    [SerializeField]
    private string attackAnimatonTriggerName;
    [SerializeField]
    private string respawnTriggerName;
    [SerializeField]
    private Animator cachedAnimator;
    [SerializeField]
    private HealthComponent healthComponent;
    [SerializeField]
    private float closeDistanceToTarget;
    [SerializeField]
    private float attackDistance;
    [SerializeField]
    private EnemyType enemyType;

    private float deathTime;
    private Transform target;
    [SerializeField]
    private Transform modelRootTransform;
    [SerializeField]
    private GameObject explodeObject;

    private State currentState;
    private bool isPlayingHitAnimation;
    private float currentHitAnimationLength;
    private float currentAnimationTimer;

    private bool hitByExplosion;

    private float targetRadius;
    private float roadWidth;

    private MovementControllerPool movementControllerPool;
    [SerializeField]
    private MovementControllerSwarmToGetSightOfTarget movingToGetTargetInSightController;
    [SerializeField]
    private MovementControllerSwarmToTarget movingToTargetController;
    [SerializeField]
    private MovementControllerAttack attackMovementController;
    [SerializeField]
    private Renderer[] hideRenderersOnDeath;
    [SerializeField]
    private bool alwaysExplodeOnDeath;
    [SerializeField]
    private BaseEnemyBehaviour[] enemyBehaviours;
    [SerializeField]
    private HapticController hapticControllerForExplosion;

    private float movementSpeed;
    private Quaternion startRotation;
    private Vector3 startPosition;

    /// <summary>
    /// Reset to starting position and disable the enemy
    /// </summary>
    public void Reset()
    {
        if (explodeObject != null)
        {
            explodeObject.SetActive(false);
        }

        transform.rotation = startRotation;
        // EnterState ignores a repeat of the current state, so Deactivate is called directly to
        // also hide an enemy that was already Inactive.
        EnterState(State.Inactive);
        Deactivate();

        foreach (BodyPart bodyPart in bodyParts)
        {
            bodyPart.Reset();
        }

        healthComponent.Reset();
        // Renderers hidden on death are shown again, and the model root returns to its local
        // origin.
        ShowBodyParts(true);
        modelRootTransform.transform.localPosition = Vector3.zero;
    }

    public void Activate(MovementControllerPool movementControllerPool, Vector3 startPosition, Vector2 speedRange, Transform target, float killzoneRadius, float targetRadius, float roadWidth, bool stationary)
    {
        // Speed is drawn once per activation, between speedRange.x and speedRange.y, and passed to
        // each movement controller.
        movementSpeed = UnityEngine.Random.Range(speedRange.x, speedRange.y);
        this.movementControllerPool = movementControllerPool;
        transform.position = startPosition;
        this.target = target;
        this.targetRadius = targetRadius;
        this.roadWidth = roadWidth;
        // The killzone radius overwrites the serialized attackDistance that MovingToTarget uses.
        attackDistance = killzoneRadius;
        transform.LookAt(target);
        // Recorded after LookAt, so Reset restores this facing.
        startRotation = transform.rotation;

        if (stationary)
        {
            EnterState(State.Stationary);
        }
        else
        {
            ActivateMoving();
        }

        this.gameObject.SetActive(true);
        this.ChangeLayer(GameEnums.Layer.Enemy);

        // Cleared so that an earlier explosion death does not select the pop animation or skip the
        // layer delay.
        hitByExplosion = false;
    }

    public void ActivateMoving()
    {
        // For example, a road width of 6 gives ±3: x = 2 goes straight to MovingToTarget, while x
        // = 3 or x = 4 first goes to MovingToGetTargetInSight, because the bounds are exclusive.
        float targetRoadMinMaxX = roadWidth * 0.5f;

        if (transform.position.x > -targetRoadMinMaxX && transform.position.x < targetRoadMinMaxX)
        {
            //if target road is not expanded enemies can go straight into attack
            EnterState(State.MovingToTarget);
        }
        else
        {
            EnterState(State.MovingToGetTargetInSight);
        }
    }

    private void Deactivate()
    {
        this.gameObject.SetActive(false);
    }

    private void EnterState(State state)
    {
        // Re-entering the current state does nothing, so controllers are not reinitialised and
        // OnStateChange is not raised.
        if (state == currentState)
        {
            return;
        }

        currentState = state;

        // The outgoing controller is unsubscribed before it is kept as
        // PreviousUsedMovementController, so its completion cannot advance the new state.
        if (CurrentMovementController != null)
        {
            CurrentMovementController.OnCompleteMovement -= OnMovementControllerCompleteMovement;
        }

        PreviousUsedMovementController = CurrentMovementController;

        // Only the moving states assign a controller. Stationary, Dead, ReachedTarget, OnFire and
        // Inactive leave it null, which halts movement in Update.
        CurrentMovementController = null;

        switch (state)
        {
            case State.Inactive:
                cachedAnimator.SetTrigger(respawnTriggerName);
                Deactivate();
                break;

            case State.MovingToGetTargetInSight:
                // The id adds the state value to the instance id, so each controller of one enemy
                // gets a distinct id.
                movingToGetTargetInSightController.Initialise(GetInstanceID() + (int)state, transform, target, movementSpeed, movementControllerPool, roadWidth * 0.5f);
                CurrentMovementController = movingToGetTargetInSightController;
                break;

            case State.MovingToTarget:
                movingToTargetController.Initialise(GetInstanceID() + (int)state, transform, movementSpeed, target, movementControllerPool, closeDistanceToTarget, attackDistance, roadWidth * 0.5f);
                CurrentMovementController = movingToTargetController;
                break;

            case State.Dead:

                //delay here to give time for blood stain vfx to show
                //between the enemy and ground
                StartCoroutine(DelayChangeDeathLayer());
                // GetBodyPart uses First, so a Head body part must exist. A head at zero health
                // selects the headshot animation and sound.
                bool hitHeadshot = GetBodyPart(BodyPart.BodyPartId.Head).CurrentHealth <= 0;
                AnimationInfo deathInfo = null;

                // An explosion death takes priority over a headshot, both for the animation and
                // for the sound chosen below.
                if (hitByExplosion || alwaysExplodeOnDeath)
                {
                    deathInfo = popDeathAnimationInfo;

                    if (explodeObject != null)
                    {
                        explodeObject.SetActive(true);
                    }

                    hapticControllerForExplosion.Play();
                }
                else
                {
                    deathInfo = (hitHeadshot) ? headshotDeathAnimationInfo : regularDeathAnimationInfo;
                }

                // Played directly rather than triggered; when its length elapses, Update moves the
                // enemy to Inactive.
                BeginHitAnimation(deathInfo, true);

                if (hitByExplosion || alwaysExplodeOnDeath)
                {
                    audioControlExplode.Play();
                }
                else if (hitHeadshot)
                {
                    audioControlDeathHeadshot.Play();
                }
                else
                {
                    audioControlDeathRegular.Play();
                }

                OnDeath.Invoke(this);
                ShowBodyParts(false);
                if (stateHandlerOnFire != null)
                {
                    stateHandlerOnFire.EndState();
                }
                // Recorded so that OnHitBodyPart still applies hits that arrive in the same frame
                // as the death.
                deathTime = Time.time;
                break;

            case State.RunningAtTarget:
                // Passes the target's radius plus this body's radius; for example, 1.5 + 0.6 gives
                // 2.1.
                attackMovementController.Initialise(GetInstanceID() + (int)state, transform, attackSpeed, target, targetRadius + BodyRadius);
                CurrentMovementController = attackMovementController;
                break;

            case State.ReachedTarget:
                cachedAnimator.SetTrigger(attackAnimatonTriggerName);
                OnReachedKillzone(this);
                break;

            case State.OnFire:
                stateHandlerOnFire.EnterState();
                break;
        }

        if (CurrentMovementController != null)
        {
            // Subscribed only after the switch, so the new controller's completion drives
            // OnMovementControllerCompleteMovement.
            CurrentMovementController.OnCompleteMovement += OnMovementControllerCompleteMovement;
        }

        OnStateChange(this);
    }

    private IEnumerator DelayChangeDeathLayer()
    {
        // Explosion deaths change layer at once; other deaths wait changeDeathLayerDelay seconds.
        float delay = hitByExplosion ? 0 : changeDeathLayerDelay;
        yield return new WaitForSeconds(delay);

        // Skipped if the enemy left Dead during the wait, for example after its death animation
        // finished and it became Inactive.
        if (currentState == State.Dead)
        {
            ChangeLayer(GameEnums.Layer.DeadEnemy);
        }
    }

    private void ChangeLayer(GameEnums.Layer toLayer)
    {
        LayerHelper.ChangeGameObjectAndChildLayer(gameObject, toLayer);
    }

    private void Update()
    {
        // Movement pauses while any hit or death animation is timing.
        if (CurrentMovementController != null && !isPlayingHitAnimation)
        {
            CurrentMovementController.UpdateMovement();
        }

        if (isPlayingHitAnimation)
        {
            currentAnimationTimer += Time.deltaTime;

            // For example, a length of 0.8 at 60 fps ends after about 49 frames, since the timer
            // must exceed the length.
            if (currentAnimationTimer > currentHitAnimationLength)
            {
                isPlayingHitAnimation = false;

                // Only a finished death animation changes state; after a regular hit, movement
                // simply resumes.
                if (currentState == State.Dead)
                {
                    EnterState(State.Inactive);
                }
            }
        }
    }

    private void OnMovementControllerCompleteMovement()
    {
        // Each completed movement advances one step along the chain; completions in any other
        // state are ignored.
        switch (currentState)
        {
            case State.MovingToGetTargetInSight:
                EnterState(State.MovingToTarget);
                break;

            case State.MovingToTarget:
                EnterState(State.RunningAtTarget);
                break;

            case State.RunningAtTarget:
                EnterState(State.ReachedTarget);
                break;
        }
    }

    private void BodyPart_OnBodyPartReachedZeroHealth(BodyPart bodyPart)
    {
        // Losing the head kills the enemy even while overall health is above zero.
        if (bodyPart.ThisBodyPartId == BodyPart.BodyPartId.Head)
        {
            EnterState(State.Dead);
        }
    }

    private void HealthComponent_OnReachedZeroHealth()
    {
        EnterState(State.Dead);
    }

    public void ForceExplosionDeath(float delay)
    {
        StartCoroutine(DelayExplosionDeath(delay));
    }

    private IEnumerator DelayExplosionDeath(float delay)
    {
        yield return new WaitForSeconds(delay);

        // A delayed explosion is dropped if, when the delay ends, the enemy is dead, inactive or
        // Stationary.
        if (IsActiveAndAlive && currentState != State.Stationary)
        {
            hitByExplosion = true;
            EnterState(State.Dead);
        }
    }

    private BodyPart GetBodyPart(BodyPart.BodyPartId bodyPartId)
    {
        // First throws if no body part has the id.
        return bodyParts.First(item => item.ThisBodyPartId == bodyPartId);
    }

    private void OnHitBodyPart(BodyPart bodyPart, int damage, Vector3 fromDirection)
    {
        // OnHit is raised for every hit, including hits on a dead enemy.
        if (OnHit != null)
        {
            OnHit(fromDirection);
        }

        // Hits on a corpse after the death frame stop here; Mathf.Approximately lets hits in the
        // same frame as the death still subtract health.
        if (currentState == State.Dead && Mathf.Approximately(Time.time, deathTime) == false)
        {
            return;
        }

        healthComponent.IncrementHealth(-damage);

        if (healthComponent.CurrentHealth > 0)
        {
            BodyPartAnimationLink bodyPartAnimationLink = bodyPartAnimationLinks.FirstOrDefault(item => item.bodyPartId == bodyPart.ThisBodyPartId);

            AnimationInfo hitInfo = bodyPartAnimationLink.GetAnimationInfo(AnimationInfo.State.RegularHit);

            // DestroyedHit replaces RegularHit only the first time this part is found at zero
            // health; after that, the part's flag blocks it.
            if (bodyPart.CurrentHealth <= 0 && bodyPart.HasPlayedDestroyedAnimationFlag == false)
            {
                hitInfo = bodyPartAnimationLink.GetAnimationInfo(AnimationInfo.State.DestroyedHit);
                bodyPart.SetHasPlayedDestroyedAnimationFlag();
            }

            audioControlHit.Play();
            BeginHitAnimation(hitInfo, false);

            foreach (BaseEnemyBehaviour baseEnemyBehaviour in enemyBehaviours)
            {
                baseEnemyBehaviour.OnHitByBulletButStillAlive(fromDirection);
            }
        }
        else
        {
            // When a shot to a head that still has health kills the enemy, the head is detached
            // anyway.
            if (bodyPart.ThisBodyPartId == BodyPart.BodyPartId.Head && bodyPart.CurrentHealth > 0)
            {
                bodyPart.ForceDetach();
            }

            foreach (BaseEnemyBehaviour baseEnemyBehaviour in enemyBehaviours)
            {
                baseEnemyBehaviour.OnHitByBulletAndKilled(fromDirection);
            }
        }
    }

    public bool HasBodyPart(BodyPart bodyPart)
    {
        // Compares instance IDs, so only the exact BodyPart components in bodyParts match.
        for (int i = 0; i < bodyParts.Length; i++)
        {
            if (bodyParts[i].GetInstanceID() == bodyPart.GetInstanceID())
            {
                return true;
            }
        }

        return false;
    }

    private void ShowBodyParts(bool show)
    {
        foreach (Renderer rendererElement in hideRenderersOnDeath)
        {
            rendererElement.enabled = show;
        }
    }

    private void BeginHitAnimation(AnimationInfo animationInfo, bool forcePlay)
    {
        // Play switches the Animator to the named state immediately, while SetTrigger sets a
        // parameter of the same name and leaves the transition to the Animator controller.
        if (forcePlay)
        {
            cachedAnimator.Play(animationInfo.animationName);
        }
        else
        {
            cachedAnimator.SetTrigger(animationInfo.animationName);
        }

        currentHitAnimationLength = animationInfo.animationLength;
        // Resetting the timer restarts the wait even if an earlier hit animation was still timing.
        currentAnimationTimer = 0;
        isPlayingHitAnimation = true;
    }

    /// <summary>
    /// Called when on fire state ends.
    /// </summary>
    private void FireStateEnd()
    {
        // Only an enemy still on fire when the fire state ends explodes; one that died in the
        // meantime is ignored here.
        if (CurrentState == State.OnFire)
        {
            //if on fire for too long they explode then die.
            ForceExplosionDeath(0);
        }
    }
}
