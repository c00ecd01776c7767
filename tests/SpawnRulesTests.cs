/*
 * Checks the level tables used by spawning and scoring against small hand-built arrays, without
 * starting a game. The assembly-level attribute here makes xUnit run every test in the assembly
 * one at a time. The other test classes reset and drive static state such as the engine host,
 * Time, the player prefs and the analytics log, so parallel runs would mix their steps.
 */
using MetaGame;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// The level tables that spawning and scoring read: each picks the last entry at or below the level.
    /// </summary>
    public class SpawnRulesTests
    {
        /// <summary>
        /// Entries start at levels 2 and 5, so level 1 is below the table.
        /// </summary>
        [Fact]
        public void SpawnLimitIsNullBelowTheFirstLevelAndTheLastEntryAtOrBelowOtherwise()
        {
            var spawn = new DataStorageEnemySpawn
            {
                enemySpawnLimitInfo = new[]
                {
                    new EnemySpawnLimitInfo { minLevel = 2, enemyLimit = 10 },
                    new EnemySpawnLimitInfo { minLevel = 5, enemyLimit = 20 },
                },
            };

            // There is no entry at or below level 1, so the lookup gives null and not the first
            // entry.
            Assert.Null(spawn.GetEnemySpawnLimitForLevel(1));
            // Level 4 picks the entry with minLevel 2 because the next entry starts at 5.
            Assert.Equal(10, spawn.GetEnemySpawnLimitForLevel(4).enemyLimit);
            Assert.Equal(20, spawn.GetEnemySpawnLimitForLevel(9).enemyLimit);
        }

        /// <summary>
        /// Unlike the spawn limit, this table never gives null.
        /// </summary>
        [Fact]
        public void MiniWaveFallsBackToTheFirstEntryBelowEveryLevel()
        {
            var spawn = new DataStorageEnemySpawn
            {
                miniWaveInfo = new[]
                {
                    new MiniWaveInfo { minLevel = 2, wavesPerLevel = 1 },
                    new MiniWaveInfo { minLevel = 4, wavesPerLevel = 2 },
                    new MiniWaveInfo { minLevel = 8, wavesPerLevel = 3 },
                },
            };

            // Level 0 is below the first minLevel of 2, yet it still gets the first entry's 1
            // wave.
            Assert.Equal(1, spawn.GetMiniWaveInfoForLevel(0).wavesPerLevel);
            // Level 7 lies between 4 and 8, so it takes the minLevel 4 entry with 2 waves.
            Assert.Equal(2, spawn.GetMiniWaveInfoForLevel(7).wavesPerLevel);
            // Level 20 is past the last entry, so it keeps that entry's 3 waves.
            Assert.Equal(3, spawn.GetMiniWaveInfoForLevel(20).wavesPerLevel);
        }

        [Fact]
        public void LevelDependentInfoIsNullBelowTheFirstLevel()
        {
            var info = new EnemyTypeSpawnInfo
            {
                levelDependentInfo = new[]
                {
                    new EnemyTypeSpawnInfo.LevelDependentInfo { minLevel = 1, percentOfInitial = 0.5f },
                    new EnemyTypeSpawnInfo.LevelDependentInfo { minLevel = 3, percentOfInitial = 0.2f },
                },
            };

            // Level 0 is below minLevel 1, so the result is null.
            Assert.Null(info.GetValidLevelDependentInfo(0));
            // Level 2 is still in the first entry's range, so it gets 0.5. The second entry starts
            // only at 3.
            Assert.Equal(0.5f, info.GetValidLevelDependentInfo(2).percentOfInitial);
            Assert.Equal(0.2f, info.GetValidLevelDependentInfo(30).percentOfInitial);
        }

        /// <summary>
        /// Speed ranges behave like mini waves: levels below the first entry fall back to it.
        /// </summary>
        [Fact]
        public void SpeedRangeOfTheFirstEntryAlsoCoversLowerLevels()
        {
            var enemy = new DataStorageEnemy
            {
                speedRange = new[]
                {
                    new DataStorageEnemy.SpeedRange { minLevel = 1, speedRange = new Vector2(1, 2) },
                    new DataStorageEnemy.SpeedRange { minLevel = 5, speedRange = new Vector2(3, 4) },
                    new DataStorageEnemy.SpeedRange { minLevel = 10, speedRange = new Vector2(5, 6) },
                },
            };

            // Level 0 is below minLevel 1 and still gets the first range, starting at 1.
            Assert.Equal(1f, enemy.GetValidSpeedRange(0).x);
            // Level 7 lies between 5 and 10, so it gets the range starting at 3.
            Assert.Equal(3f, enemy.GetValidSpeedRange(7).x);
            Assert.Equal(5f, enemy.GetValidSpeedRange(12).x);
        }

        [Fact]
        public void TargetScoreIsTheInitialScoreAtLevelOneThenGrowsByTheIncrement()
        {
            // Only the two tuning keys used by the target score are set.
            var tuning = new Tuning();
            tuning[Key.InitialLevelScore] = 300;
            tuning[Key.NextLevelScoreIncrement] = 500;

            // At level 1 the target equals the initial score of 300.
            Assert.Equal(300f, TuningFunctions.GetTargetScore(1, tuning));
            // The test fixes the level 3 target at 1000 for an initial score of 300 and an
            // increment of 500.
            Assert.Equal(1000f, TuningFunctions.GetTargetScore(3, tuning));
        }
    }
}
