/*
 * Spawn settings data: enemies per level, level-gated limit, type and mini-wave tables, and
 * explosion tuning values.
 */
using DallaVo.DataManagement;

public class DataStorageEnemySpawn : ApplicationDataStorageNode
{
    public int enemiesPerLevel;

    public EnemySpawnLimitInfo[] enemySpawnLimitInfo;
    public EnemyTypeSpawnInfo[] enemyTypeSpawnInfo;
    public MiniWaveInfo[] miniWaveInfo;

    public float fattyExplosionRadius = 1f;
    public float explosionImpactMaxDelay = 1f;

    public EnemySpawnLimitInfo GetEnemySpawnLimitForLevel(int level)
    {
        // Starting from null, this returns null when the array is empty or its first entry's
        // minLevel is above the level; otherwise it returns the last entry before the first one
        // above the level, assuming ascending minLevels.
        EnemySpawnLimitInfo validEnemySpawnInfo = null;

        for (int i = 0; i < enemySpawnLimitInfo.Length; ++i)
        {
            if (enemySpawnLimitInfo[i].minLevel > level)
            {
                break;
            }

            validEnemySpawnInfo = enemySpawnLimitInfo[i];
        }

        return validEnemySpawnInfo;
    }

    public MiniWaveInfo GetMiniWaveInfoForLevel(int level)
    {
        // Unlike the spawn-limit lookup, the first entry is the fallback regardless of its
        // minLevel, so the array needs at least one entry.
        MiniWaveInfo miniWaveInfo = this.miniWaveInfo[0];

        for (int i = 1; i < this.miniWaveInfo.Length; ++i)
        {
            if(this.miniWaveInfo[i].minLevel > level)
            {
                break;
            }

            miniWaveInfo = this.miniWaveInfo[i];
        }

        return miniWaveInfo;
    }

    public override string GetDisplayName(int index, DataStorageNode[] nodeList)
    {
        return "SpawnInfo";
    }
}
