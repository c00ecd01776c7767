/*
 * Drives a headshot streak animation through two Animator triggers and shows or hides it through
 * the canvas group's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadshotStreakUi : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup = null;
    [SerializeField]
    private Animator cachedAnimator = null;
    [SerializeField]
    private string triggerHeadshot = null;
    [SerializeField]
    private string triggerReset = null;

    public void ShowHeadshot()
    {
        // Each call clears the opposite trigger, so a pending one cannot fire after the newer
        // request.
        cachedAnimator.ResetTrigger(triggerReset);
        cachedAnimator.SetTrigger(triggerHeadshot);
        canvasGroup.alpha = 1;
    }

    public void ResetStreak()
    {
        cachedAnimator.SetTrigger(triggerReset);
        cachedAnimator.ResetTrigger(triggerHeadshot);
    }

    public void InstantHide()
    {
        canvasGroup.alpha = 0;
    }
}
