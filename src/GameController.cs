/*
 * Drives the game's round loop as a state machine. StartGame leads to weapon selection, and
 * finishing the selection starts Playing. The enemy controller's all-dead event moves to
 * CompleteWave, which goes to DelayBeforeNextLevel after a timed wait or an early click, and then
 * back into Playing at the next level. An enemy reaching the killzone leads through PreGameOver to
 * GameOver once the game-over screen finishes. Every transition goes through EnterState, which
 * prepares the player, gun, enemies and UI for the new state; the level number lives in
 * PlayerPrefs and is mirrored to the attached game manager.
 */
using DallaVo.DataManagement;
using System.Collections;
using System.Linq;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// CurrentState starts at LoadedGame, the default enum value, so calling EnterState(LoadedGame)
    /// before any other transition returns without running its setup.
    /// </summary>
    public enum State
    {
        LoadedGame,
        SelectWeapon,
        PreWave,
        Playing,
        CompleteWave,
        PreGameOver,
        DelayBeforeNextLevel,
        GameOver
    }

    /// <summary>
    /// Honoured only in the Editor: when set, Awake overwrites the saved level with
    /// editorForceLevel.
    /// </summary>
    [SerializeField] private bool allowEditorForceLevel;
    [SerializeField] private int editorForceLevel;
    [SerializeField] private float displayWaveCompleteTime = 2.0f;
    [SerializeField] private float delayBeforeNextLevel = 2.0f;
    [SerializeField] private int totalShotsToDismissGameplayIntro = 3;
    /// <summary>
    /// Minimum seconds after a wave completes before a click may skip the rest of the
    /// displayWaveCompleteTime wait.
    /// </summary>
    [SerializeField] private float blockSkipToNextLevelTime = 0.5f;
    [SerializeField] private ApplicationDataStorage applicationData;
    [SerializeField] private Player player;
    [SerializeField] private Camera gameCamera;
    [SerializeField] private EnemyControl enemyControl;
    /// <summary>
    /// Supplies the gun type read when Playing sets up the gun; the selection flow itself runs
    /// through weaponSelector.
    /// </summary>
    [SerializeField] private WeaponSelector gunSelector;
    public State CurrentState { get; private set; }

    public event System.Action OnLevelStart;
    public event System.Action OnLevelStartFromComplete;
    public event System.Action OnEnterDelayBeforeNextLevel;
    public event System.Action OnLevelComplete;
    public event System.Action<int> OnGameOver;

    /// <summary>
    /// Set in CompleteWave and cleared on the next Playing entry, so OnLevelStartFromComplete fires
    /// only for a level that follows a completed one, not for the first level after weapon
    /// selection.
    /// </summary>
    bool hasCompletedLevel;

    /// <summary>
    /// Zero-based level index stored in PlayerPrefs so it survives restarts; the UI shows it plus
    /// one, so index 0 displays as wave 1. The setter also pushes the value to the game manager
    /// once one is attached.
    /// </summary>
    public int CurrentLevel
    {
        get
        {
            return PlayerPrefs.GetInt("CurrentLevel");
        }
        private set
        {
            PlayerPrefs.SetInt("CurrentLevel", value);
            if (gameManager != null)
            {
                gameManager.Level = value;
            }
        }
    }

    /// <summary>
    /// Stored as 1 or 0 in PlayerPrefs; it stays false until the first wave is completed, and while
    /// it is false each Playing entry shows the gameplay intro.
    /// </summary>
    private bool HasCompletedIntroToGameplay
    {
        get { return PlayerPrefs.GetInt("HasCompletedIntroToGameplay") == 1; }
        set
        {
            int intValue = value ? 1 : 0;
            PlayerPrefs.SetInt("HasCompletedIntroToGameplay", intValue);
        }
    }

    [SerializeField] private WeaponSelector weaponSelector;
    [SerializeField] private WaveStartUi waveStartUi;
    [SerializeField] private LevelCompleteUi levelCompleteUi;
    [SerializeField] private GameplayIntroUi gameplayIntroUi;
    [SerializeField] private GameOverScreen gameOverUi;
    [SerializeField] private GameFeedbackUiController gameFeedbackUi;
    [SerializeField] private VfxController endOfLevelVfxController;

    public LevelStatistics LevelStatistics { get; private set; }

    /// <summary>
    /// Time.time when the last wave completed, compared against blockSkipToNextLevelTime in Update.
    /// </summary>
    float completedLevelAtTime;

    private void Awake()
    {
        // Created in Awake, ahead of Start, so its gun-fire and enemy-kill subscriptions exist
        // before play begins.
        LevelStatistics = new LevelStatistics(player, enemyControl);

        if (Application.isEditor)
        {
            if (allowEditorForceLevel)
            {
                CurrentLevel = editorForceLevel;
            }
        }
    }

    void Start()
    {
        // Feeds wave completion and the game-over path into the state machine; bullet hits are
        // forwarded to headshot feedback.
        enemyControl.OnAllSpawnedEnemiesDead += EnemySpawner_OnAllSpawnedEnemiesDead;
        enemyControl.OnEnemyReachedKillzone += OnEnemyReachedKillzone;
        gameOverUi.OnDisplayComplete += GameOverUi_OnDisplayComplete;
        player.Gun.RegisterWithBulletHitAction(OnBulletHitBodyPartListener);
    }

    Game.GameManager gameManager;
    /// <summary>
    /// Pushes the stored level at once so the manager starts in sync; later changes reach it
    /// through the CurrentLevel setter.
    /// </summary>
    public void SetGameManager(Game.GameManager gameManager)
    {
        this.gameManager = gameManager;
        gameManager.Level = CurrentLevel;
    }

    private void EnemySpawner_OnAllSpawnedEnemiesDead()
    {
        EnterState(State.CompleteWave);
    }

    /// <summary>
    /// Central transition point. Requests for the current state are ignored, so several triggers
    /// (timer, click, coroutines) can ask for the same state without running its setup twice.
    /// </summary>
    private void EnterState(State state)
    {
        if (CurrentState == state)
        {
            return;
        }

        CurrentState = state;

        switch (state)
        {
            case State.LoadedGame:
                {
                    waveStartUi.Display((CurrentLevel + 1).ToString());
                    player.Gun.DisableTargetting();
                }
                break;
            case State.SelectWeapon:
                {
                    // Subscribed here and removed in the handler, so each game start adds one
                    // listener for one selection.
                    weaponSelector.OnWeaponSelectComplete += WeaponSelector_OnWeaponSelected;
                    weaponSelector.HandleWeaponSelect();
                }
                break;
            case State.Playing:
                {
                    if (OnLevelStart != null)
                    {
                        OnLevelStart();
                    }

                    if (hasCompletedLevel)
                    {
                        if (OnLevelStartFromComplete != null)
                        {
                            OnLevelStartFromComplete();
                        }
                    }
                    hasCompletedLevel = false;

                    // Re-enables shooting, which DelayPlayerDeathCall leaves blocked when a death
                    // is confirmed.
                    player.Gun.BlockShots(false);
                    player.Reset();
                    enemyControl.Reset();
                    waveStartUi.Display((CurrentLevel + 1).ToString());
                    enemyControl.StartSpawnEnemies(CurrentLevel);
                    levelCompleteUi.Hide();

                    // Looks up the stored stats for the selected gun type; the first matching
                    // entry is used.
                    DataStorageGun gunData = applicationData.GetDataStorage<DataStorageGun>().FirstOrDefault(item => item.gunType == gunSelector.CurrentGunSelection);
                    player.Gun.SetupGun(gunSelector.CurrentGunSelection, gunData.baseClipCapacity, gunData.baseBulletSpeed, gunData.baseBulletDamage,
                        gunData.baseBulletHealth, gunData.baseTargettingSpeed, gunData.baseReloadTime, gunData.shotCoolDownTime, gunData.targettingLength);

                    // Calling with false and then true first restarts the sweep from its start
                    // angle, because the gun was disabled in CompleteWave, PreGameOver or Awake.
                    // The second call then shows the clip UI at full targetting alpha.
                    player.Gun.EnableTargetting(false);

                    LevelStatistics.LevelStart();
                    player.MakeActive();
                    enemyControl.ActivateMovementOnSpawnedEnemies();
                    player.Gun.EnableTargetting(true);
                    player.ShowPlayer(true, 0.0f);

                    if (!HasCompletedIntroToGameplay)
                    {
                        gameplayIntroUi.Display();
                    }
                }
                break;
            case State.CompleteWave:
                {
                    completedLevelAtTime = Time.time;
                    // Incremented before the results display, so the UI receives the next level's
                    // index: finishing index 2 (shown as wave 3) displays 3.
                    CurrentLevel++;
                    endOfLevelVfxController.Play();

                    // Advances automatically after displayWaveCompleteTime unless a click in
                    // Update has already advanced.
                    StartCoroutine(DelayForDisplayingCompleteWaveInfo(displayWaveCompleteTime));

                    player.MakeIdle();
                    LevelStatistics.LevelEnd();
                    waveStartUi.Hide();
                    levelCompleteUi.Display(CurrentLevel, LevelStatistics.EnemiesKilled,
                        LevelStatistics.Headshots, LevelStatistics.Accuracy);
                    player.Gun.DisableTargetting();
                    gameplayIntroUi.Hide();

                    HasCompletedIntroToGameplay = true;
                    hasCompletedLevel = true;

                    gameFeedbackUi.CancelAllFeedback();
                }
                break;
            case State.PreGameOver:
                {
                    gameplayIntroUi.Hide();
                    gameOverUi.Display(CurrentLevel);
                    player.Gun.DisableTargetting();
                    gameplayIntroUi.Hide();
                }
                break;
            case State.DelayBeforeNextLevel:
                {
                    OnEnterDelayBeforeNextLevel();
                    levelCompleteUi.Hide();

                    if (OnLevelComplete != null)
                    {
                        OnLevelComplete();
                    }

                    StartCoroutine(DelayBeforeStartNextLevel());
                }
                break;
            case State.GameOver:
                {
                    enemyControl.Reset();
                    player.Reset();

                    // With no game-over listener the game restarts at weapon selection straight
                    // away; otherwise the listener receives the share of this wave's kill target
                    // that was reached.
                    if (OnGameOver == null)
                    {
                        StartGame();
                    }
                    else
                    {
                        player.ShowPlayer(false, 0.1f);

                        int percentageCompleted = 0;
                        // Guarded so the division runs only when something was killed; for
                        // example, 3 kills of a target of 7 gives 42.86, rounded to 43.
                        if (enemyControl.CurrentWaveEnemiesKilled > 0)
                        {
                            percentageCompleted = Mathf.RoundToInt(((float)enemyControl.CurrentWaveEnemiesKilled / (float)enemyControl.CurrentWaveKillTarget) * 100f);
                        }

                        OnGameOver(percentageCompleted);
                    }
                    LevelStatistics.LevelEnd();
                }
                break;
        }
    }

    private void GameOverUi_OnDisplayComplete()
    {
        EnterState(State.GameOver);
    }

    /// <summary>
    /// Enters Playing before unsubscribing, so the listener stays attached while Playing's setup
    /// runs.
    /// </summary>
    private void WeaponSelector_OnWeaponSelected()
    {
        EnterState(State.Playing);
        weaponSelector.OnWeaponSelectComplete -= WeaponSelector_OnWeaponSelected;
    }

    IEnumerator DelayForDisplayingCompleteWaveInfo(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Checked because a click may already have moved the game on; without the check, the delay
        // could re-trigger the next-level transition from a later state such as Playing.
        if (CurrentState == State.CompleteWave)
        {
            EnterState(State.DelayBeforeNextLevel);
        }
    }

    private void OnEnemyReachedKillzone(Enemy enemy)
    {
        // Only a killzone hit during Playing counts; hits during PreGameOver or wave completion
        // are ignored.
        if (CurrentState == State.Playing)
        {
            StartCoroutine(DelayPlayerDeathCall(enemy));
        }
    }

    private IEnumerator DelayPlayerDeathCall(Enemy enemy)
    {
        // Blocks new shots at once. Bullets already in flight get 0.05 s to kill the enemy, and if
        // they do, shooting is unblocked and play continues.
        player.Gun.BlockShots(true);

        yield return new WaitForSeconds(0.05f);

        if (CurrentState == State.Playing)
        {
            if (enemy.IsActiveAndAlive)
            {
                player.OnEnemyReachedKillzone(enemy.Position);
                EnterState(State.PreGameOver);
            }
            else
            {
                player.Gun.BlockShots(false);
            }
        }
    }

    private void OnBulletHitBodyPartListener(Vector3 position, BodyPart.BodyPartId bodyPartId)
    {
        if (bodyPartId == BodyPart.BodyPartId.Head)
        {
            // Only headshots get on-screen feedback, which receives the current headshot chain
            // from LevelStatistics.
            gameFeedbackUi.PlayHeadshotFeedback(gameCamera, position, LevelStatistics.CurrentHeadshotChain);
        }
    }

    private void Update()
    {
        // S starts the game from any state by way of weapon selection.
        if (Input.GetKeyDown(KeyCode.S))
        {
            StartGame();
        }

        if (CurrentState == State.CompleteWave)
        {
            // A left click skips the rest of the wave-complete wait, but only once the
            // blockSkipToNextLevelTime guard has passed; with 0.5 s, a click 0.3 s after
            // completion is ignored.
            if (Input.GetMouseButtonDown(0) && (Time.time > completedLevelAtTime + blockSkipToNextLevelTime))
            {
                EnterState(State.DelayBeforeNextLevel);
            }
        }
    }

    /// <summary>
    /// Runs after DelayBeforeNextLevel; the next Playing entry uses the level already incremented
    /// in CompleteWave.
    /// </summary>
    IEnumerator DelayBeforeStartNextLevel()
    {
        yield return new WaitForSeconds(delayBeforeNextLevel);
        EnterState(State.Playing);
    }

    public void StartGame()
    {
        EnterState(State.SelectWeapon);
    }
}
