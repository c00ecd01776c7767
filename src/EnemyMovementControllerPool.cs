/*
 * Keeps the inherited set of active movement controllers in step with enemy state. On every state
 * change of a pooled enemy, the controller it used before is removed and the controller it uses
 * now is added.
 */
using System.Collections.Generic;

public class EnemyMovementControllerPool : MovementControllerPool
{
    public EnemyMovementControllerPool(IEnumerable<Enemy> allCachedEnemies)
    {
        foreach (Enemy enemy in allCachedEnemies)
        {
            enemy.OnStateChange += Enemy_OnStateChange;
        }
    }

    private void Enemy_OnStateChange(Enemy enemy)
    {
        if (enemy.PreviousUsedMovementController != null)
        {
            activeMovementControllers.Remove(enemy.PreviousUsedMovementController);
        }
        if (enemy.CurrentMovementController != null)
        {
            activeMovementControllers.Add(enemy.CurrentMovementController);
        }
    }
}
