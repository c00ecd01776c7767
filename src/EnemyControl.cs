using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game;
using DallaVo.DataManagement;
using UnityEngine;

/// <summary>
/// Owns a fixed pool of enemies per type, built once in Initialise; waves reuse pooled instances
/// and never instantiate more, so a wave shrinks when a type runs out.
/// </summary>
public class EnemyControl : MonoBehaviour
{
    public event Action OnAllSpawnedEnemiesDead;
    public event Action<Enemy> OnEnemyReachedKillzone;
    public event Action OnEnemyKilled;

    private Dictionary<Enemy.EnemyType, HashSet<Enemy>> cachedEnemies;
    private int currentWave;

    [SerializeField] private ApplicationDataStorage applicationData;
    [SerializeField] private ZombieSwarmSoundController swarmSoundController;

    private Queue<MiniWaveSpawnInfo> miniWaveSpawnInfoQueue;

    [SerializeField]
    private EnemiesRemainingUi enemiesRemainingUi;

    [SerializeField]
    private float closestSpawnRowDistance;

    [SerializeField]
    private float distanceBetweenSpawnRows;

    [SerializeField]
    private Player player;

    [SerializeField]
    private float roadWidth;

    private int currentActiveEnemies;
    private EnemyMovementControllerPool enemyMovementControllerPool;
    [SerializeField] private SpawnArea[] spawnAreas;
    [SerializeField] private GameObject enemyCacheParentObject;

    /// <summary>
    /// Only the first entry of the spawn data storage is ever used.
    /// </summary>
    private DataStorageEnemySpawn EnemySpawnData => applicationData.GetDataStorage<DataStorageEnemySpawn>()[0];

    private DataStorageEnemy GetEnemyData(Enemy.EnemyType enemyType)
    {
        List<DataStorageEnemy> allEnemyData = applicationData.GetDataStorage<DataStorageEnemy>();

        for (int i = 0; i < allEnemyData.Count; i++)
        {
            if (allEnemyData[i].enemyType == enemyType)
                return allEnemyData[i];
        }

        // Returns null for a type with no data; Initialise and both spawn paths then fail on the
        // prefab or speed range lookup.
        return null;
    }

    public int CurrentWaveKillTarget { get; private set; }
    public int CurrentWaveEnemiesKilled { get; private set; }

    public Transform EnemyCacheParent => enemyCacheParentObject.transform;

    /// <summary>
    /// Must run before any other member, since every method reads cachedEnemies; a type listed
    /// twice in the spawn data makes Add throw.
    /// </summary>
    public void Initialise(GameExperimentManager experimentManager)
    {
        var allEnemies = new HashSet<Enemy>();
        cachedEnemies = new Dictionary<Enemy.EnemyType, HashSet<Enemy>>();

        foreach (EnemyTypeSpawnInfo typeInfo in EnemySpawnData.enemyTypeSpawnInfo)
        {
            DataStorageEnemy enemyData = GetEnemyData(typeInfo.enemyType);
            cachedEnemies.Add(typeInfo.enemyType, new HashSet<Enemy>());

            for (int j = 0; j < typeInfo.totalToCache; j++)
            {
                Enemy newEnemy = Instantiate(enemyData.prefab);
                newEnemy.Initialise(experimentManager);
                newEnemy.transform.parent = enemyCacheParentObject.transform;
                newEnemy.OnDeath += CachedEnemy_OnDeath;
                newEnemy.OnReachedKillzone += CachedEnemy_OnReachedKillzone;
                // Reset after subscribing so each pooled enemy starts in its inactive state, which
                // GetFirstInactiveEnemy relies on.
                newEnemy.Reset();
                cachedEnemies[typeInfo.enemyType].Add(newEnemy);
                allEnemies.Add(newEnemy);
            }
        }

        // The pool subscribes to state changes of exactly the enemies cached here, so it is built
        // after every type is filled.
        enemyMovementControllerPool = new EnemyMovementControllerPool(allEnemies);

        enemiesRemainingUi.Display(false, true);
    }

    private void CachedEnemy_OnReachedKillzone(Enemy enemy)
    {
        // Invoke without a null check throws if nothing has subscribed to these events.
        OnEnemyReachedKillzone.Invoke(enemy);
    }

