 /*
  * Steers a pooled agent with a boids-style blend of headings. Each read of CurrentMovementHeading
  * first rebuilds the neighbour sets from the pool's active controllers. It then sums weighted
  * alignment, cohesion, separation, target and correction headings, drops the height component and
  * normalises the result. Subclasses supply the target heading and may add a correction heading.
  * The protected Initialise must run before the heading is read, because it stores the pool and
  * target and creates the neighbour sets.
  */
 using System.Collections.Generic;
 using UnityEngine;

[System.Serializable]
public abstract class MovementControllerSwarm : MovementController
{
    protected MovementControllerPool movementControllerPool;
    [SerializeField]
    protected float swarmProximityRadius;
    [SerializeField]
    protected float separationProximityRadius;
    [SerializeField]
    [Range(0.0f, 1.0f)]
    protected float alignmentWeight;
    [SerializeField]
    [Range(0f, 1f)]
    protected float cohesionWeight;
    [SerializeField]
    [Range(0f, 1f)]
    protected float separationWeight;
    [SerializeField]
    [Range(0f, 1f)]
    protected float moveToTargetWeight;
    [SerializeField]
    [Range(0f, 1f)]
    protected float correctPositionWeight;
    protected Transform target;

    protected abstract Vector3 CalculateHeadingToTarget ();


    /// <summary>
    /// Neighbours closer than swarmProximityRadius, used for alignment and cohesion; rebuilt on
    /// every heading read.
    /// </summary>
    protected HashSet <MovementController> NearbyMovementControllers { get; private set; }
    /// <summary>
    /// Neighbours closer than separationProximityRadius; a controller can sit in both sets.
    /// </summary>
    protected HashSet <MovementController> NearbyMovementControllersForSeparation { get; private set; }

    protected void Initialise (int uniqueId, Transform transform, Transform target, float movementSpeed, MovementControllerPool movementControllerPool)
    {
        Initialise (uniqueId, transform, movementSpeed);
        this.target = target;
        this.movementControllerPool = movementControllerPool;
        NearbyMovementControllers = new HashSet<MovementController> ();
        NearbyMovementControllersForSeparation = new HashSet<MovementController> ();
    }


    protected sealed override Vector3 CurrentMovementHeading
    {
        get 
        {
            RefreshNearbyMovementControllers ();

            Vector3 alignmentHeading = CalculateAlignmentHeading () * alignmentWeight;
            Vector3 cohesionHeading = CalculateCohesionHeading () * cohesionWeight;
            Vector3 separationHeading = CalculateSeparationHeading () * separationWeight;

            Vector3 headingTowardsTarget = CalculateHeadingToTarget () * moveToTargetWeight;
            Vector3 correctionHeading = CalculateCorrectionHeading () * correctPositionWeight;

            // The correction term is not normalised here, so a subclass can make it outweigh the
            // unit-length terms. If the sum cancels to zero, Normalize leaves a zero vector.
            Vector3 heading = alignmentHeading + cohesionHeading + separationHeading + headingTowardsTarget + correctionHeading;
            heading = RemoveHeightValueFromVector (heading);
            heading.Normalize ();
            return heading;
        }
    }


    protected Vector3 CalculateAlignmentHeading ()
    {
        if (NearbyMovementControllers.Count == 0 || Mathf.Approximately (0, alignmentWeight))
        {
            return Vector3.zero;
        }
       
        Vector3 heading = Vector3.zero;

        // Reads each neighbour's LastCalculatedMovementHeading rather than its
        // CurrentMovementHeading property.
        foreach (var movementController in NearbyMovementControllers)
        {
            heading += movementController.LastCalculatedMovementHeading;
        }

        heading /= NearbyMovementControllers.Count;
        heading = RemoveHeightValueFromVector (heading);
        heading.Normalize ();
        return heading;
    }


    protected Vector3 CalculateCohesionHeading ()
    {
        if (NearbyMovementControllers.Count == 0 || Mathf.Approximately (0, cohesionWeight))
        {
            return Vector3.zero;
        }
       
        Vector3 heading = Vector3.zero;

        foreach (var movementController in NearbyMovementControllers)
        {
            heading += movementController.CurrentPosition;
        }

        heading /= NearbyMovementControllers.Count;

        // The centroid minus this position points toward the group's centre. For example,
        // neighbours at (0,0,0) and (4,0,2), seen from (0,0,4), give a centroid of (2,0,1) and a
        // heading of (2,0,-3) before flattening and normalising.
        heading = heading - CurrentPosition;
        heading = RemoveHeightValueFromVector (heading);
        heading.Normalize ();
        return heading;
    }


    protected Vector3 CalculateSeparationHeading ()
    {
        if (NearbyMovementControllers.Count == 0 || Mathf.Approximately (0, separationWeight))
        {
            return Vector3.zero;
        }
        Vector3 heading = Vector3.zero;


        foreach (var movementController in NearbyMovementControllersForSeparation)
        {              
            Vector3 separation = movementController.CurrentPosition - CurrentPosition;

            // A neighbour at least as fast as this one contributes half its offset. For example,
            // an equally fast neighbour 2 units away adds 1 unit of push, while a slower one adds
            // the full 2.
            if (movementController.CurrentMovementSpeed >= CurrentMovementSpeed)
            {
                separation *= 0.5f;
            }
            heading += separation;
        }
        heading /= NearbyMovementControllers.Count;
        // Negating turns the summed offsets toward neighbours into a heading away from them.
        heading *= -1;
        heading = RemoveHeightValueFromVector (heading);
        heading.Normalize ();
        return heading;
    }


    protected virtual Vector3 CalculateCorrectionHeading ()
    {
        return Vector3.zero;
    }


    protected void RefreshNearbyMovementControllers ()
    {
        NearbyMovementControllers.Clear ();
        NearbyMovementControllersForSeparation.Clear ();

        // Squaring the radii once lets each neighbour be tested without a square root. The
        // comparison is strict, so a controller exactly on a radius is left out.
        float swarmProximityRadiusSq = swarmProximityRadius * swarmProximityRadius;
        float separationProximityRadiusSq = separationProximityRadius * separationProximityRadius;
     
        foreach (var movementController in movementControllerPool.ActiveMovementControllers)
        {
            // Excludes this controller so it never counts as its own neighbour.
            if (movementController.Equals (this))
            {
                continue;
            }

            float sqrDistance = (CurrentPosition - movementController.CurrentPosition).sqrMagnitude;

            if (sqrDistance < swarmProximityRadiusSq)
            {
                NearbyMovementControllers.Add (movementController);
            }

            if (sqrDistance < separationProximityRadiusSq)
            {
                NearbyMovementControllersForSeparation.Add (movementController);
            }
        }
    }
}
