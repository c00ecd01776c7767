/*
 * Static tuning formulas that turn a player level into score thresholds read from a Tuning lookup.
 */
#region Using Statements
using System;
using MetaGame;
using DallaVo.Error;
using UnityEngine;
#endregion

namespace MetaGame
{
    public static class TuningFunctions
    {
        public static long GetUpgradeCost(UpgradeId upgrade, int upgradeLevel)
        {
            throw new NotImplementedException("Must implement the upgrade cost function");
        }

        public static float GetUpgradeEffectiveness(
	        UpgradeId upgradeId,
	        ProfileManager profileManager,
	        bool perfectShot)
        {
	        throw new NotImplementedException("Must implement the upgrade effectiveness function");
        }

        /// <summary>
        /// Returns zero at every level; neither playerLevel nor tuning is read.
        /// </summary>
        public static float GetStartScore(int playerLevel, Tuning tuning)
        {
            return 0f;
        }

        /// <summary>
        /// Level 1 uses InitialLevelScore. Any other level multiplies NextLevelScoreIncrement by
        /// playerLevel minus one, so level 3 with an increment of 500 gives 1000.
        /// </summary>
        public static float GetTargetScore(int playerLevel, Tuning tuning)
        {
            if (playerLevel == 1)
            {
                return tuning[Key.InitialLevelScore];
            }
            else
            {
                return (playerLevel - 1) * tuning[Key.NextLevelScoreIncrement];
            }
        }
    }
}
