/*
 * Abstract base that moves a transform at a set speed each frame. Subclasses supply the heading,
 * the facing direction and the completion test. UpdateMovement runs the pre-update hook, moves
 * along the heading scaled by speed, multiplier and frame time, and raises OnCompleteMovement when
 * the test passes. It then sets the facing and records the heading. Initialise must run first,
 * since it sets the transform, the speed and the id used for equality.
 */
using UnityEngine;

[System.Serializable]
public abstract class MovementController
{
    public System.Action OnCompleteMovement;
    protected float MovementSpeed { get; private set; }

    [SerializeField] protected float speedMultiplier = 1.0f;
    public float CurrentMovementSpeed { get { return MovementSpeed * speedMultiplier; } }
    public Vector3 LastCalculatedMovementHeading { get; private set; }
    private int uniqueId;
    protected abstract Vector3 CurrentMovementHeading { get; }
    protected Transform transform;

    public Vector3 CurrentPosition { get { return transform.position; } }
    public abstract Vector3 GetLookVector();
    protected abstract bool IsMovementComplete { get; }

    protected void Initialise(int uniqueId, Transform transform, float movementSpeed)
    {
        this.uniqueId = uniqueId;
        this.transform = transform;
        MovementSpeed = movementSpeed;
    }

    /// <summary>
    /// Equality and hashing use only the id given to Initialise, so hash sets treat controllers
    /// with the same id as one entry.
    /// </summary>
    public override int GetHashCode()
    {
        return uniqueId;
    }

    public override bool Equals(object other)
    {
        return other.GetHashCode() == GetHashCode();
    }

    public void UpdateMovement()
    {
        OnPreUpdateMovement();

        Vector3 heading = CurrentMovementHeading;
        // For example, speed 2, multiplier 1.5 and a 0.02 s frame move 0.06 units along the
        // heading.
        transform.position = transform.position + heading * CurrentMovementSpeed * Time.deltaTime;

        if (IsMovementComplete)
        {
            OnCompleteMovement();
        }

        transform.forward = GetLookVector();
        LastCalculatedMovementHeading = heading;
    }

    // For overriders to add any extra needed logic
    protected virtual void OnPreUpdateMovement()
    {
    }

    protected Vector3 RemoveHeightValueFromVector(Vector3 vectorValue)
    {
        return new Vector3(vectorValue.x, 0, vectorValue.z);
    }
}
