/*
 * Routes clip display calls to the one GunClipUi whose GunType matches the selected gun.
 * SetSelectedGun must run before the other methods for them to reach any clip UI. Until then, or
 * when no entry matches, Display only hides every clip UI and the remaining calls return without
 * doing anything.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GunClipUiController : MonoBehaviour
{
    [SerializeField] private GunClipUi[] gunClipUis = null;

    GunClipUi selectedGunClipUi;

    public void SetSelectedGun(Gun.GunType gunType)
    {
        // FirstOrDefault leaves this null when no clip UI matches the gun type; each method below
        // allows for that.
        selectedGunClipUi = gunClipUis.FirstOrDefault(item => item.GunType == gunType);
    }

    public void Display(bool display)
    {
        // Hides all clip UIs first, so at most the selected one is shown even after the selection
        // changes.
        foreach (GunClipUi gunClipUi in gunClipUis)
        {
            gunClipUi.Display(false);
        }

        if (selectedGunClipUi != null)
        {
            selectedGunClipUi.Display(display);
        }
    }

    public void PlayBulletAnimation(int index)
    {
        if (selectedGunClipUi == null)
            return;
        selectedGunClipUi.PlayBulletAnimation(index);
    }

    public void SetReloadedFraction(float reloadedFraction)
    {
        if (selectedGunClipUi == null)
            return;
        selectedGunClipUi.SetReloadedFraction(reloadedFraction);
    }

    public void ReloadComplete(bool fullReload)
    {
        if (selectedGunClipUi == null)
            return;
        selectedGunClipUi.ReloadComplete(fullReload);
    }
}
