/*
 * Slides an enemy away from a bullet hit along an animation curve. A hit calls PushBack, which
 * records the start and target positions and enables the component. Update then runs each frame,
 * evaluating the curve against elapsed time, and disables the component once the curve's last key
 * time is reached. A killing hit pushes farther by deathDistanceMultiplier.
 */
using UnityEngine;

public class EnemyHitPushBack : BaseEnemyBehaviour
{
    [SerializeField]
    private float pushDistance = 1f;
    [SerializeField]
    private float deathDistanceMultiplier = 2f;
    [SerializeField]
    private AnimationCurve movementCurve;

    private float pushTimer;
    private Vector3 startPosition;
    private Vector3 targetPosition;
    private float lastRequestedDistanceMultiplier;

    private bool CanPushBack => Enemy.ExperimentManager.PushBackEnabled;
    /// <summary>
    /// The duration is the time of the curve's final key, so the curve needs at least one key. For
    /// example, a curve ending at 0.4 pushes for 0.4 seconds.
    /// </summary>
    private float PushDuration => movementCurve.keys[movementCurve.keys.Length - 1].time;

    private void Awake()
    {
        this.enabled = false;
    }

    public override void OnHitByBulletButStillAlive(Vector3 fromDirection)
    {
        base.OnHitByBulletButStillAlive(fromDirection);
        PushBack(fromDirection);
    }

    public override void OnHitByBulletAndKilled(Vector3 fromDirection)
    {
        base.OnHitByBulletAndKilled(fromDirection);
        PushBack(fromDirection, deathDistanceMultiplier);
    }

    public void PushBack(Vector3 heading, float distanceMultiplier = 1)
    {
        if (CanPushBack)
        {
            startPosition = transform.position;
            targetPosition = transform.position + heading * (pushDistance * distanceMultiplier);
            pushTimer = 0f;
            enabled = true;
        }
    }

    private void Update()
    {
        pushTimer += Time.deltaTime;
        // Vector3.Lerp clamps the curve value to 0 to 1, so a curve that overshoots cannot carry
        // the enemy past the target.
        transform.position = Vector3.Lerp(startPosition, targetPosition, movementCurve.Evaluate(pushTimer));
        if (pushTimer >= PushDuration)
            enabled = false;
    }

    private void OnDisable()
    {
        this.enabled = false;
    }
}