    private void CachedEnemy_OnDeath(Enemy deadEnemy)
    {
        OnEnemyKilled.Invoke();

        // The kill is counted before the target check, so the death that reaches
        // CurrentWaveKillTarget ends the wave.
        CurrentWaveEnemiesKilled++;

        currentActiveEnemies--;

        swarmSoundController.OnTotalActiveZombiesChanged(currentActiveEnemies);

        UpdateUi();

        // Uses >= so that a target lowered by missing pool instances still completes the wave.
        if (CurrentWaveEnemiesKilled >= CurrentWaveKillTarget)
        {
            OnAllSpawnedEnemiesDead.Invoke();
            enemiesRemainingUi.Display(false, false);
        }
        else if (deadEnemy.Type == Enemy.EnemyType.Fatty)
        {
            // Fatty died, but isn't all zombies dead, so explode his nearby friends

            foreach (Enemy.EnemyType type in cachedEnemies.Keys)
            {
                foreach (Enemy enemy in cachedEnemies[type])
                {
                    // Compares instance IDs so the dead Fatty is skipped even though it is still
                    // in the pool.
                    if (enemy.IsActiveAndAlive && enemy.GetInstanceID() != deadEnemy.GetInstanceID())
                    {
                        if ((enemy.Position - deadEnemy.Position).magnitude < EnemySpawnData.fattyExplosionRadius)
                        {
                            // A random delay per victim staggers the chain of explosions instead
                            // of firing them all in one frame.
                            enemy.ForceExplosionDeath(UnityEngine.Random.Range(0f, EnemySpawnData.explosionImpactMaxDelay));
                        }
                    }
                }
            }
        }

        // Runs after every death, including the one that ends the wave.
        CheckAndActivateMiniSpawns();
    }

    /// <summary>
    /// Releases every queued mini wave whose threshold has been reached, not just the first, so a
    /// big jump in kills can let several out at once.
    /// </summary>
    private void CheckAndActivateMiniSpawns(bool spawnEnemiesAsStationary = false)
    {
        // Example: 6 of 20 killed gives 0.3, which releases the queued waves with thresholds 0 and
        // 0.25.
        float fractionOfCurrentWaveComplete = (float)CurrentWaveEnemiesKilled / (float)CurrentWaveKillTarget;

        bool spawnComplete = false;
        while (!spawnComplete)
        {
            if (miniWaveSpawnInfoQueue.Count > 0)
            {
                if (fractionOfCurrentWaveComplete >= miniWaveSpawnInfoQueue.Peek().ActivateOnFractionComplete)
                {
                    SpawnMiniWave(miniWaveSpawnInfoQueue.Dequeue(), spawnEnemiesAsStationary);
                    spawnComplete = false;
                }
                else
                {
                    spawnComplete = true;
                }
            }
            else
            {
                spawnComplete = true;
            }
        }
    }

    private Enemy GetFirstInactiveEnemy(Enemy.EnemyType enemyType)
    {
        // Returns null when every instance of the type is in use, or for a type with no pool such
        // as an unclaimed Invalid slot; callers then lower the kill target.
        return cachedEnemies.TryGetValue(enemyType, out HashSet<Enemy> enemies) ? enemies.FirstOrDefault(item => item.CurrentState == Enemy.State.Inactive) : null;
    }

    private void UpdateUi()
    {
    }

    /// <summary>
    /// Example: wave 2 with enemiesPerLevel 5 gives a target of 15, clamped to the level's
    /// enemyLimit when one is set.
    /// </summary>
    public void StartSpawnEnemies(int wave)
    {
        currentWave = wave;
        CurrentWaveEnemiesKilled = 0;
        currentActiveEnemies = 0;
        CurrentWaveKillTarget = (wave + 1) * EnemySpawnData.enemiesPerLevel;

        EnemySpawnLimitInfo spawnInfo = EnemySpawnData.GetEnemySpawnLimitForLevel(wave);
        if (spawnInfo != null)
            CurrentWaveKillTarget = Mathf.Clamp(CurrentWaveKillTarget, 1, spawnInfo.enemyLimit);

        // Order matters: PrepareSubsequentWaves adds the mini wave total to the target set here
        // and sizes it from that target.
        SpawnInitialWave(wave, CurrentWaveKillTarget);
        PrepareSubsequentWaves(wave);
    }

