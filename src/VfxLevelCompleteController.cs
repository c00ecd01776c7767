/*
 * Replays the effect by toggling its GameObject off then on.
 */
using UnityEngine;

public class VfxLevelCompleteController : VfxController
{
    protected override void PlayVfx()
    {
        gameObject.SetActive(false);
        gameObject.SetActive(true);
    }
}
