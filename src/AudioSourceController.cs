/*
 * Wraps an AudioSource with per-play pitch jitter, random clip choice from a pool and a volume
 * fade run from Update. Awake records the source's starting pitch and volume. Play restores that
 * volume and varies pitch around the stored pitch. FadeOut only sets a target, which Update walks
 * toward each frame.
 */
using UnityEngine;

public class AudioSourceController : MonoBehaviour
{
    [SerializeField]
    private AudioSource audioSource = null;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float pitchVariation = 0.0f;

    private float originalPitch = 0.0f;

    [SerializeField]
    private AudioClip[] clipPool = null;

    [SerializeField]
    private float fadeSpeed = 0f;

    private float originalVolume = 0.0f;

    private float targetVolume = 0.0f;

    private bool fading = false;

    private void Awake()
    {
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }

        originalPitch = audioSource.pitch;

        originalVolume = audioSource.volume;
    }

    public void Play()
    {
        // Restores full volume and ends any fade, in case an earlier FadeOut left the source silent.
        audioSource.volume = originalVolume;
        fading = false;

        if (!Mathf.Approximately(0f, pitchVariation))
        {
            // The offset is applied to the stored pitch, not the current one, so repeated plays
            // don't drift; with variation 0.2 and pitch 1 the result lies between 0.8 and 1.2.
            audioSource.pitch = originalPitch + UnityEngine.Random.Range(-pitchVariation, pitchVariation);
        }

        // With one clip or fewer in the pool, the source's assigned clip is kept.
        if (clipPool.Length > 1)
        {
            int randomIndex = UnityEngine.Random.Range(0, clipPool.Length);
            audioSource.clip = clipPool[randomIndex];
        }

        audioSource.Play();
    }

    public void Stop()
    {
        audioSource.Stop();
    }

    private void Update()
    {
        if (fading)
        {
            // MoveTowards returns the target exactly once it is within one step, so the equality
            // check below ends the fade; with fadeSpeed 2, a fade from 1 to 0 takes half a second.
            audioSource.volume = Mathf.MoveTowards(audioSource.volume, targetVolume, Time.deltaTime * fadeSpeed);

            if (audioSource.volume == targetVolume)
            {
                fading = false;
            }
        }
    }

    public void FadeOut()
    {
        targetVolume = 0f;
        fading = true;
    }
}
