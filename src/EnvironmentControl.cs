/*
 * Cycles a ring of landscape pieces along the forward axis between levels. At start every piece is
 * hidden, then the current level's piece and the next piece are placed 0 and 1 spacings ahead.
 * When the game controller enters its delay before the next level, a third piece is placed 2
 * spacings ahead and enemies are reset. Update then slides all three pieces back one spacing, and
 * once they arrive it hides the piece that was passed and advances the index.
 */
using System.Collections;
using UnityEngine;

public class EnvironmentControl : MonoBehaviour
{
    [SerializeField]
    private GameController gameController;
    [SerializeField]
    private GameObject[] environmentObjects;
    [SerializeField]
    private float landscapeSpacing;
    [SerializeField]
    private float moveSpeed;
    [SerializeField]
    private EnemyControl enemyControl;

    [SerializeField]
    private float delayLevelCompleteToMove = 5f;

    private int currentEnvironmentIndex;
    private bool inTransitionMode;

    public int TotalEnvironments => environmentObjects.Length;

    private void Start()
    {
        InitialiseEnvironment(gameController.CurrentLevel);
        gameController.OnEnterDelayBeforeNextLevel += GameController_EnterDelayBeforeNextLevel;
    }

    private void GameController_EnterDelayBeforeNextLevel()
    {
        MoveEnvironment();
    }

    private IEnumerator DelayMoveEnvironment()
    {
        yield return new WaitForSeconds(delayLevelCompleteToMove);
        MoveEnvironment();
    }

    private void InitialiseEnvironment(int currentLevel)
    {
        // disable all
        foreach (GameObject environment in environmentObjects)
        {
            environment.SetActive(false);
        }

        // The level maps onto the ring by modulo: with 4 pieces, level 6 starts on piece 2.
        currentEnvironmentIndex = currentLevel % TotalEnvironments;

        EnableEnvironment(currentEnvironmentIndex,0);
        EnableEnvironment(currentEnvironmentIndex + 1,1);
    }

    private void EnableEnvironment(int enableIndex, int spacingOffset)
    {
        // Wrapping here lets callers pass currentEnvironmentIndex + 1 or + 2 at the end of the
        // ring. With 4 pieces, index 5 becomes piece 1.
        int actualIndex = enableIndex % TotalEnvironments;
        environmentObjects[actualIndex].SetActive(true);
        environmentObjects[actualIndex].transform.localPosition = Vector3.zero + Vector3.forward * landscapeSpacing * spacingOffset;
    }

    public void MoveEnvironment()
    {
        EnableEnvironment(currentEnvironmentIndex + 2,2); // 2 = number of environments "now"
        enemyControl.Reset();
        inTransitionMode = true;
    }

    private void Update()
    {
        if (inTransitionMode)
        {
            int environmentIndex = currentEnvironmentIndex;
            bool allAtTarget = true;
            for (int i = 0; i < 3; i++)
            {
                // The targets are -1, 0 and +1 spacings, so each piece moves back exactly one
                // spacing from its 0, 1 or 2 placement.
                Vector3 target = new Vector3(0f, 0f, (i-1) * landscapeSpacing);
                environmentObjects[environmentIndex].transform.localPosition = Vector3.MoveTowards(environmentObjects[environmentIndex].transform.localPosition, target, moveSpeed * Time.deltaTime);
                if (allAtTarget && environmentObjects[environmentIndex].transform.localPosition != target)
                {
                    allAtTarget = false;
                }
                environmentIndex++;
                environmentIndex %= TotalEnvironments;
            }

            // Only after all three pieces reach their targets is the piece behind hidden and the
            // index advanced. This makes the next piece the one at position 0.
            if (allAtTarget)
            {
                inTransitionMode = false;
                environmentObjects[currentEnvironmentIndex].SetActive(false);
                currentEnvironmentIndex++;
                currentEnvironmentIndex %= TotalEnvironments;
            }
        }
    }
}
