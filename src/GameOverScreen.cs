/*
 * Runs the game-over screen. Display activates it, shows the level and starts the display clip.
 * Once that clip ends, Update plays the hide clip, and when the hide clip ends it deactivates the
 * screen. While either clip plays, Update copies shaderWipeValue into the material's _wipe
 * property each frame. OnDisplayComplete fires at the moment the display clip ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOverScreen : MonoBehaviour
{
    [SerializeField]
    private Image screenWipeImage;
    [HideInInspector]
    public float shaderWipeValue;
    [SerializeField]
    private Animation animationComponent;
    [SerializeField]
    private AnimationClip animationClipDisplay;
    [SerializeField]
    private AnimationClip animationClipHide;
    [SerializeField]
    private Text levelText;
    private Material wipeMaterial;

    public event Action OnDisplayComplete;

    private void Awake()
    {
        // Starts inactive, so Update does nothing until Display is called.
        gameObject.SetActive(false);
    }

    public void Display(int currentLevel)
    {
        gameObject.SetActive(true);

        animationComponent.clip = animationClipDisplay;

        // Sampling at time 0 puts the clip's first frame in place before Play, so the screen does
        // not show a leftover pose for a frame.
        AnimationHelper.SampleAnimation(animationComponent, animationComponent[animationComponent.clip.name], 0.0f, true);

        animationComponent.Play();

        screenWipeImage.enabled = true;

        // The level is shown one-based, so level 0 reads "1".
        levelText.text = (currentLevel + 1).ToString();

        // A per-screen copy, made at the first display, so setting _wipe leaves the shared material
        // asset unchanged.
        if (wipeMaterial == null)
        {
            wipeMaterial = screenWipeImage.material = Instantiate(screenWipeImage.material);
        }
    }

    private void Update()
    {
        if (animationComponent.isPlaying)
        {
            screenWipeImage.material.SetFloat("_wipe", shaderWipeValue);
        }
        else
        {
            // Instance IDs tell which clip just ended, which decides between starting the hide
            // phase and closing the screen.
            if (animationComponent.clip.GetInstanceID() == animationClipDisplay.GetInstanceID())
            {
                OnDisplayComplete();

                animationComponent.clip = animationClipHide;

                AnimationHelper.SampleAnimation(animationComponent, animationComponent[animationComponent.clip.name], 0.0f, true);

                animationComponent.Stop();
                animationComponent.Play();
            }
            else if (animationComponent.clip.GetInstanceID() == animationClipHide.GetInstanceID())
            {
                gameObject.SetActive(false);

                screenWipeImage.enabled = false;
            }
        }
    }
}