    /// <summary>
    /// Builds an array of spawnTotal types; slots no type claims stay Invalid, the array's default
    /// value.
    /// </summary>
    private Enemy.EnemyType[] GetEnemyTypeSpawnOrder(int wave, bool isInitialSpawn, int spawnTotal)
    {
        Enemy.EnemyType[] spawnOrdering = new Enemy.EnemyType[spawnTotal];

        foreach (EnemyTypeSpawnInfo typeInfo in EnemySpawnData.enemyTypeSpawnInfo)
        {
            if (typeInfo.enemyType == Enemy.EnemyType.Invalid)
                continue;

            EnemyTypeSpawnInfo.LevelDependentInfo levelInfo = typeInfo.GetValidLevelDependentInfo(wave);
            if (levelInfo != null)
            {
                float percentage = isInitialSpawn ? levelInfo.percentOfInitial : levelInfo.percentOfMiniWave;
                if (Mathf.Approximately(0, percentage))
                    continue;

                // Percentages that add up to more than 1 are cut short once the allowed slots are
                // full.
                int count = Mathf.RoundToInt(percentage * spawnTotal);
                for (int i = 0; i < count; i++)
                {
                    // For the initial spawn, a type may only take slots between its min and max
                    // distance fractions. Example: with 20 enemies and limits 0.5 to 1, it uses
                    // slots 10 to 19.
                    int limit = isInitialSpawn ? Mathf.RoundToInt(spawnTotal * levelInfo.initialSpawnDistanceLimit) : spawnTotal;
                    int minLimit = isInitialSpawn ? Mathf.RoundToInt(spawnTotal * levelInfo.initialSpawnMinDistanceLimit) : 0;

                    // Check there is still a free space in the array
                    bool foundEmptySlot = false;
                    for (int j = minLimit; j < limit; j++)
                    {
                        if (spawnOrdering[j] == Enemy.EnemyType.Invalid)
                        {
                            foundEmptySlot = true;
                            break;
                        }
                    }
                    // The free-slot check must run first, because the random retry loop below
                    // never ends when no free slot is left.
                    if (foundEmptySlot == false)
                        break;

                    // Use some randomisation in insert position and loop it until an empty slot is found
                    bool foundPositionOk = false;
                    while (foundPositionOk == false)
                    {
                        int arrayInsertPos = UnityEngine.Random.Range(minLimit, limit);

                        if (spawnOrdering[arrayInsertPos] == Enemy.EnemyType.Invalid)
                        {
                            spawnOrdering[arrayInsertPos] = typeInfo.enemyType;
                            foundPositionOk = true;
                        }
                    }
                }
            }
        }

        return spawnOrdering;
    }

    private void SpawnInitialWave(int wave, int spawnTotal)
    {
        Enemy.EnemyType[] spawnOrdering = GetEnemyTypeSpawnOrder(wave, true, spawnTotal);

        float zPos = closestSpawnRowDistance;
        float currentRoadWidth = roadWidth;

        // Example: 9 enemies gives 4 rows. There are always 1 to 20 rows.
        int rowCount = Mathf.FloorToInt(spawnTotal * 0.5f);  // 2 enemies per spawn row is the average, so half the spawning enemies is the amount of rows

        rowCount = Mathf.Clamp(rowCount, 1, 20);

        int currentEnemyCount = 0;
        int[] enemyCountPerRow = new int[rowCount]; // the number of enemies to spawn per row
        bool rowsFull = false;

        // Each pass adds an enemy to each row with a coin flip, up to 12 a row, until spawnTotal
        // is reached or every row holds 12. Rows times 12 caps the initial wave at 240; the kill
        // target is lowered by the enemies past the cap.
        while (!rowsFull)
        {
            // fill use all rows until they are full, with an equal chance of adding an enemy on each row pass
            rowsFull = false; // assume rows are not full at the start of each pass
            for (int i = 0; i < rowCount; i++)
            {
                if ((UnityEngine.Random.Range(0, 2) > 0) && (enemyCountPerRow[i] < 12))
                {
                    enemyCountPerRow[i]++;
                    currentEnemyCount++;
                    if (currentEnemyCount >= spawnTotal)
                    {
                        rowsFull = true;
                        break;
                    }
                }
            }

            if (rowsFull == false) // row is full flag will be set now if we have reached our enemies to spawn in the rows
            {
                // check through each row and ensure they are full
                rowsFull = true; // assume rows full optimistically for each check pass
                foreach (int rowEnemyCount in enemyCountPerRow)
                {
                    if (rowEnemyCount < 12)
                    {
                        rowsFull = false;
                    }
                }
            }
        }
        CurrentWaveKillTarget -= spawnTotal - currentEnemyCount;
        // rows will now contain the exact enemy distribution to spawn on the initial wave

        int indexInSpawnOrdering = 0;

        // spread out the columns to spawn to fill all road horizontally (if possible)
        foreach (int rowEnemyCount in enemyCountPerRow)
        {
            // Each row is split into equal columns across the road and one enemy is jittered
            // within each column. A row with 0 enemies gives an infinite width, but its loop body
            // never runs.
            float columnWidth = currentRoadWidth / rowEnemyCount;

            for (int i = 0; i < rowEnemyCount; i++)
            {
                // Find the next enemy of the expected type
                Enemy.EnemyType enemyToSpawnType = spawnOrdering[indexInSpawnOrdering];
                DataStorageEnemy enemyToSpawn = GetEnemyData(enemyToSpawnType);

                // Get an available instance of the Enemy
                Enemy newEnemy = GetFirstInactiveEnemy(spawnOrdering[indexInSpawnOrdering]);
                // With no free instance the enemy is dropped and the kill target lowered, so the
                // wave can still end; the slot is skipped, as in a mini wave.
                if (newEnemy == null)
                {
                    CurrentWaveKillTarget--;
                    ++indexInSpawnOrdering;
                    continue;
                }

                float xPos = -(roadWidth * 0.5f) + columnWidth * i;
                xPos += columnWidth * 0.5f;

                // The jitter keeps the enemy's body inside its own column.
                float maxVariance = columnWidth * 0.5f - newEnemy.BodyRadius;
                xPos += UnityEngine.Random.Range(-maxVariance, maxVariance);

                float spawnRowVariance = UnityEngine.Random.Range(-distanceBetweenSpawnRows * .1f, distanceBetweenSpawnRows * .1f);
                float spawnZPos = zPos + spawnRowVariance;

                Vector3 spawnPos = new Vector3(xPos, 0, spawnZPos);
                newEnemy.Activate(enemyMovementControllerPool, spawnPos, enemyToSpawn.GetValidSpeedRange(wave), player.transform, player.KillZoneRadius, player.PlayerRadius, roadWidth, true);

                ++indexInSpawnOrdering;

                currentActiveEnemies++;
            }

            // increase the z position for the next row
            zPos += distanceBetweenSpawnRows;
        }

        swarmSoundController.OnTotalActiveZombiesChanged(currentActiveEnemies);
    }

