/*
 * Shows the gameplay intro and, while it is visible, calls Toggle on its canvas group each time a
 * fade ends, so the intro keeps fading until Hide is called.
 */
using System.Collections;
using UnityEngine;

public class GameplayIntroUi : MonoBehaviour
{
    [SerializeField]
    private float displayBeforeFade = 0.5f;
    [SerializeField]
    private DisplayCanvasGroup displayCanvasGroup;

    private bool setToHidden;

    private void Awake()
    {
        displayCanvasGroup.Display(false, true);

        setToHidden = true;
    }

    public void Display()
    {
        displayCanvasGroup.Display(true, false);

        setToHidden = false;

        displayCanvasGroup.OnFadeComplete += DisplayCanvasGroup_OnFadeComplete;
    }

    public void Hide()
    {
        displayCanvasGroup.Display(false, false);

        displayCanvasGroup.OnFadeComplete -= DisplayCanvasGroup_OnFadeComplete;

        setToHidden = true;
    }

    private void DisplayCanvasGroup_OnFadeComplete(float alpha)
    {
        var delay = displayBeforeFade;

        // A fade that ended fully transparent toggles back with no timed wait. Any other fade
        // holds for displayBeforeFade seconds, for example 0.5, before toggling.
        if (alpha == 0.0f)
        {
            delay = 0.0f;
        }

        StartCoroutine(DelayToggleDisplay(delay));
    }

    private IEnumerator DelayToggleDisplay(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Hide can run during the wait, so this flag stops a late toggle from reappearing the
        // intro.
        if (!setToHidden)
        {
            displayCanvasGroup.Toggle();
        }
    }
}
