/*
 * Scales swarm ambience with the number of active zombies by keeping one audio source playing per
 * zombiesPerAudioSource zombies, rounded up; blockSounds turns the update off.
 */
using UnityEngine;

public class ZombieSwarmSoundController : MonoBehaviour
{
    [SerializeField]
    private AudioSource[] audioSources = null;

    [SerializeField]
    private int zombiesPerAudioSource = 5;

    [SerializeField]
    private bool blockSounds = false;

    public void OnTotalActiveZombiesChanged(int totalActiveZombies)
    {
        if (blockSounds)
        {
            return;
        }

        int requiredNumFirstSources = 0;

        if (totalActiveZombies > 0)
        {
            requiredNumFirstSources = Mathf.CeilToInt((float) totalActiveZombies / (float) zombiesPerAudioSource);
        }

        // When fewer sources are needed than exist, all are paused, then the first N are started
        // in random order. Each retry draws from indices below N until an idle one is found; 7
        // zombies at 5 per source plays the first 2.
        if (requiredNumFirstSources < audioSources.Length)
        {
            for (int i = 0; i < audioSources.Length; ++i)
            {
                audioSources[i].Pause();
            }

            for (int i = 0; i < requiredNumFirstSources; ++i)
            {
                bool foundRandomSource = false;

                while (!foundRandomSource)
                {
                    int randomSourceIdx = UnityEngine.Random.Range(0, requiredNumFirstSources);

                    if (!audioSources[randomSourceIdx].isPlaying)
                    {
                        audioSources[randomSourceIdx].Play();
                        foundRandomSource = true;
                    }
                }
            }
        }
        else
        {
            // When there are enough zombies for every source, any source not already playing is
            // started, leaving playing ones uninterrupted.
            for (int i = 0; i < audioSources.Length; ++i)
            {
                if (!audioSources[i].isPlaying)
                {
                    audioSources[i].Play();
                }
            }
        }
    }
}
