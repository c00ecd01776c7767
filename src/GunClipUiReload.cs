/*
 * Shows reload progress by shrinking an overlay's vertical scale as the reloaded fraction grows,
 * and hides the image once reloading completes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GunClipUiReload : MonoBehaviour
{
    [SerializeField]
    private RectTransform reloadOverlay;
    [SerializeField]
    private Image image;
    private void Awake()
    {
        SetReloadedFraction(1);
    }

    public void ReloadComplete()
    {
        image.enabled = false;
    }

    public void SetReloadedFraction(float reloadedFraction)
    {
        image.enabled = true;
        // Example: 0.25 reloaded gives a scale of 0.75, and Awake's call with 1 collapses the
        // overlay to zero.
        float scaleY = 1 - reloadedFraction;
        reloadOverlay.transform.localScale = new Vector3(reloadOverlay.transform.localScale.x, scaleY, reloadOverlay.transform.localScale.z);
    }
}
