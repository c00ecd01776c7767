/*
 * Pairs a starting level with the cap applied to a wave's kill target.
 */
using System;

[Serializable]
public class EnemySpawnLimitInfo
{
    public int minLevel;
    public int enemyLimit;
}
