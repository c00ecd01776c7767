/*
 * Data entry for one enemy type: its prefab, level-gated speed ranges and hit-area widths, named
 * by its enemy type.
 */
using DallaVo.DataManagement;
using UnityEngine;

public class DataStorageEnemy : ApplicationDataStorageNode
{
    [System.Serializable]
    public class SpeedRange
    {
        public int minLevel;
        public Vector2 speedRange;
    }

    public Enemy.EnemyType enemyType;
    public Enemy prefab;

    public SpeedRange[] speedRange;

    public float bodyScale;
    public float armScale;

    public Vector2 GetValidSpeedRange(int level)
    {
        // The search stops at the first entry whose minLevel exceeds the level, so entries must
        // ascend, and the first entry is used regardless of its minLevel; with minLevels 0, 5 and
        // 10 at level 7, the 5 entry wins.
        SpeedRange bestValidRange = speedRange[0];

        for (int i = 1; i < speedRange.Length; ++i)
        {
            if (speedRange[i].minLevel > level)
            {
                break;
            }

            bestValidRange = speedRange[i];
        }

        return bestValidRange.speedRange;
    }

    public override string GetDisplayName(int index, DataStorageNode[] nodeList)
    {
        return enemyType.ToString();
    }
}