    private class MiniWaveSpawnInfo
    {
        public readonly Enemy.EnemyType[] EnemyTypeSpawnOrder;
        public readonly float ActivateOnFractionComplete;

        public MiniWaveSpawnInfo(Enemy.EnemyType[] enemyTypeSpawnOrder, float activateOnFractionComplete)
        {
            EnemyTypeSpawnOrder = enemyTypeSpawnOrder;
            ActivateOnFractionComplete = activateOnFractionComplete;
        }
    }

    private void PrepareSubsequentWaves(int wave)
    {
        miniWaveSpawnInfoQueue = new Queue<MiniWaveSpawnInfo>();

        MiniWaveInfo miniWaveInfo = EnemySpawnData.GetMiniWaveInfoForLevel(wave);
        // Example: 20 enemies split over 3 waves gives 6, 6 and 8, the last wave taking the
        // remainder.
        int wavesPerLevel = miniWaveInfo.wavesPerLevel;

        int totalMiniWaveSpawn = Mathf.CeilToInt(CurrentWaveKillTarget * miniWaveInfo.spawnSizeFraction);

        // if totalMiniWaveSpawn == 0 then there are no mini waves this round
        if (totalMiniWaveSpawn == 0)
            return;

        // spawn off an order for enemies for all mini waves this level
        Enemy.EnemyType[] overallSpawnOrder = GetEnemyTypeSpawnOrder(wave, false, totalMiniWaveSpawn);

        // split the order into enemies per mini wave
        var enemyTypeSpawnArraysPerWave = new Dictionary<int, Enemy.EnemyType[]>();
        int uptoEnemyIndex = 0;
        for (int i = 0; i < wavesPerLevel; i++)
        {
            int miniWaveEnemyCount = totalMiniWaveSpawn;
            if (i < wavesPerLevel - 1)
            {
                miniWaveEnemyCount = Mathf.FloorToInt(totalMiniWaveSpawn / wavesPerLevel);
            }

            if (uptoEnemyIndex + miniWaveEnemyCount > totalMiniWaveSpawn)
            {
                miniWaveEnemyCount = totalMiniWaveSpawn - uptoEnemyIndex;
            }

            // The queue is built in ascending threshold order, which CheckAndActivateMiniSpawns
            // needs because it only ever peeks at the head.
            enemyTypeSpawnArraysPerWave.Add(i, overallSpawnOrder.Skip(uptoEnemyIndex).Take(miniWaveEnemyCount).ToArray());
            uptoEnemyIndex += miniWaveEnemyCount;

            if (uptoEnemyIndex == totalMiniWaveSpawn)
                break;
        }

        //and split the spawn enemies into waves evenly
        float miniWaveFractionStepSize = 1f / wavesPerLevel;

        // Create data around mini waves to then assign the spawns based on how many zombies have died
        for (int i = 0; i < enemyTypeSpawnArraysPerWave.Count; i++)
        {
            // The first mini wave has a threshold of 0, so the call below spawns it at once,
            // standing still, with the initial wave.
            float fractionToActivateWave = miniWaveFractionStepSize * i;

            MiniWaveSpawnInfo newMiniWaveInfo = new MiniWaveSpawnInfo(enemyTypeSpawnArraysPerWave[i], fractionToActivateWave);

            miniWaveSpawnInfoQueue.Enqueue(newMiniWaveInfo);
        }

        // Mini wave enemies count toward the kill target, so the wave only ends once they are dead
        // as well.
        CurrentWaveKillTarget += totalMiniWaveSpawn;
        CheckAndActivateMiniSpawns(true);
    }

