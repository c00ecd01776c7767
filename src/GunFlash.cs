/*
 * Plays a one-shot fade of a canvas group's alpha along an animation curve each time Flash is
 * called. The timer starts at the curve's last key time, so nothing plays at start. Flash rewinds
 * the timer to zero, and Update evaluates the curve until the end, then zeroes the alpha and turns
 * off interaction and raycast blocking once.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunFlash : MonoBehaviour
{
    [SerializeField] private AnimationCurve animationCurve;
    [SerializeField] private CanvasGroup canvasGroup;

    float timer;

    private float AnimationTime
    {
        get
        {
            return animationCurve[animationCurve.length - 1].time;
        }
    }

    private void Start()
    {
        timer = AnimationTime;
    }

    private void Update()
    {
        if (timer < AnimationTime)
        {
            timer += Time.deltaTime;
            canvasGroup.alpha = animationCurve.Evaluate(timer);
        }
        else
        {
            if (canvasGroup.interactable)
            {
                canvasGroup.interactable = false;
                canvasGroup.alpha = 0f;
                canvasGroup.blocksRaycasts = false;
            }
        }
    }

    public void Flash()
    {
        timer = 0.0f;
    }
}
