using UnityEngine;
using UnityEngine.UI;

public class MarketingUiController : MonoBehaviour
{
    [SerializeField]
    private bool marketingBuild = false;
    [SerializeField]
    private RectTransform gunClipAndHeadshotDisplayTransform = null;
    [SerializeField]
    private RectTransform levelCompleteTransform = null;
    /// <summary>
    /// Runs on Start in a marketing build. It moves the clip and headshot display down 200 local units at
    /// 75% scale, and the level complete panel down 100 at 90%.
    /// </summary>
    private void Start()
    {
        if (!marketingBuild)
        {
            return;
        }

        gunClipAndHeadshotDisplayTransform.localPosition = new Vector3(gunClipAndHeadshotDisplayTransform.localPosition.x, gunClipAndHeadshotDisplayTransform.localPosition.y - 200, gunClipAndHeadshotDisplayTransform.localPosition.z);
        gunClipAndHeadshotDisplayTransform.localScale *= 0.75f;
        levelCompleteTransform.localPosition = new Vector3(levelCompleteTransform.localPosition.x, levelCompleteTransform.localPosition.y  - 100, levelCompleteTransform.localPosition.z);
        levelCompleteTransform.localScale *= 0.9f;
    }
}
