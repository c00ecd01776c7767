/*
 * Displays the ammo clip for one gun type. It shows or hides the clip through its canvas group,
 * plays a single bullet's animation by index, and passes reload progress on to the reload element.
 */
using UnityEngine;

public class GunClipUi : MonoBehaviour
{
    [SerializeField]
    private Gun.GunType gunType;
    [SerializeField]
    private CanvasGroup canvasGroup;
    [SerializeField]
    private Animation[] bulletAnimations;
    [SerializeField]
    private GunClipUiReload gunClipUiReload;

    public Gun.GunType GunType
    {
        get
        {
            return gunType;
        }
    }

    private void Awake()
    {
        Display(false);
    }

    public void Display(bool display)
    {
        // Alpha, interactable and blocksRaycasts change together, so a hidden clip neither shows
        // nor catches input.
        canvasGroup.alpha = display ? 1 : 0;
        canvasGroup.interactable = display;
        canvasGroup.blocksRaycasts = display;
    }

    public void PlayBulletAnimation(int index)
    {
        bulletAnimations[index].Play();
    }

    public void SetReloadedFraction(float reloadedFraction)
    {
        gunClipUiReload.SetReloadedFraction(reloadedFraction);
    }

    public void ReloadComplete(bool fullReload)
    {
        gunClipUiReload.ReloadComplete();

        if(fullReload)
        {
            // A full reload samples every bullet animation at time 0, which returns all bullets to
            // their first-frame pose.
            foreach(var animation in bulletAnimations)
            {
                var animState = animation[animation.clip.name];

                AnimationHelper.SampleAnimation(animation, animState, 0.0f, true);
            }
        }
    }
}
