/*
 * Level complete panel that is hidden on Awake and filled in with the level stats when Display is
 * called.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelCompleteUi : MonoBehaviour
{
    [SerializeField]
    private DisplayCanvasGroup displayCanvasGroup = null;
    [SerializeField]
    private Text levelText = null;
    [SerializeField]
    private Text textEnemiesKilled = null;
    [SerializeField]
    private Text textHeadshots = null;
    [SerializeField]
    private Text textAccuracy = null;
    [SerializeField]
    private string accuracySuffix = "Accuracy";

	private void Awake()
    {
        displayCanvasGroup.Display(false, true);
    }

    public void Display(int level, int enemiesKilled, int headshots, int accuracyPercentage)
    {
        // Shows the panel before setting the texts; Hide only hides it, so the last values remain
        // until the next Display.
        displayCanvasGroup.Display(true);

        levelText.text = level.ToString();
        textEnemiesKilled.text = enemiesKilled.ToString();
        textHeadshots.text = headshots.ToString();
        // Example: 87 with the default suffix gives "87% Accuracy".
        textAccuracy.text = accuracyPercentage.ToString() + "% " + accuracySuffix;
    }

    public void Hide()
    {
        displayCanvasGroup.Display(false);
    }
}
