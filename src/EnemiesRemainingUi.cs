/*
 * Forwards show and hide calls to a DisplayCanvasGroup and writes the remaining-enemy count into a
 * text field.
 */
using TMPro;
using UnityEngine;

public class EnemiesRemainingUi : MonoBehaviour
{
    [SerializeField]
    private DisplayCanvasGroup displayCanvasGroup;
    [SerializeField]
    private TextMeshProUGUI remainingText;

    public void Display(bool display, bool instant)
    {
        displayCanvasGroup.Display(display, instant);
    }

    public void RefreshEnemiesRemaining(int enemiesRemaining)
    {
        remainingText.text = enemiesRemaining.ToString();
    }
}
