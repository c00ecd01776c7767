/*
 * Runs one weapon: a targetting sweep that swings back and forth about the up axis, a shot state
 * machine, and a pool of pre-built bullets. SetupGun loads per-weapon stats, and EnableTargetting
 * turns the component on and restarts the sweep. Update advances both the sweep and the cool-down
 * or reload timer. Shoot fires from the pool when Loaded, adds extra bullets for SMG and Shotgun,
 * counts down the clip and enters CoolDownFromShot or Reloading; Update returns the gun to Loaded
 * when the timer reaches its target. The component's enabled flag doubles as the targetting
 * switch, so Update and Shoot do nothing while targetting is off.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using DallaVo;

public class Gun : MonoBehaviour
{
    public enum GunType
    {
        Pistol,
        SMG,
        Rifle,
        Shotgun
    }

    /// <summary>
    /// Loaded allows a shot; the other two states wait on shotCoolDownTimer, using shotCoolDownTime
    /// after a shot and reloadTime once the clip runs out.
    /// </summary>
    public enum State
    {
        Loaded,
        CoolDownFromShot,
        Reloading
    }

    public System.Action OnShoot;
    /// <summary>
    /// Raised once per bullet, extra SMG and shotgun bullets included; LevelStatistics counts each
    /// one as a shot fired.
    /// </summary>
    public System.Action<Bullet> OnFireBullet;

    [SerializeField] private GunClipUiController gunClipUiController;
    [SerializeField] private GunFlash gunFlash;
    [SerializeField] private Bullet bulletPrefab;
    /// <summary>
    /// Size of the bullet pool built in Awake; every bullet, extras included, comes from this pool.
    /// </summary>
    [SerializeField] private int totalBulletsToCache;
    [SerializeField] private Transform bulletOrigin;
    [SerializeField] private Renderer targettingRenderer;
    [SerializeField] private ReloadingUi reloadingUi;
    [SerializeField] private AudioSourceController audioControllerShoot;
    [SerializeField] private AudioSourceController audioControllerReloaded;
    [SerializeField] private HapticController hapticControllerReload;
    [SerializeField] private AudioSourceController audioControllerShootEmpty;
    /// <summary>
    /// Alpha applied to the targetting material when EnableTargetting(false) is called.
    /// </summary>
    [SerializeField] [Range(0f, 1f)] private float inactiveAlpha = 1.0f;
    /// <summary>
    /// Half-width in degrees of the sweep; the gun rotates between minus and plus this angle about
    /// the up axis.
    /// </summary>
    [SerializeField] private float targettingLimit;
    /// <summary>
    /// Rate per second at which the sweep speed ramps from zero up to targettingSpeed after
    /// targetting is re-enabled.
    /// </summary>
    [SerializeField] private float initialTargettingSpeedAcceleration = 1.0f;

    /// <summary>
    /// Its sign flips at each end of the sweep, so the next pass runs back the other way.
    /// </summary>
    private float currentLimitTarget;
    [SerializeField] private Transform targettingObject;
    /// <summary>
    /// Progress from 0 to 1 through the current pass of the sweep.
    /// </summary>
    float targettingMovementTimer;
    /// <summary>
    /// Scales sweep progress on top of the ramped speed; set from outside through
    /// SetTargettingSpeedMultiplier.
    /// </summary>
    private float targettingSpeedMultiplier = 1.0f;

    private GunType gunType;
    private State currentState = State.Loaded;

    // Clip
    private int clipCapacity;

    // Bullet data
    private int bulletSpeed;
    private int bulletDamage;
    private int bulletHealth;

    // Targetting data
    private float targettingSpeed;
    private float currentTargettingSpeed;

    // Cool down data
    private float reloadTime;
    private float shotCoolDownTime;
    /// <summary>
    /// Target for shotCoolDownTimer in the current waiting state: shotCoolDownTime after a shot,
    /// reloadTime while reloading.
    /// </summary>
    private float currentShotCoolDownTargetTime;
    private float shotCoolDownTimer;
    /// <summary>
    /// Shots taken from the current clip; reaching clipCapacity triggers a reload.
    /// </summary>
    private int bulletsUsedInClip;

    /// <summary>
    /// Sweep angle in degrees last applied to the gun's y rotation.
    /// </summary>
    public float LastCalculatedUpAxisRotation { get; private set; }

    private Bullet[] cachedBullets;
    private GameObject cachedBulletsParentObject;

    /// <summary>
    /// Only while the component is disabled does this reset the sweep to its start and the ramped
    /// speed to zero; calling it again while enabled only changes the alpha and the clip UI.
    /// </summary>
    public void EnableTargetting(bool active)
    {
        if (!enabled)
        {
            targettingMovementTimer = 0.0f;
            SetTargettingRotation();

            currentTargettingSpeed = 0.0f;
            enabled = true;
        }

        if (active)
        {
            gunClipUiController.SetSelectedGun(gunType);
            gunClipUiController.Display(true);
        }

        float targettingAlpha = 1.0f;
        if (active)
        {
            gunClipUiController.ReloadComplete(true);
        }
        else
        {
            // Inactive targetting stays visible but at the inactive alpha.
            targettingAlpha = inactiveAlpha;
        }

        // The alpha is written into the material's _Color, keeping the existing RGB.
        Color currentColor = targettingRenderer.material.GetColor("_Color");
        targettingRenderer.material.SetColor("_Color", new Color(currentColor.r, currentColor.g, currentColor.b, targettingAlpha));
        targettingRenderer.enabled = true;

        reloadingUi.Display(false, true);
    }

    public void DisableTargetting()
    {
        // Disabling the component stops Update, which freezes the sweep and any cool-down or
        // reload timer until targetting is enabled again.
        enabled = false;
        targettingRenderer.enabled = false;
        gunClipUiController.Display(false);

        reloadingUi.Display(false, true);
    }

    bool blockShots;
    public void BlockShots(bool block)
    {
        blockShots = block;
    }

    public void ShowTargetter(bool show)
    {
        targettingRenderer.enabled = show;
    }

    private void Awake()
    {
        currentLimitTarget = targettingLimit;

        // Bullets are parented under one new scene object and reused from there rather than
        // created per shot.
        cachedBulletsParentObject = new GameObject("CachedBullets");
        cachedBullets = new Bullet[totalBulletsToCache];
        for (int i = 0; i < totalBulletsToCache; i++)
        {
            cachedBullets[i] = Instantiate(bulletPrefab);
            cachedBullets[i].transform.parent = cachedBulletsParentObject.transform;
        }

        // Starts with targetting off and the component disabled until EnableTargetting is called.
        DisableTargetting();
    }

    /// <summary>
    /// Subscribes the action on every pooled bullet, so it needs the pool that Awake builds;
    /// GameController calls it from Start.
    /// </summary>
    public void RegisterWithBulletHitAction(System.Action<Vector3, BodyPart.BodyPartId> registerAction)
    {
        foreach (Bullet bullet in cachedBullets)
        {
            bullet.OnHitBodyPart += registerAction;
        }
    }

    /// <summary>
    /// Stores per-weapon stats used by later shots, cool-downs and the sweep; targettingLength sets
    /// the gun's local z scale.
    /// </summary>
    public void SetupGun(GunType gunType, int clipCapacity, int bulletSpeed, int bulletDamage, int bulletHealth,
        float targettingSpeed, float reloadTime, float shotCoolDownTime, float targettingLength)
    {
        this.clipCapacity = clipCapacity;
        this.bulletSpeed = bulletSpeed;
        this.bulletDamage = bulletDamage;
        this.bulletHealth = bulletHealth;
        this.targettingSpeed = targettingSpeed;
        this.reloadTime = reloadTime;
        this.shotCoolDownTime = shotCoolDownTime;
        this.gunType = gunType;
        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, targettingLength);
    }

    /// <summary>
    /// Returns the gun to Loaded with a full clip and hides the reloading UI.
    /// </summary>
    public void Reset()
    {
        shotCoolDownTimer = reloadTime;
        InstantReload();
        reloadingUi.Display(false, true);
    }

    /// <summary>
    /// LerpAngle maps progress 0..1 onto -limit..+limit; with a 30° limit, progress 0.25 gives
    /// -15°. After the flip, the same progress gives +15° on the way back.
    /// </summary>
    private void SetTargettingRotation()
    {
        float currentTargettingRotation = Mathf.LerpAngle(-currentLimitTarget, currentLimitTarget, targettingMovementTimer);
        transform.eulerAngles = new Vector3(transform.eulerAngles.x, currentTargettingRotation, transform.eulerAngles.z);

        LastCalculatedUpAxisRotation = currentTargettingRotation;
    }

    void Update()
    {
        // Targetting
        currentTargettingSpeed = Mathf.MoveTowards(currentTargettingSpeed, targettingSpeed, Time.deltaTime * initialTargettingSpeedAcceleration);
        // One pass takes 1 / (speed × multiplier) seconds once the ramp is done; for example,
        // speed 0.5 gives two seconds per pass.
        targettingMovementTimer += Time.deltaTime * currentTargettingSpeed * targettingSpeedMultiplier;
        SetTargettingRotation();

        // At the end of a pass the direction flips and progress restarts from zero, dropping any
        // overshoot past 1.
        if (targettingMovementTimer >= 1.0f)
        {
            currentLimitTarget = -currentLimitTarget;
            targettingMovementTimer = 0.0f;
        }

        // Current State
        if (currentState == State.Reloading || currentState == State.CoolDownFromShot)
        {
            shotCoolDownTimer += Time.deltaTime;

            // When the target is reached, the clip is refilled only after a reload; a plain
            // cool-down just updates the clip UI. Both then return to Loaded.
            if (shotCoolDownTimer >= currentShotCoolDownTargetTime)
            {
                if (currentState == State.Reloading)
                {
                    gunClipUiController.ReloadComplete(true);
                    bulletsUsedInClip = 0;
                    reloadingUi.Display(false);
                }

                if (currentState == State.CoolDownFromShot)
                {
                    gunClipUiController.ReloadComplete(false);
                }

                if (currentState == State.Reloading)
                {
                    hapticControllerReload.Play();
                    audioControllerReloaded.Play();
                }

                EnterState(State.Loaded);
            }
            else
            {
                // Progress fraction for the clip UI; for example, 0.3 s into a 1.2 s reload gives
                // 0.25.
                gunClipUiController.SetReloadedFraction(shotCoolDownTimer / currentShotCoolDownTargetTime);
            }
        }
    }

    public void InstantReload()
    {
        bulletsUsedInClip = 0;
        gunClipUiController.ReloadComplete(true);
        EnterState(State.Loaded);
        reloadingUi.Display(false, true);
    }

    /// <summary>
    /// Entering the current state again is ignored, so timers reset only on a real change; Loaded
    /// needs no setup.
    /// </summary>
    private void EnterState(State state)
    {
        if (state == currentState)
        {
            return;
        }

        switch (state)
        {
            case State.CoolDownFromShot:
                {
                    shotCoolDownTimer = 0.0f;
                    currentShotCoolDownTargetTime = shotCoolDownTime;
                }
                break;
            case State.Reloading:
                {
                    shotCoolDownTimer = 0.0f;
                    currentShotCoolDownTargetTime = reloadTime;
                    reloadingUi.Display(true);
                }
                break;
            case State.Loaded:
                break;
        }

        currentState = state;
    }

    private Bullet GetInactiveBullet()
    {
        // Takes the first inactive bullet in the pool.
        return cachedBullets.FirstOrDefault(item => !item.IsActive);
    }

    private void ShootBullet(Vector3 heading)
    {
        Bullet bullet = GetInactiveBullet();
        bullet.Shoot(bulletOrigin.position, heading, bulletSpeed, bulletDamage, bulletHealth);
        OnFireBullet(bullet);
    }

    /// <summary>
    /// Shots are dropped silently while targetting is off or shots are blocked; during cool-down or
    /// reload they play the empty-gun sound instead.
    /// </summary>
    public void Shoot()
    {
        if (!enabled)
        {
            return;
        }

        if (blockShots)
        {
            return;
        }

        if (currentState != State.Loaded)
        {
            audioControllerShootEmpty.Play();

            return;
        }

        ShootBullet(targettingObject.forward);

        gunFlash.Flash();
        audioControllerShoot.Play();
        audioControllerReloaded.Stop();

        HapticFeedback.ImpactVibrate(DallaVo.HapticFeedback.ImpactStyle.Medium);

        // SMG and Shotgun fire their extra bullets on top of the main one; the extras come from
        // the same pool and take no clip slots.
        if (gunType == GunType.SMG)
        {
            StartCoroutine(ShootExtraSmgBullets(targettingObject.forward));
        }
        if (gunType == GunType.Shotgun)
        {
            ShootExtraShotgunBullets(targettingObject.forward);
        }

        // The animation index is the count before this shot, so the first shot of a clip animates
        // slot 0.
        gunClipUiController.PlayBulletAnimation(bulletsUsedInClip);
        bulletsUsedInClip++;

        // Reload logic
        if (bulletsUsedInClip >= clipCapacity)
        {
            EnterState(State.Reloading);
            return;
        }
        else
        {
            EnterState(State.CoolDownFromShot);
            // Stops any reload haptic still playing from an earlier reload.
            hapticControllerReload.Stop();
        }

        OnShoot();
    }

    /// <summary>
    /// Fires two follow-up bullets 0.1 s apart, at -1° and then +1° about the up axis from the
    /// heading captured when the trigger was pulled.
    /// </summary>
    private IEnumerator ShootExtraSmgBullets(Vector3 mainHeading)
    {
        yield return new WaitForSeconds(0.1f);

        Vector3 heading = Quaternion.AngleAxis(-1f, Vector3.up) * mainHeading;
        ShootBullet(heading);

        yield return new WaitForSeconds(0.1f);

        heading = Quaternion.AngleAxis(1f, Vector3.up) * mainHeading;
        ShootBullet(heading);
    }

    private void ShootExtraShotgunBullets(Vector3 mainHeading)
    {
        // halfExtraBullets is 2, so the angle runs -6, -3, 0, 3, 6 degrees; the 0 entry is skipped
        // because the main bullet covers it, leaving four extra bullets.
        int halfExtraBullets = Mathf.FloorToInt(5.0f / 2.0f);
        int currentAngle = -(halfExtraBullets * 3);
        for (int i = 0; i < 5; i++)
        {
            if (currentAngle != 0)
            {
                Vector3 heading = Quaternion.AngleAxis(currentAngle, Vector3.up) * mainHeading;
                ShootBullet(heading);
            }

            currentAngle += 3;
        }
    }

    public void SetTargettingSpeedMultiplier(float speedMultiplier)
    {
        targettingSpeedMultiplier = speedMultiplier;
    }
}
