/*
 * Tracks an integer health value between zero and maxHealth and raises OnReachedZeroHealth
 * whenever a change leaves it at zero.
 */
using UnityEngine;

public class HealthComponent : MonoBehaviour
{
    public event System.Action OnReachedZeroHealth;

    [SerializeField] private int maxHealth;
    private int currentHealth;

    public int CurrentHealth { get { return currentHealth; } }

    private void Awake()
    {
        Reset();
    }

    public void Reset()
    {
        currentHealth = maxHealth;
    }

    public void IncrementHealth(int amount)
    {
        // Negative amounts deal damage: with max 100 and health 30, an amount of -50 gives -20,
        // which is clamped to 0 and raises the event. The event fires on every call that leaves
        // health at zero, not only the first.
        currentHealth += amount;

        // Clamp between 0 and max
        currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);

        if (currentHealth == 0)
        {
            OnReachedZeroHealth();
        }
    }
}
