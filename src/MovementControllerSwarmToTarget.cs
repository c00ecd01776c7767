 /*
  * Swarms an agent toward the target in two phases. Until its z gap to the target falls inside
  * closeDistanceToTarget, it aims at a point level with the target but at its own spawn x offset,
  * and it may move faster. After that it aims straight at the target and finishes within
  * destinationDistanceToTarget on z. A correction heading pulls it back whenever it strays past
  * horizontalMovementExtent on x.
  */
 using UnityEngine;

/// <summary>
/// Used when we can see the target and have line of sight and need to swarm to get in close attack distance
/// </summary>
[System.Serializable]
public class MovementControllerSwarmToTarget : MovementControllerSwarm
{
    private Vector3 targetPositionWhenNotClose;
    private bool isCloseToTarget;
    private float closeDistanceToTarget;
    private float destinationDistanceToTarget;
    private float horizontalMovementExtent;
    [SerializeField]
    private float maxSpeedMultiple = 1f;
    

    public void Initialise(int uniqueId, Transform transform, float movementSpeed, Transform target, MovementControllerPool movementControllerPool,
        float closeDistanceToTarget, float destinationDistanceToTarget, float horizontalMovementExtent)
    {
        Initialise (uniqueId, transform, target, movementSpeed, movementControllerPool);
        this.closeDistanceToTarget = closeDistanceToTarget;
        this.destinationDistanceToTarget = destinationDistanceToTarget;
        float horizontalOffset = transform.position.x - target.position.x;
        targetPositionWhenNotClose = target.position + Vector3.right * horizontalOffset;
        this.horizontalMovementExtent = horizontalMovementExtent;
        isCloseToTarget = false;
    }

    protected float GetDistanceToCloseDistance() => Mathf.Abs(transform.position.z - target.position.z) - closeDistanceToTarget;

    protected override bool IsMovementComplete
    {
        get
        {
            // The phase switch happens inside this getter, and that call still returns false, so
            // the destination test only runs from the next read on.
            if (!isCloseToTarget)
            {
                if (GetDistanceToCloseDistance() < 0)
                {
                    isCloseToTarget = true;
                }
                return false;
            }
            return Mathf.Abs (transform.position.z - target.position.z) < destinationDistanceToTarget;
        }
    }

    public override Vector3 GetLookVector ()
    {
        return (target.position - transform.position).normalized;
    }

    protected override Vector3 CalculateHeadingToTarget()
    {
        Vector3 heading = ((isCloseToTarget ? target.transform.position : targetPositionWhenNotClose) - transform.position).normalized; 
        heading = RemoveHeightValueFromVector (heading);
        return heading;
    }

    protected override Vector3 CalculateCorrectionHeading ()
    {
        Vector3 heading = Vector3.zero;
        if (Mathf.Abs (transform.position.x) > horizontalMovementExtent)
        {
            // Pulls toward x = 0 with a size equal to |x|. For example, x 7 with an extent of 5
            // gives (-7,0,0), so the pull grows the further the agent strays.
            heading = Vector3.zero - new Vector3 (transform.position.x, 0f, 0f);
        }
        return heading;
    }

    protected override void OnPreUpdateMovement ()
    {
        base.OnPreUpdateMovement ();
        if (isCloseToTarget)
        {
            speedMultiplier = 1f;
            return;
        }
        float maxDistanceToCheck = closeDistanceToTarget * 2;
        // For example, with closeDistance 5 and a z gap of 12, the distance past close is 7 and
        // InverseLerp(5,10,7) is 0.4. That gives a multiplier 40% of the way from 1 to
        // maxSpeedMultiple. Gaps of 10 or less give 1, and gaps of 15 or more give the full
        // multiple.
        float lerp = Mathf.InverseLerp (closeDistanceToTarget, maxDistanceToCheck, GetDistanceToCloseDistance());
        speedMultiplier = Mathf.Lerp (1f, maxSpeedMultiple, lerp);
    }
}
