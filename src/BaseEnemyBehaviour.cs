/*
 * Base for pluggable enemy behaviours: every hook is an empty virtual to override, and
 * OnInitialiseBehaviour stores the owning Enemy, so overrides of it must call the base for Enemy
 * to be set.
 */
using UnityEngine;

public class BaseEnemyBehaviour : MonoBehaviour
{
    protected Enemy Enemy { get; private set; }

    public virtual void OnInitialiseBehaviour(Enemy enemy)
    {
        Enemy = enemy;
    }

    public virtual void OnEnemyActivated() {}
    public virtual void OnEnemyDeactivated() {}

    public virtual void OnEnemyModelUpdated(GameObject modelObject) {}

    public virtual void OnHitByBulletButStillAlive(Vector3 fromDirection) {}
    public virtual void OnHitByBulletAndKilled(Vector3 fromDirection) {}
    public virtual void OnDeath(bool destroyedHead) {}
}
