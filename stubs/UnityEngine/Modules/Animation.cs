// Stand-in for the Unity engine: Animator (records triggers and states), legacy Animation with AnimationState, and
// AnimationClip. Clips have a length only; nothing is posed.
// Settings are serialized fields ([field: SerializeField] on properties), so Instantiate copies them as Unity does.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps what it was asked to do so the host and tests can read it.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        /// <summary>
        /// Triggers set and not yet reset.
        /// </summary>
        public HashSet<string> Triggers { get; } = new HashSet<string>();

        public string LastState { get; private set; }

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            Triggers.Remove(name);
        }

        public void Play(string stateName)
        {
            LastState = stateName;
        }
    }

    public sealed class AnimationClip : Object
    {
        /// <summary>
        /// Seconds.
        /// </summary>
        public float length;
    }

    public sealed class AnimationState
    {
        private readonly AnimationClip clip;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
        }

        /// <summary>
        /// The name the clip was added under.
        /// </summary>
        public string name { get; }

        public float length => clip.length;

        /// <summary>
        /// Seconds into the clip.
        /// </summary>
        public float time { get; set; }

        public float normalizedTime
        {
            get => length > 0 ? time / length : 0f;
            set => time = value * length;
        }
    }

    /// <summary>
    /// Legacy animation: plays one clip at a time for its length in scaled time.
    /// </summary>
    public sealed class Animation : Behaviour
    {
        [SerializeField]
        private AnimationClip[] clips = new AnimationClip[0];
        [SerializeField]
        private string[] clipNames = new string[0];
        private Dictionary<string, AnimationState> states;
        private AnimationState playing;

        /// <summary>
        /// The clip Play() plays.
        /// </summary>
        [field: SerializeField]
        public AnimationClip clip { get; set; }

        [field: SerializeField]
        public bool playAutomatically { get; set; } = true;

        public bool isPlaying => playing != null;

        /// <summary>
        /// The state of a clip added under that name (the default clip counts as added under its own name); null
        /// for other names.
        /// </summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!States.TryGetValue(name, out AnimationState state) && clip != null && clip.name == name)
                {
                    state = new AnimationState(clip, name);
                    states.Add(name, state);
                }

                return state;
            }
        }

        /// <summary>
        /// Kept in new arrays, so a copy made by Instantiate keeps the clips added before it.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            clips = clips.Append(clip).ToArray();
            clipNames = clipNames.Append(newName).ToArray();
            States[newName] = new AnimationState(clip, newName);
        }

        private Dictionary<string, AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new Dictionary<string, AnimationState>();
                    for (int i = 0; i < clips.Length; i++)
                    {
                        states[clipNames[i]] = new AnimationState(clips[i], clipNames[i]);
                    }
                }

                return states;
            }
        }

        /// <summary>
        /// Plays the default clip. A clip already playing goes on from where it is; others stop.
        /// </summary>
        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }

            if (playing != state)
            {
                Stop();
                playing = state;
            }

            return true;
        }

        /// <summary>
        /// Stops and rewinds every clip.
        /// </summary>
        public void Stop()
        {
            playing = null;
            Rewind();
        }

        public void Rewind()
        {
            foreach (AnimationState state in States.Values)
            {
                state.time = 0;
            }
        }

        /// <summary>
        /// Applies the playing clips at their current time; clips here carry no curves, so there is nothing to pose.
        /// </summary>
        public void Sample()
        {
        }

        /// <summary>
        /// A disabled animation stops.
        /// </summary>
        private void OnDisable()
        {
            Stop();
        }

        internal override void EngineUpdate()
        {
            if (playing == null)
            {
                return;
            }

            playing.time += Time.deltaTime;
            if (playing.time >= playing.length)
            {
                // A finished clip stops and rewinds.
                playing.time = 0;
                playing = null;
            }
        }
    }
}
