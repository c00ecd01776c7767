/*
 * Pooled headshot marker that counts as available while its GameObject is inactive. Play places it
 * at a screen position, activates it, starts its Animation and picks a sprite. Each frame it lerps
 * toward the target RectTransform by moveTimerValue, which this class only resets to zero, so it
 * stays put unless that value is raised from outside. When the Animation stops playing, the
 * element deactivates itself and is free again.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeadshotFeedbackUiElement : MonoBehaviour
{
    [SerializeField]
    private Animation cachedAnimation = null;
    [SerializeField]
    private DisplayCanvasGroup displayCanvasGroup = null;
    [SerializeField]
    private RectTransform cachedRectTransform = null;
    [SerializeField]
    private Image imageComponent = null;
    [SerializeField]
    private Sprite[] imageComponentSprites = null;
    [HideInInspector] public float moveTimerValue;

    [SerializeField]
    private Vector3 worldOffset;
    public Vector3 WorldOffset { get { return worldOffset; } }
    private RectTransform targetRectTransform;

    public bool IsAvailable
    {
        get
        {
            return !gameObject.activeSelf;
        }
    }

    [SerializeField]
    private string playTriggerName = "play";
    [SerializeField]
    private float roughAnimationDuration = 1f;

    private void Awake()
    {
        MakeActive(false);
    }

	public void Play(Vector3 screenPosition, int totalHeadshots, RectTransform targetRectTransform, int spriteIndex)
    {
        // An element that is already showing ignores the request rather than restarting.
        if (!IsAvailable)
            return;
        
        moveTimerValue = 0f;

        cachedRectTransform.position = screenPosition;

        this.targetRectTransform = targetRectTransform;

        MakeActive(true);
        cachedAnimation.Play();
        displayCanvasGroup.Display(true);


        // spriteIndex must be a valid index into imageComponentSprites.
        imageComponent.sprite = imageComponentSprites[spriteIndex];
    }

    private void Update()
    {
        
        // Example: with moveTimerValue 0 the position stays, and at 0.5 it closes half the
        // remaining gap each frame.
        cachedRectTransform.position = Vector3.Lerp(cachedRectTransform.position, targetRectTransform.position, moveTimerValue);

        if (cachedAnimation.isPlaying)
            return;

        MakeActive(false);
    }

    public void Stop()
    {
        MakeActive(false);
    }

    private void MakeActive(bool active)
    {
        gameObject.SetActive(active);
        // The canvas group is hidden on every call, so Play shows it again only after activating.
        displayCanvasGroup.Display(false);
        if (!active)
            cachedAnimation.Stop();
    }
}
