/*
 * Insets its own RectTransform from the top and bottom by the screen's unsafe margins, converted
 * from pixels into the rect's units. It also sizes the optional top and bottom RectTransforms to
 * the same heights. In a marketing build, the margins instead letterbox a 2:3 width-to-height area
 * centred vertically.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Utility class for keeping a RectTransform within the safe area of a mobile device.
/// </summary>
public class SafeArea : MonoBehaviour
{
    public bool marketingBuild;
    public RectTransform topSafeArea;
    public RectTransform bottomSafeArea;

    void Start()
    {
        RectTransform parent = GetComponent<RectTransform>();

        float screenTop = 0;
        float screenBottom = 0;
        if (!marketingBuild)
        {
            screenTop = Screen.height - Screen.safeArea.yMax;
            screenBottom = Screen.safeArea.yMin;
        }
        else
        {
            // Example: 1080 wide gives 1620 tall, so a 2160-high screen gets margins of 270 each,
            // and a shorter screen clamps to 0.
            float safeGameHeight = Screen.width / 2f * 3f;
            screenTop = (Screen.height - safeGameHeight) * 0.5f;
            if (screenTop < 0)
                screenTop = 0;
            screenBottom = screenTop;
        }
        // Height is read once before the offsets change it, so both margins scale by the same
        // factor; 100 px of a 2000 px screen on a 1000-unit rect gives 50.
        float parentHeight = parent.rect.height;
        float top = screenTop / Screen.height * parentHeight;
        parent.offsetMax = new Vector2(parent.offsetMax.x, -top);
        if (topSafeArea)
            topSafeArea.sizeDelta = new Vector2(topSafeArea.sizeDelta.x, top);
        float bottom = screenBottom / Screen.height * parentHeight;
        parent.offsetMin = new Vector2(parent.offsetMin.x, bottom);
        if (bottomSafeArea)
            bottomSafeArea.sizeDelta = new Vector2(bottomSafeArea.sizeDelta.x, bottom);
    }
}
