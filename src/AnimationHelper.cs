/*
 * Poses an object at one moment of a legacy Animation clip: the named state is played, moved to a
 * normalized time and sampled once.
 */
using UnityEngine;

public static class AnimationHelper
{
    public static void SampleAnimation(Animation animation, AnimationState animationState, float normalizedSampleTime, bool stopAnimationAfterSample = true)
    {
        animation.Play(animationState.name);
        animationState.normalizedTime = normalizedSampleTime;
        animation.Sample();

        if (stopAnimationAfterSample)
        {
            animation.Stop();
        }
    }
}
