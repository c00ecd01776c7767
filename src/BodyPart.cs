/*
 * Represents one hittable region of an enemy, the head or one body side. It forwards bullet damage
 * to its HealthComponent and raises events for the damage and for reaching zero health. When
 * health reaches zero during a hit, an optional detachable counterpart is launched and the
 * attached visual is hidden; Reset, called from Start, restores all of that. The parent instance
 * id, set from outside, is what Bullet uses to damage each enemy at most once.
 */
using System;
using UnityEngine;

public class BodyPart : MonoBehaviour
{
    public enum BodyPartId
    {
        Head = 0,
        LeftBody,
        RightBody
    }

    [SerializeField]
    private BodyPartId thisBodyPartId;
    public BodyPartId ThisBodyPartId { get { return thisBodyPartId; } }

    private int parentInstanceId;
    public int ParentInstanceId { get { return parentInstanceId; } }

    [SerializeField]
    private int overallHitHealthValue = 1;

    [SerializeField]
    private GameObject attachedPartObject = null;

    [SerializeField]
    private DetachableBodyPart linkedDetachableBodyPart = null;

    [SerializeField]
    private HealthComponent healthComponent = null;
    public int CurrentHealth { get { return healthComponent.CurrentHealth; } }

    private bool hasPlayedDestroyedAnimationFlag;
    public bool HasPlayedDestroyedAnimationFlag { get { return hasPlayedDestroyedAnimationFlag; } }

    private Vector3 lastHitFromDirection;
    private int lastHitDamage;

    public event Action<BodyPart, int, Vector3> OnDamageInflictedOnBodyPart;
    public event Action<BodyPart> OnBodyPartReachedZeroHealth;
    public event Action OnNonImpactDamageApplied;

    private void Start()
    {
        Reset();
    }

    public void SetParentInstanceId(int parentInstanceId)
    {
        this.parentInstanceId = parentInstanceId;
    }

    public void Hit(Vector3 fromDirection, int damage)
    {
        lastHitFromDirection = fromDirection;
        lastHitDamage = damage;

        // Captures this hit's direction and damage so the detached part is launched with them.
        Action onReachedZeroHealthDelegate = delegate
        {
            if (linkedDetachableBodyPart != null)
            {
                EnableBodyPart(false);
                linkedDetachableBodyPart.Detach(fromDirection, damage);
            }

            OnBodyPartReachedZeroHealth.Invoke(this);
        };

        // Attached only for the length of this call, so it reacts only to a zero-health notice
        // raised while this call runs, and it is removed at the end.
        healthComponent.OnReachedZeroHealth += onReachedZeroHealthDelegate;

        healthComponent.IncrementHealth(-damage);
        // Reported damage adds the part's weight beyond 1: damage 2 with overallHitHealthValue 3
        // reports 4, and the default of 1 reports the raw damage.
        int effectiveDamage = damage + overallHitHealthValue - 1;

        OnDamageInflictedOnBodyPart.Invoke(this, effectiveDamage, fromDirection);

        healthComponent.OnReachedZeroHealth -= onReachedZeroHealthDelegate;
    }

    public void ApplyNonImpactDamage()
    {
        OnNonImpactDamageApplied.Invoke();
    }

    private void EnableBodyPart(bool enable)
    {
        if (attachedPartObject != null)
        {
            attachedPartObject.SetActive(enable);
        }
    }

    public void ForceDetach()
    {
        if (linkedDetachableBodyPart != null)
        {
            // Disable body part
            EnableBodyPart(false);

            // Reuses the last recorded hit, so a part never hit detaches with a zero direction and
            // zero damage.
            linkedDetachableBodyPart.Detach(lastHitFromDirection, lastHitDamage);
        }
    }

    public void SetHasPlayedDestroyedAnimationFlag()
    {
        hasPlayedDestroyedAnimationFlag = true;
    }

    public void Reset()
    {
        EnableBodyPart(true);

        if(linkedDetachableBodyPart != null)
        {
            linkedDetachableBodyPart.Reset();
        }
        healthComponent.Reset();

        hasPlayedDestroyedAnimationFlag = false;
    }
}
