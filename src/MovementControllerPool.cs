/*
 * Base for holders of active movement controllers, kept in a hash set.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class MovementControllerPool
{
    /// <summary>
    /// Membership follows the controllers' id-based equality, so adding a controller whose id is
    /// already present leaves the set unchanged.
    /// </summary>
    protected HashSet<MovementController> activeMovementControllers;

    /// <summary>
    /// Returns the set itself, so changes made by callers affect the pool.
    /// </summary>
    public HashSet<MovementController> ActiveMovementControllers { get { return activeMovementControllers; } }

    public MovementControllerPool()
    {
        activeMovementControllers = new HashSet<MovementController>();
    }
}
