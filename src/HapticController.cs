/*
 * Plays a timed sequence of haptic impulses, optionally on a loop. Play rewinds to the first
 * keyframe. Each Update adds frame time until the current keyframe's delay has passed, fires its
 * impact and moves on. Stop and Awake park the index past the end, which IsStopped reports.
 */
using UnityEngine;

public class HapticController : MonoBehaviour
{
    [System.Serializable]
    class HapticKeyframe
    {
        /// <summary>
        /// Seconds to wait after the previous impact, or after Play for the first keyframe, before
        /// firing this one.
        /// </summary>
        public float delayFromPreviousKeyframe;
        public DallaVo.HapticFeedback.ImpactStyle impact;
    }

    [SerializeField] private HapticKeyframe[] keyframes;
    [SerializeField] private bool loop;
    private int currentKeyframe;
    private float currentFrameTimer;

    /// <summary>
    /// True once the index passes the last keyframe: stopped, or finished.
    /// </summary>
    public bool IsStopped { get { return (currentKeyframe >= keyframes.Length); } }

    private void Awake()
    {
        Stop();
    }

    public void Play()
    {
        currentKeyframe = 0;
        currentFrameTimer = 0.0f;
    }
    public void Stop()
    {
        currentKeyframe = keyframes.Length;
    }

    private void Update()
    {
        if (currentKeyframe < keyframes.Length)
        {
            currentFrameTimer += Time.deltaTime;

            if (currentFrameTimer >= keyframes[currentKeyframe].delayFromPreviousKeyframe)
            {
                DallaVo.HapticFeedback.ImpactVibrate(keyframes[currentKeyframe].impact);
                currentFrameTimer = 0.0f;

                currentKeyframe++;
            }

            // With looping on, the index wraps to the first keyframe right after the last one
            // fires, so the sequence repeats until Stop is called.
            if (loop)
            {
                if (IsStopped)
                {
                    currentKeyframe = 0;
                }
            }
        }
    }
}
