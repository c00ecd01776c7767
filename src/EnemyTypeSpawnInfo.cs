/*
 * Per-type spawn settings: how many instances to pool, and a list of level-dependent spawn
 * percentages and distance limits.
 */
using System;
using UnityEngine;

[Serializable]
public class EnemyTypeSpawnInfo
{
    public Enemy.EnemyType enemyType;
    public int totalToCache;
    public LevelDependentInfo[] levelDependentInfo;

    /// <summary>
    /// Returns the last entry whose minLevel is at most the given level, stopping at the first
    /// larger one, so entries must be sorted by minLevel. For minLevels 0, 3 and 7 at level 5, this
    /// returns the minLevel 3 entry. It returns null below the first entry.
    /// </summary>
    public LevelDependentInfo GetValidLevelDependentInfo(int level)
    {
        LevelDependentInfo foundInfo = null;

        for (int i = 0; i < levelDependentInfo.Length; i++)
        {
            if (level < levelDependentInfo[i].minLevel)
                break;

            foundInfo = levelDependentInfo[i];
        }

        return foundInfo;
    }

    [Serializable]
    public class LevelDependentInfo
    {
        public int minLevel;
        [Range(0f, 1f)]
        public float percentOfInitial;
        [Range(0f, 1f)]
        public float percentOfMiniWave;
        [Range(0f, 1f)]
        public float initialSpawnMinDistanceLimit = 0;
        [Range(0f, 1f)]
        public float initialSpawnDistanceLimit = 1;
    }
}
