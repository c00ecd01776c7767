/*
 * Sets the camera's field of view once at start from where the screen's aspect falls between a
 * base and a maximum ratio, mapped onto fovRange.
 */
using UnityEngine;

public class CameraFov : MonoBehaviour
{
    [SerializeField]
    private Camera camera = null;

    [SerializeField]
    private Vector2 fovRange = default; // X = minFov, Y = maxFov

    [SerializeField]
    private Vector2 baseAspectRatio = default;

    [SerializeField]
    private Vector2 maxAspectRatio = default;

    void Start()
    {
        float currentAspect = (float) Screen.width / (float) Screen.height;
        float minRatio = baseAspectRatio.x / baseAspectRatio.y;
        float maxRatio = maxAspectRatio.x / maxAspectRatio.y;

        // InverseLerp clamps to 0..1; base 16:9, max 21:9 and a 2.0 screen give 0.4, so a 60 to 70
        // range yields 64.
        float lerpVal = Mathf.InverseLerp(minRatio, maxRatio, currentAspect);

        camera.fieldOfView = Mathf.Lerp(fovRange.x, fovRange.y, lerpVal);
    }
}
