/*
 * Widens the camera's field of view once at start by the ratio of reference to current aspect,
 * only when the screen is narrower; a 16:9 reference on 4:3 turns 60 degrees into 80.
 */
using UnityEngine;

public class CameraAspectFov : MonoBehaviour
{
    [SerializeField]
    private Camera cachedCamera = null;

    [SerializeField]
    private Vector2 referenceAspectRatio = default;

    void Start()
    {
        float refAspect = referenceAspectRatio.x / referenceAspectRatio.y;
        float currentAspect = cachedCamera.aspect;
        float fovMultiplier = refAspect / currentAspect;

        if (fovMultiplier > 1)
        {
            cachedCamera.fieldOfView *= fovMultiplier;
        }
    }
}
