/*
 * Shows headshot feedback by taking a free element from a fixed pool filled in the inspector,
 * projecting the hit point to screen space and handing the element a destination picked by the
 * chain count. CancelAllFeedback stops every pooled element.
 */
using UnityEngine;

public class GameFeedbackUiController : MonoBehaviour
{
    [SerializeField]
    private int cacheCountHeadshot = 20;
    [SerializeField]
    private Vector3 headshotWorldOffset = Vector3.up;
    [SerializeField]
    private HeadshotFeedbackUiElement[] cachedHeadshotElements;
    [SerializeField]
    private RectTransform[] chainedHeadshotDestinations;

    public void PlayHeadshotFeedback(Camera worldCamera, Vector3 worldPosition, int chainedHeadshots)
    {
        // Wraps the chain count onto the destinations: with 5 chained headshots and 3
        // destinations, 5 % 3 gives index 2.
        var chainedHeadshotIndex = chainedHeadshots % chainedHeadshotDestinations.Length;

        if (chainedHeadshotIndex >= chainedHeadshotDestinations.Length)
        {
            return;
        }

        HeadshotFeedbackUiElement feedbackElement = null;

        // Takes the first element that reports IsAvailable. When every element is busy, nothing
        // plays and the feedback is dropped.
        for (var i = 0; i < cachedHeadshotElements.Length; i++)
        {
            if (cachedHeadshotElements[i].IsAvailable)
            {
                feedbackElement = cachedHeadshotElements[i];

                break;
            }
        }

        if (feedbackElement != null)
        {
            var screenPosition = worldCamera.WorldToScreenPoint(worldPosition + feedbackElement.WorldOffset);

            feedbackElement.Play(screenPosition, chainedHeadshots, chainedHeadshotDestinations[chainedHeadshotIndex], chainedHeadshotIndex);
        }
    }

    public void CancelAllFeedback()
    {
        for (var i = 0; i < cachedHeadshotElements.Length; i++)
        {
            cachedHeadshotElements[i].Stop();
        }
    }
}