    private void SpawnMiniWave(MiniWaveSpawnInfo spawnInfo, bool startStationary)
    {
        // spawn try to spawn an enemy of the expected type at every spawn area position
        foreach (Enemy.EnemyType spawnEnemyType in spawnInfo.EnemyTypeSpawnOrder)
        {
            // while loop until miniwave is spawned with the required enemies
            bool spawnedEnemyTypeOfExpectedKind = false;

            // Picks random spawn areas until one allows this type in the current wave. If no area
            // ever allows it, this loop never ends.
            while (!spawnedEnemyTypeOfExpectedKind)
            {
                //find a spawn area, in random order, that allows the next enemy to spawn
                int randomSpawnAreaIndex = UnityEngine.Random.Range(0, spawnAreas.Length);
                SpawnArea testSpawnArea = spawnAreas[randomSpawnAreaIndex];

                 //check exclusion
                 if (currentWave >= testSpawnArea.ExcludedBeforeWaves && !testSpawnArea.ExcludedEnemyTypes.Contains(spawnEnemyType))
                 {
                    Enemy nextEnemy = GetFirstInactiveEnemy(spawnEnemyType);
                   
                    //broken, no inactive enemies found at all, push on...
                    if (nextEnemy == null)
                     {
                        spawnedEnemyTypeOfExpectedKind = true;
                        // A type with no free instance is skipped and removed from the kill
                        // target.
                        CurrentWaveKillTarget--;
                        continue;
                     }

                     DataStorageEnemy enemyData = GetEnemyData(spawnEnemyType);

                     nextEnemy.Reset();
                     Vector3 spawnPos = testSpawnArea.GetRandomSpawnArea();
                     
                     currentActiveEnemies++;
                     nextEnemy.Activate(enemyMovementControllerPool, spawnPos, enemyData.GetValidSpeedRange(currentWave), player.transform, player.KillZoneRadius, player.PlayerRadius, roadWidth, startStationary);

                     spawnedEnemyTypeOfExpectedKind = true;
                 }
            }
        }

        swarmSoundController.OnTotalActiveZombiesChanged(currentActiveEnemies);
    }

    /// <summary>
    /// Starts movement on every enemy whose component is enabled, including those spawned as
    /// stationary.
    /// </summary>
    public void ActivateMovementOnSpawnedEnemies()
    {
        foreach (Enemy.EnemyType type in cachedEnemies.Keys)
        {
            foreach (Enemy enemy in cachedEnemies[type])
            {
                if (enemy.isActiveAndEnabled)
                    enemy.ActivateMoving();
            }
        }
    }

    /// <summary>
    /// Returns every pooled enemy to its reset state and silences the swarm sound. The wave
    /// counters stay as they were until StartSpawnEnemies.
    /// </summary>
    public void Reset()
    {
        foreach (Enemy.EnemyType type in cachedEnemies.Keys)
        {
            foreach (Enemy enemy in cachedEnemies[type])
            {
                enemy.Reset();
            }
        }
        swarmSoundController.OnTotalActiveZombiesChanged(0);

        enemiesRemainingUi.Display(false, false);
    }

    public List<Enemy> GetAllEnemies()
    {
        List<Enemy> enemies = new List<Enemy>();
        foreach (Enemy.EnemyType type in cachedEnemies.Keys)
        {
            enemies.AddRange(cachedEnemies[type]);
        }
        return enemies;
    }
}
