/*
 * Weapon picker that turns an int button argument into a GunType event, hidden on Awake by zeroing
 * alpha and blocking input.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WeaponSelectUi : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup = null;

    public event Action<Gun.GunType> OnWeaponSelected;
	private void Awake()
	{
		Display(false);
	}

	public void WeaponSelected(int gunType)
    {
        OnWeaponSelected((Gun.GunType)gunType);
    }

    public void Display(bool display)
    {
        canvasGroup.alpha = display ? 1 : 0;
        canvasGroup.blocksRaycasts = display;
        canvasGroup.interactable = display;
    }
}
