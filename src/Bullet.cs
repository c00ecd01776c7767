/*
 * Moves a pooled projectile along a heading each frame, sweeping a raycast over the distance
 * covered to find enemy body parts and landscape. Shoot resets its state, health and hit records.
 * Each new enemy hit or landscape bounce costs one health. At zero the bullet enters Hit, hides
 * its renderer and stays active only while its trail fades, then deactivates itself. Events report
 * body-part hits and the end of travel, and a bullet that strikes landscape reflects off it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public enum State
    {
        Inactive = 0,
        Travelling,
        Hit
    }

    private State currentState;

    private Vector3 heading;
    private float speed;
    private int damage;
    private Vector3 origin;

    private float hitTimer;

    public event Action<Vector3, BodyPart.BodyPartId> OnHitBodyPart;
    public event Action<Bullet> OnTravelEnd;

    public bool IsActive { get { return currentState != State.Inactive; } }

    [SerializeField]
    private float maxTargetMovementSpeed = 5f;
    /// <summary>
    /// Lingering for the trail's lifetime lets the trail finish fading after the renderer is
    /// hidden.
    /// </summary>
    private float HitTimeBeforeInactive { get { return trailRenderer.time; } }

    [SerializeField]
    private TrailRenderer trailRenderer = null;

    [SerializeField]
    private GameObject rendererObject = null;

    [SerializeField]
    private LayerMask raycastLayerMask = default;

    [SerializeField]
    private AudioSourceController audioSourceController = null;

    [SerializeField]
    private AudioSourceController audioControllerEndedLifeOnLandscape = null;

    /// <summary>
    /// Both hit collections are created in Shoot, so HasHitBodyPart and HasHitSpecificBodyPart need
    /// Shoot to have run first.
    /// </summary>
    private List<BodyPart.BodyPartId> hitBodyParts;
    public bool HasHitBodyPart { get { return hitBodyParts.Count > 0; } }

    private int health;

    /// <summary>
    /// Holds parent instance ids of enemies already struck, so one bullet damages an enemy only
    /// once even if its ray crosses several of that enemy's parts.
    /// </summary>
    private HashSet<int> objectHitIds;

    private Vector3 lastFramePosition;
    private Vector3 lastHitPosition;
    private bool isFirstFrame;

    public bool HasHitSpecificBodyPart(BodyPart.BodyPartId bodyPartId)
    {
        for(int i = 0; i < hitBodyParts.Count; ++i)
        {
            if(hitBodyParts[i] == bodyPartId)
            {
                return true;
            }
        }

        return false;
    }

    private void Awake()
    {
        SetState(State.Inactive);
    }

    public void Shoot(Vector3 origin, Vector3 heading, float speed, int damage, int health)
    {
        transform.position = origin;
        lastFramePosition = transform.position;
        this.heading = heading;
        this.speed = speed;
        this.health = health;

        this.origin = origin;

        SetState(State.Travelling);
        this.damage = damage;

        hitBodyParts = new List<BodyPart.BodyPartId>();
        objectHitIds = new HashSet<int>();

        isFirstFrame = true;
    }

    private void IncrementHealth(int increment)
    {
        this.health += increment;

        // A bullet on its last health stops where it last struck something, rather than where this
        // frame's move carried it.
        if(this.health <= 0)
        {
            SetState(State.Hit);

            // Reset position
            transform.position = lastHitPosition;
        }
    }

    private void Update()
    {
        if (currentState == State.Inactive)
        {
            return;
        }

        if (currentState == State.Travelling)
        {
            // Update position
            transform.position += heading * speed * Time.deltaTime;

            // Update direction
            transform.forward = heading;

            // Do raycast manually for custom raycast start and end offset
            Vector3 lastMovement = transform.position - lastFramePosition;
            var movementDirection = lastMovement.normalized;
            
            // Ray positions/distance
            float additionalRayOffsetFromTargetMovement = maxTargetMovementSpeed * Time.deltaTime;
            var rayDirection = -movementDirection;
            var rayOffset = rayDirection * additionalRayOffsetFromTargetMovement;

            // On the first frame there is no earlier path to recheck, so the ray doesn't begin
            // behind the shot's origin.
            if(isFirstFrame)
            {
                rayOffset = Vector3.zero;
            }

            // Raycast from position this time last frame to this frame +- additional offset
            var rayOrigin = lastFramePosition + rayOffset;

            float distanceToMove = (transform.position - rayOrigin).magnitude;
            PerformRaycast(rayOrigin, movementDirection, distanceToMove);

            // After a landscape bounce this is the bounce point, so next frame's ray starts from
            // there along the new heading.
            lastFramePosition = transform.position;
            isFirstFrame = false;
        }

        // This is not an else: a bullet that ran out of health this frame starts counting its hit
        // time at once.
        if (currentState == State.Hit)
        {
            hitTimer += Time.deltaTime;

            if (hitTimer > HitTimeBeforeInactive)
            {
                SetState(State.Inactive);
            }
        }
    }

    private bool PerformRaycast(Vector3 rayOrigin, Vector3 rayHeading, float rayDistance)
    {
        RaycastHit hit;
        if (Physics.Raycast(new Ray(rayOrigin, rayHeading), out hit, rayDistance, raycastLayerMask))
        {
            lastHitPosition = hit.point;

            // -- Try get body part
            BodyPart bodyPart = hit.collider.gameObject.GetComponent<BodyPart>();
            if (bodyPart != null)
            {
                if (!objectHitIds.Contains(bodyPart.ParentInstanceId))
                {
                    hitBodyParts.Add(bodyPart.ThisBodyPartId);

                    OnHitBodyPart(hit.point, bodyPart.ThisBodyPartId);

                    // Health drops before the part is damaged, so on the last hit the bullet is
                    // already in Hit, snapped to this point and OnTravelEnd has fired when
                    // bodyPart.Hit runs.
                    IncrementHealth(-1);

                    objectHitIds.Add(bodyPart.ParentInstanceId);
                    bodyPart.Hit(heading, damage);

                    audioSourceController.Play();
                }
            }
            // -- Else, was a layer?
            else if (hit.collider.gameObject.layer == LayerMask.NameToLayer(GameEnums.Layer.Landscape.ToString()))
            {
                // Update position
                heading = Vector3.Reflect(heading, hit.normal);
                transform.position = hit.point;
                IncrementHealth(-1);

                // A landscape object named BulletEndCatcher ends the bullet silently; other
                // landscape plays the end-of-life sound only when this bounce used up the last
                // health.
                if(hit.collider.gameObject.name != "BulletEndCatcher" && health <= 0)
                {
                    audioControllerEndedLifeOnLandscape.Play();
                }
            }

            return true;
        }

        return false;
    }

    private void SetState(State state)
    {
        // Always enable renderer
        rendererObject.SetActive(true);
        // The object is switched on first so every state starts active; only Inactive turns it
        // back off.
        gameObject.SetActive(true);

        switch (state)
        {
            case State.Inactive:
            {
                gameObject.SetActive(false);
                break;
            }
            case State.Hit:
            {
                OnTravelEnd?.Invoke(this);

                rendererObject.SetActive(false);

                hitTimer = 0f;
                break;
            }
            default:
            {
                break;
            }
        }

        currentState = state;
    }
}
