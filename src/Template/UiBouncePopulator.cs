/*
 * Plays bounce animation clips on a UI element from a data node's animation value. Setup adds an
 * Animation component and loads one clip per enum value from Resources. Refresh starts the mapped
 * clip when the value changes, stops playback when it is unassigned, and tells the node once a
 * started clip has stopped. Disable and enable remember whether a clip was playing so it can
 * resume.
 */
using DallaVo;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Template
{
    public class UiBouncePopulator : DallaVo.Ui.UiPopulator
    {
        private Animation animationBehaviour;

        [SerializeField]
		[ExtendedSerialisationBehaviour.NullPrefabSerialisation]
        protected UiDataStorageNodeBounce bounceData;
        private UiDataStorageNodeBounce.Animation? currentAnimation;

        public override DallaVo.Ui.UiDataStorageNode Node => bounceData;
        
        private Dictionary<UiDataStorageNodeBounce.Animation, AnimationClip> animationMap;

        public override void Awake()
        {
            base.Awake();

            animationMap = new Dictionary<UiDataStorageNodeBounce.Animation, AnimationClip>();
        }
        
        public override void Register(DallaVo.Ui.UiDataStorageNode node)
        {
            bounceData = (UiDataStorageNodeBounce)node;
        }

        private void StopAnimation()
        {
            // Rewinds and samples before stopping so the element returns to the clip's first-frame
            // pose instead of freezing mid-bounce.
            if (animationBehaviour.isPlaying)
            {
                animationBehaviour.Rewind();
                animationBehaviour.Sample();
                animationBehaviour.Stop();
            }
        }
        
        private void StartAnimation(AnimationClip clip)
        {
            if (clip == null)
            {
                StopAnimation();
                return;
            }
            
            animationBehaviour.clip = clip;
            animationBehaviour.Play();

            startedPlaying = true;
        }

        protected override void OnEnable()
        {
            if (wasPlaying)
            {
                animationBehaviour.Play();
            }
            
            base.OnEnable();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Checked for null because disable can run before Setup has added the component.
            wasPlaying = animationBehaviour != null && animationBehaviour.isPlaying;
        }


        protected override void Refresh()
        {
            var animation = bounceData.animation;
            if (animation.Assigned)
            {
                var newAnimation = animation.Value;
                if (currentAnimation != newAnimation)
                {
                    currentAnimation = newAnimation;
                    
                    // The clip may be null if its resource was missing; StartAnimation then stops
                    // playback instead of playing.
                    var clip = animationMap[currentAnimation.Value];
                    StartAnimation(clip);
                }
            }
            else
            {
                currentAnimation = null;
                StopAnimation();
            }

            // OnFinished fires once per start, on the first Refresh that sees the clip stopped, so
            // it depends on Refresh being called repeatedly.
            if (startedPlaying)
            {
                if (!animationBehaviour.isPlaying)
                {
                    startedPlaying = false;

                    bounceData.OnFinished();
                }
            }
        }
        
        private bool startedPlaying;
        private bool wasPlaying;

        /// <summary>
        /// Returns false without a node, leaving the animation component unset.
        /// </summary>
        protected override bool Setup()
        {
            if (bounceData != null)
            {
                animationBehaviour = gameObject.AddComponent<Animation>();
                animationBehaviour.playAutomatically = false;

                foreach (UiDataStorageNodeBounce.Animation enumValue in Enum.GetValues(typeof(UiDataStorageNodeBounce.Animation)))
                {
                    // The resource name is the enum value's name in lower case after the prefix;
                    // missing clips are stored as null so later lookups do not throw.
                    var name = "animation_bounce_" + enumValue.ToString().ToLower();

                    var clip = Resources.Load<AnimationClip>("Animation/" + name);
                    if (clip != null)
                    {
                        animationBehaviour.AddClip(clip, name);
                    }

                    animationMap.Add(enumValue, clip);
                }
                
                return true;
            }

            return false;
        }
    }
}
