/*
 * Moves straight toward a target transform and reports completion once it is within targetRadius,
 * without turning to face the target.
 */
using UnityEngine;

[System.Serializable]
public class MovementControllerAttack : MovementController
{
    private Transform target;
    private float targetRadius;

    public void Initialise(int uniqueId, Transform transform, float movementSpeed, Transform target, float targetRadius)
    {
        Initialise(uniqueId, transform, movementSpeed);

        this.target = target;
        this.targetRadius = targetRadius;
    }

    public void SetTargetRadius(float radius)
    {
        this.targetRadius = radius;
    }

    protected override Vector3 CurrentMovementHeading
    {
        get
        {
            // Recomputed every frame, so the path follows a moving target.
            return (target.position - transform.position).normalized;
        }
    }

    public override Vector3 GetLookVector()
    {
        // Returns the current forward, so UpdateMovement leaves the facing unchanged.
        return transform.forward;
    }

    protected override bool IsMovementComplete
    {
        get
        {
            return (transform.position - target.position).magnitude < targetRadius;
        }
    }
}
