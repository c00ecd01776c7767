/*
 * Fades a CanvasGroup between hidden and fully shown. Display sets the target alpha and can snap
 * straight to it. Update steps the alpha toward the target each frame and raises OnFadeComplete
 * with the target once it is reached.
 */
using System;
using UnityEngine;

public class DisplayCanvasGroup : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private float fadeSpeed = 1;

    private float currentAlpha;
    private float alphaTarget;

    public event Action <float> OnFadeComplete;

    private void UpdateAlpha ()
    {
        canvasGroup.alpha = currentAlpha;
    }

    public void Display (bool display, bool instant = false)
    {
        alphaTarget = display ? 1 : 0;

        if (instant)
        {
            // An instant change makes both values equal, so Update never raises OnFadeComplete for
            // it.
            currentAlpha = alphaTarget;
            UpdateAlpha ();
        }

        canvasGroup.interactable = display;
        canvasGroup.blocksRaycasts = display;
    }

    public void Toggle ()
    {
        Display (Mathf.Approximately (alphaTarget, 0), false);
    }

    private void Update ()
    {
        if (!Mathf.Approximately (currentAlpha, alphaTarget))
        {
            // Uses unscaled time, so alpha moves fadeSpeed per second even when the game's time
            // scale is slowed or zero.
            currentAlpha = Mathf.MoveTowards (currentAlpha, alphaTarget, Time.unscaledDeltaTime * fadeSpeed);
            UpdateAlpha ();
            if (Mathf.Approximately (currentAlpha, alphaTarget))
            {
                OnFadeComplete?.Invoke (alphaTarget);
            }
        }
    }
}
