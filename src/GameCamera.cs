/*
 * Moves a camera toward one of several named viewpoints. Each viewpoint is given by a transform, a
 * reference camera for orthographic size, a speed and an update style. TransitionCamera picks the
 * entry and restarts the timer. Update then blends position, rotation and orthographic size each
 * frame using unscaled time, so it runs even at a time scale of zero, and raises
 * OnTransitionComplete once all three reach the target. SnapToTransition jumps position and
 * rotation at once but still lets size blend and the event fire.
 */
using System;
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public enum CameraTransition
    {
        Default = 0,
        Flame
    }

    public enum TransitionType
    {
        NonLinear,
        Linear,
    }

    [Serializable]
    public struct GameCameraTranstionInfo
    {
        public CameraTransition cameraTransition;
        public Camera cameraComponent;
        public Transform cameraTransform;
        public float transitionSpeed;
        public TransitionType transitionUpdateType;
    }

    [SerializeField]
    private Camera cam = null;

    [SerializeField]
    private GameCameraTranstionInfo[] gameCameraTransitionInfos = default;

    public GameCameraTranstionInfo CurrentTransitionInfo { get; private set; }

    private bool isTransitioning;
    private float transitionTimer;

    public event Action<CameraTransition> OnTransitionComplete;

    private void Start()
    {
        // Default camera transition
        TransitionCamera(CameraTransition.Default);
    }

    public void TransitionCamera(CameraTransition cameraTransition)
    {
        CurrentTransitionInfo = GetCameraTransitionInfo(cameraTransition);

        isTransitioning = true;

        transitionTimer = 0f;
    }

    public GameCameraTranstionInfo GetCameraTransitionInfo(CameraTransition cameraTransition)
    {
        foreach(GameCameraTranstionInfo transitionInfo in gameCameraTransitionInfos)
        {
            if(transitionInfo.cameraTransition == cameraTransition)
            {
                return transitionInfo;
            }
        }

        // An unknown transition falls back to the first configured entry; an empty array throws
        // here.
        return gameCameraTransitionInfos[0];
    }

    public void SnapToTransition(CameraTransition cameraTransition)
    {
        TransitionCamera(cameraTransition);

        // The camera is still marked as transitioning, so orthographic size keeps blending and
        // completion is reported from a later Update.
        cam.transform.position = CurrentTransitionInfo.cameraTransform.position;
        cam.transform.rotation = CurrentTransitionInfo.cameraTransform.rotation;
    }

    private void Update()
    {
        if (isTransitioning)
        {
            float transitionSpeedThisFrame = 0f;

            switch (CurrentTransitionInfo.transitionUpdateType)
            {
                case TransitionType.NonLinear:
                {
                    // NonLinear closes a fixed fraction of the remaining gap each frame: speed 5
                    // at 0.02 s closes 10%, so motion slows as it nears the target.
                    transitionSpeedThisFrame = CurrentTransitionInfo.transitionSpeed * Time.unscaledDeltaTime;
                    break;
                }
                case TransitionType.Linear:
                {
                    // Linear accumulates a timer and uses it as the blend fraction from the
                    // current pose; once it reaches 1, Lerp and Slerp land exactly on the target,
                    // so speed 2 finishes in half a second.
                    transitionTimer += Time.unscaledDeltaTime * CurrentTransitionInfo.transitionSpeed;

                    transitionSpeedThisFrame = transitionTimer;
                    break;
                }
            }

            cam.transform.position = Vector3.Lerp(cam.transform.position, CurrentTransitionInfo.cameraTransform.position, transitionSpeedThisFrame);
            cam.transform.rotation = Quaternion.Slerp(cam.transform.rotation, CurrentTransitionInfo.cameraTransform.rotation, transitionSpeedThisFrame);

            // Only the reference camera's orthographicSize is read here.
            cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, CurrentTransitionInfo.cameraComponent.orthographicSize, transitionSpeedThisFrame);


            // Checks cascade: rotation is tested only once position is done, and size only once
            // both are. For NonLinear each check uses a 0.0001 tolerance, since that approach only
            // nears the target.
            bool hasCompletedPosition = false;

            switch (CurrentTransitionInfo.transitionUpdateType)
            {
                case TransitionType.NonLinear:
                {
                    hasCompletedPosition = (cam.transform.position - CurrentTransitionInfo.cameraTransform.position).magnitude < 0.0001f;
                    break;
                }
                case TransitionType.Linear:
                {
                    hasCompletedPosition = (transitionTimer >= 1f);
                    break;
                }
            }

            bool hasCompletedRotation = false;
            if (hasCompletedPosition)
            {
                switch (CurrentTransitionInfo.transitionUpdateType)
                {
                    case TransitionType.NonLinear:
                    {
                        hasCompletedRotation = Quaternion.Angle(cam.transform.rotation, CurrentTransitionInfo.cameraTransform.rotation) < 0.0001f;
                        break;
                    }
                    case TransitionType.Linear:
                    {
                        hasCompletedRotation = (transitionTimer >= 1f);
                        break;
                    }
                }
            }

            bool hasCompletedView = false;
            if (hasCompletedPosition && hasCompletedRotation)
            {
                switch (CurrentTransitionInfo.transitionUpdateType)
                {
                    case TransitionType.NonLinear:
                    {
                        hasCompletedView = Mathf.Abs(cam.orthographicSize - CurrentTransitionInfo.cameraComponent.orthographicSize) < 0.0001f;
                        break;
                    }
                    case TransitionType.Linear:
                    {
                        hasCompletedView = (transitionTimer >= 1f);
                        break;
                    }
                }
            }

            if(hasCompletedPosition && hasCompletedRotation && hasCompletedView)
            {
                OnTransitionComplete?.Invoke(CurrentTransitionInfo.cameraTransition);

                isTransitioning = false;
            }
        }
    }
}
