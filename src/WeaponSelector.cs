/*
 * Shows the weapon picker on request. When a weapon is chosen, it hides the picker, stores the
 * choice for CurrentGunSelection and invokes OnWeaponSelectComplete, which must be assigned by
 * then.
 */
using System;
using UnityEngine;

public class WeaponSelector : MonoBehaviour
{
	public Action OnWeaponSelectComplete;
    [SerializeField]private WeaponSelectUi weaponSelectUi = null;

	private Gun.GunType selectedGun;
	public Gun.GunType CurrentGunSelection
	{
		get { return selectedGun; }
	}

	private void Awake()
	{
		weaponSelectUi.OnWeaponSelected += WeaponSelectUi_OnWeaponSelected;
	}

	private void WeaponSelectUi_OnWeaponSelected(Gun.GunType selectedGun)
	{
		weaponSelectUi.Display(false);

		this.selectedGun = selectedGun;

		OnWeaponSelectComplete.Invoke();
	}

	public void HandleWeaponSelect()
	{
		weaponSelectUi.Display(true);
	}



}
