 /*
  * Moves an agent across toward the mirror image of its spawn x and stops at a random x on its
  * starting side. Meanwhile it looks half toward the target and half along -Z.
  */
 using UnityEngine; 

/// <summary>
/// Used when we can't see the target and needs to swarm to get line of sight
/// </summary>
[System.Serializable]
public class MovementControllerSwarmToGetSightOfTarget : MovementControllerSwarm
{
    private float endPositionX;
    private Vector3 targetPosition;

    public void Initialise (int uniqueId, Transform transform, Transform target, float movementSpeed, MovementControllerPool movementControllerPool,
        float roadExtent)
    {
        Initialise (uniqueId, transform, target, movementSpeed, movementControllerPool);
        targetPosition = new Vector3 (-transform.position.x, transform.position.y, transform.position.z);

        // For example, an agent spawned at x 10 with roadExtent 4 gets a target x of -10 and an
        // end x between 0 and 4, say 3. It then completes once |-10 - x| < 13, that is, once x
        // drops below 3.
        endPositionX = Random.Range(0, roadExtent);
        if (transform.position.x < 0)
        {
            endPositionX = - endPositionX;
        }
    }
    protected override Vector3 CalculateHeadingToTarget ()
    {
        return (targetPosition - transform.position).normalized;
    }

    public override Vector3 GetLookVector()
    {
        Vector3 eyeLookAtTargetVector = (target.position - transform.position).normalized;
        Vector3 eyeLookVector = -Vector3.forward;
        return Vector3.Lerp (eyeLookAtTargetVector, eyeLookVector, 0.5f);
    }

    protected override bool IsMovementComplete => Mathf.Abs (targetPosition.x - transform.position.x) < Mathf.Abs (targetPosition.x - endPositionX);
}
