/*
 * Turns an attached body part into a free physics piece when it is shot. Awake clones the attached
 * model under this object, fits the box collider around the child renderers, and then calls Reset
 * to hide the part back under its original parent. Detach moves the part to the attached model's
 * pose, shows it, turns on its effect objects and pushes it with an explosion force. Its first
 * contact with a Floor-layer object after that makes it kinematic, so Update can sink it to a
 * fixed height and hide it.
 */
using UnityEngine;

public class DetachableBodyPart : MonoBehaviour
{
    [SerializeField]
    private float forceMultiplier = 1;
    [SerializeField]
    private float upwardsModifier = 1;
    [SerializeField]
    private float modelScaleMultiplier = 1;
    [SerializeField]
    private float disposeSpeed = 1;
    [SerializeField]
    private Rigidbody cachedRigidbody;
    [SerializeField]
    private GameObject attachedBodyPart;
    private GameObject detachedBodyPart;
    [SerializeField]
    private GameObject[] enableVfxOnDetachObjects;
    [SerializeField]
    private Transform originalParent;
    [SerializeField]
    private GameEnums.Layer attachedLayer;
    [SerializeField]
    private GameEnums.Layer detachedLayer;
    [SerializeField]
    private BoxCollider cachedCollider;

    /// <summary>
    /// Set by Detach and cleared by Reset; while it is true, further Detach calls return at once.
    /// </summary>
    private bool isDetached;
    /// <summary>
    /// True from the first floor contact after a detach until the part reaches
    /// disposeVerticalTarget and hides itself.
    /// </summary>
    private bool inDisposeProcess;

    private const float disposeVerticalTarget = -2;

    private void Awake()
    {
        InstantiateDetachedBodyPart();
    }

    private void InstantiateDetachedBodyPart()
    {
        // Activated before the renderers are gathered; Reset at the end hides the object again.
        gameObject.SetActive(true);

        detachedBodyPart = Instantiate(attachedBodyPart, transform);
        detachedBodyPart.transform.localScale = Vector3.one * modelScaleMultiplier;
        detachedBodyPart.name += "_detached";
        detachedBodyPart.transform.localPosition = Vector3.zero;
        detachedBodyPart.transform.localRotation = Quaternion.identity;

        // Inactive children are included. At least one Renderer must exist, or renderers[0]
        // throws.
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
        Bounds combinedBounds = renderers[0].bounds;

        for (int rendererIndex = 1; rendererIndex < renderers.Length; rendererIndex++)
        {
            combinedBounds.Encapsulate(renderers[rendererIndex].bounds);
        }

        // Bounds are in world space, so subtracting this object's position gives a local offset.
        // For example, bounds centred at (2, 1.5, 0) with the object at (2, 0, 0) give a collider
        // center of (0, 1.5, 0).
        cachedCollider.center = combinedBounds.center - transform.position;
        cachedCollider.size = combinedBounds.size;

        LayerHelper.ChangeGameObjectAndChildLayer(gameObject, GameEnums.Layer.DeadEnemy);

        Reset();
    }

    private void Update()
    {
        if (inDisposeProcess)
        {
            // MoveTowards lands exactly on the target once it is within one step, so the equality
            // test below can succeed. For example, a speed of 1 at 60 fps sinks the part about
            // 0.017 units a frame.
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, disposeVerticalTarget, transform.position.z), disposeSpeed * Time.deltaTime);

            if (transform.position.y == disposeVerticalTarget)
            {
                gameObject.SetActive(false);
                inDisposeProcess = false;
            }
        }
    }

    /// <summary>
    /// Detaches this object from the original body and makes it ragdoll. 
    /// </summary>
    /// <param name="fromDirection">The direction of the shot</param>
    /// <param name="force">Scales how much force the object is moved by</param>
    public void Detach(Vector3 fromDirection, float force)
    {
        if (isDetached)
        {
            return;
        }

        LayerHelper.ChangeGameObjectAndChildLayer(gameObject, GameEnums.Layer.DeadEnemy);

        transform.parent = null;
        transform.position = attachedBodyPart.transform.position;
        transform.rotation = attachedBodyPart.transform.rotation;
        gameObject.SetActive(true);

        foreach (GameObject element in enableVfxOnDetachObjects)
        {
            element.SetActive(true);
        }

        // The explosion origin sits 10 units back along fromDirection, inside the radius of 20, so
        // the part is pushed along the shot. For example, force 5 with forceMultiplier 2 gives an
        // explosion force of 10 and an upward modifier of 5 times upwardsModifier.
        cachedRigidbody.AddExplosionForce(force * forceMultiplier, transform.position - fromDirection * 10, 20, upwardsModifier * force);

        isDetached = true;
    }

    /// <summary>
    /// Resets the body part to the original position, parent and state
    /// </summary>
    public void Reset()
    {
        transform.parent = originalParent;
        gameObject.SetActive(false);

        cachedRigidbody.isKinematic = false;
        cachedRigidbody.velocity = Vector3.zero;
        cachedRigidbody.angularVelocity = Vector3.zero;

        foreach (GameObject element in enableVfxOnDetachObjects)
        {
            element.SetActive(false);
        }

        isDetached = false;
        inDisposeProcess = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only the first Floor contact after a detach counts; the layer index is looked up from
        // the enum name.
        if (isDetached && inDisposeProcess == false)
        {
            if (LayerMask.NameToLayer(GameEnums.Layer.Floor.ToString()) == collision.gameObject.layer)
            {
                inDisposeProcess = true;
                // Going kinematic stops physics from moving the part against the scripted sinking
                // in Update; Reset turns it back off.
                cachedRigidbody.isKinematic = true;
            }
        }
    }
}
