/*
 * Per-gun-type data entry holding base clip, bullet, targeting and reload values plus cooldown and
 * targeting length, named in lists by its gun type.
 */
using DallaVo.DataManagement;
using UnityEngine;

public class DataStorageGun : ApplicationDataStorageNode
{
    public Gun.GunType gunType;

    public int baseClipCapacity;
    public int baseBulletSpeed;
    public int baseBulletDamage;
    public int baseBulletHealth;
    public float baseTargettingSpeed;
    public float baseReloadTime;

    public float shotCoolDownTime;
    public float targettingLength;

    public override string GetDisplayName(int index, DataStorageNode[] nodeList)
    {
        return gunType.ToString();
    }
}
