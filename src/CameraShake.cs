/*
 * Shakes a transform around the local position it had when Activate(true) was called, and puts it
 * back on Activate(false). Each axis follows its own sine wave of Time.time with its own phase
 * offset and magnitude, so the axes can move out of step.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    [SerializeField]
    private float speed = 1f;

    [SerializeField]
    private Vector3 coordinateMagnitudes;

    private bool isActivated;
    private Vector3 localPositionOnActivate;

    [SerializeField]
    private Vector3 coordinateTimeOffsets;

    public void Activate(bool activate)
    {
        // A repeated call changes nothing, so the rest position is only recorded from rest.
        if(activate == isActivated)
        {
            return;
        }

        isActivated = activate;

        if(activate)
        {
            localPositionOnActivate = transform.localPosition;
        }
        else
        {
            transform.localPosition = localPositionOnActivate;
        }
    }

    private void Update()
    {
        if(isActivated)
        {
            Vector3 shakeCoordinates = new Vector3(
                Mathf.Sin(Time.time * speed + coordinateTimeOffsets.x) * coordinateMagnitudes.x,
                Mathf.Sin(Time.time * speed + coordinateTimeOffsets.y) * coordinateMagnitudes.y,
                Mathf.Sin(Time.time * speed + coordinateTimeOffsets.z) * coordinateMagnitudes.z);

            // The offset is set absolutely, not added per frame, so the shake never drifts from
            // the recorded rest point.
            transform.localPosition = localPositionOnActivate + shakeCoordinates;
        }
    }
}
