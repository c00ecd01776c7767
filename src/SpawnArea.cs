/*
 * Picks a uniform random spawn point inside a box collider's world bounds on x and z, at height 0.
 * It also exposes the area's exclusion settings for enemy types and early waves.
 */
using UnityEngine;

public class SpawnArea : MonoBehaviour
{
    [SerializeField]
    private BoxCollider spawnAreaCollider;
    [SerializeField]
    private int excludedBeforeWaves;
    [SerializeField]
    private Enemy.EnemyType[] excludedEnemyTypes;
    public int ExcludedBeforeWaves => excludedBeforeWaves;

    public Enemy.EnemyType[] ExcludedEnemyTypes => excludedEnemyTypes;
    public Vector3 GetRandomSpawnArea()
    {
        float spawnX = Random.Range(-spawnAreaCollider.bounds.extents.x, spawnAreaCollider.bounds.extents.x) + spawnAreaCollider.bounds.center.x;
        float spawnY = 0;
        float spawnZ = Random.Range(-spawnAreaCollider.bounds.extents.z, spawnAreaCollider.bounds.extents.z) + spawnAreaCollider.bounds.center.z;
        
        return new Vector3(spawnX, spawnY, spawnZ);
    }
}
