// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener. Nothing is heard; play state and time
// are kept.
// Settings are serialized fields ([field: SerializeField] on properties), so Instantiate copies them as Unity does.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Seconds.
        /// </summary>
        public float length { get; private set; }

        /// <summary>
        /// A silent clip of lengthSamples samples at frequency samples per second.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    /// <summary>
    /// Plays its clip until the clip's length has passed (forever when looping); time runs at the pitch.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        private bool playing;
        private bool paused;
        /// <summary>
        /// Seconds into the clip.
        /// </summary>
        private float time;

        [field: SerializeField]
        public AudioClip clip { get; set; }

        [field: SerializeField]
        public float volume { get; set; } = 1;

        [field: SerializeField]
        public float pitch { get; set; } = 1;

        [field: SerializeField]
        public bool loop { get; set; }

        public bool isPlaying => playing && !paused;

        /// <summary>
        /// Starts the clip from the beginning.
        /// </summary>
        public void Play()
        {
            playing = true;
            paused = false;
            time = 0;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            paused = true;
        }

        internal override void EngineUpdate()
        {
            if (!isPlaying || loop)
            {
                return;
            }

            time += Time.unscaledDeltaTime * Math.Abs(pitch);
            if (time >= (clip != null ? clip.length : 0f))
            {
                Stop();
            }
        }
    }

    public sealed class AudioListener : Behaviour
    {
        /// <summary>
        /// Master volume, 0..1.
        /// </summary>
        public static float volume { get; set; } = 1;
    }
}
