/*
 * Collects per-level shooting statistics from gun and enemy events. Each fired bullet is recorded
 * and watched until its travel ends. At that point it counts as a hit if it struck a body part,
 * and it breaks the headshot chain unless it hit a head; headshot events extend the chain.
 * LevelStart zeroes the counters, and LevelEnd settles any bullets still in flight.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelStatistics
{
    public int EnemiesKilled { get; private set; }
    public int Headshots { get; private set; }
    /// <summary>
    /// Percentage of fired bullets that hit, rounded up: 2 hits from 3 shots gives 66.7, reported
    /// as 67.
    /// </summary>
    public int Accuracy { get { return Mathf.CeilToInt(((float)shotsHit / (float)shotsFired) * 100f); } }
    public int CurrentHeadshotChain { get; private set; }

    public System.Action<int> OnHeadshotChainIncremented;
    public System.Action OnHeadshotChainReset;

    private int shotsFired;
    private int shotsHit;

    /// <summary>
    /// Bullets in flight, keyed by instance id, so their handlers can be removed when travel ends
    /// or the level ends.
    /// </summary>
    Dictionary <int, Bullet> monitoringBullets;

    public LevelStatistics(Player player, EnemyControl enemyControl)
    {
        monitoringBullets = new Dictionary<int, Bullet>();

        player.Gun.OnFireBullet += OnGunFireBullet;
        enemyControl.OnEnemyKilled += EnemyControl_OnEnemyKilled;
    }

    private void EnemyControl_OnEnemyKilled()
    {
        EnemiesKilled++;
    }

    private void OnGunFireBullet(Bullet bullet)
    {
        shotsFired++;
        monitoringBullets.Add(bullet.GetInstanceID(), bullet);
        bullet.OnTravelEnd += Bullet_OnTravelEnd;
        bullet.OnHitBodyPart += Bullet_OnHitBodyPart;
    }

    private void Bullet_OnHitBodyPart(Vector3 position, BodyPart.BodyPartId bodyPartId)
    {
        if (bodyPartId == BodyPart.BodyPartId.Head)
        {
            Headshots++;
            CurrentHeadshotChain++;
            if (OnHeadshotChainIncremented != null)
            {
                OnHeadshotChainIncremented(CurrentHeadshotChain);
            }
        }
    }

    private void Bullet_OnTravelEnd(Bullet bullet)
    {
        if (bullet.HasHitBodyPart)
        {
            shotsHit++;
        }

        // Any bullet that ends without a head hit, misses included, resets the chain to zero.
        if(!bullet.HasHitSpecificBodyPart(BodyPart.BodyPartId.Head))
        {
            CurrentHeadshotChain = 0;
            OnHeadshotChainReset();
        }

        StopMonitoringBullet(bullet);
    }

    private void StopMonitoringBullet(Bullet bullet)
    {
        bullet.OnTravelEnd -= Bullet_OnTravelEnd;
        bullet.OnHitBodyPart -= Bullet_OnHitBodyPart;

        monitoringBullets.Remove(bullet.GetInstanceID());
    }

    private void StopMonitoringAllBullets()
    {
        // The ids are copied first because StopMonitoringBullet removes entries, and a dictionary
        // cannot be changed while its keys are being enumerated.
        List<int> bulletIds = new List<int>();
        foreach (int bulletId in monitoringBullets.Keys)
        {
            bulletIds.Add(bulletId);
        }

        foreach(int bulletId in bulletIds)
        {
            StopMonitoringBullet(monitoringBullets[bulletId]);
        }
    }

    public void LevelStart()
    {
        EnemiesKilled = 0;
        Headshots = 0;
        shotsFired = 0;
        shotsHit = 0;
        CurrentHeadshotChain = 0;
    }

    public void LevelEnd()
    {
        // Bullets still in flight when the level ends are counted as hits before their handlers
        // are removed.
        shotsHit += monitoringBullets.Count;
        StopMonitoringAllBullets();
    }
}
