/*
 * Slides the reloading elements horizontally by sampling an enter or exit curve for the local x
 * each frame. Display picks the curve and restarts the timer from zero. With instant, it jumps to
 * the curve's last key so the end position applies at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReloadingUi : MonoBehaviour
{
	[SerializeField] private RectTransform elementsRectTransform = null;
	[SerializeField] private AnimationCurve enterAnimationCurve = null;
	[SerializeField] private AnimationCurve exitAnimationCurve = null;


	AnimationCurve currentAnimationCurve;
	float AnimationTime
	{
		get
		{
			// Time of the curve's last key, which is where the animation ends.
			return currentAnimationCurve[currentAnimationCurve.length - 1].time;
		}
	}

	private float timer;

	private void Awake()
	{
		Display(false, true);
	}

	private void UpdatePosition()
	{
		elementsRectTransform.localPosition = new Vector3(currentAnimationCurve.Evaluate(timer), elementsRectTransform.localPosition.y, elementsRectTransform.localPosition.z);
	}

	public void Display(bool display, bool instant = false)
	{
		if (display)
			currentAnimationCurve = enterAnimationCurve;
		else
			currentAnimationCurve = exitAnimationCurve;

		if (instant)
		{
			timer = AnimationTime;
			UpdatePosition();
		}
		else
		{
			timer = 0;
		}
	}

	private void Update()
	{
		// The timer keeps growing past the end, and Evaluate then follows the curve's post-wrap
		// mode.
		timer += Time.deltaTime;
		UpdatePosition();
	}
}
