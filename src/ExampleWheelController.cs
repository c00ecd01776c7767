/*
 * Spins a rigidbody wheel about its local X axis from the up and down arrow keys, and feeds its
 * spin rate to a motion-vector material property.
 */
using UnityEngine;

public class ExampleWheelController : MonoBehaviour
{
    public float acceleration;
    public Renderer motionVectorRenderer;

    private Rigidbody m_Rigidbody;
    static class Uniforms
    {
        internal static readonly int _MotionAmount    = Shader.PropertyToID("_MotionAmount");
    }
    
    // Use this for initialization
    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody>();
        // Raises the spin cap to 100 rad/s, the same figure used to scale the spin below.
        m_Rigidbody.maxAngularVelocity = 100f;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.UpArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(-1f * acceleration, 0, 0), ForceMode.Acceleration);
        }
        else if (Input.GetKey(KeyCode.DownArrow))
        {
            m_Rigidbody.AddRelativeTorque(new Vector3(1f * acceleration, 0, 0), ForceMode.Acceleration);
        }

        // A spin of -50 rad/s gives 0.5, which the clamp cuts to 0.25.
        var motionAmount = -m_Rigidbody.angularVelocity.x / 100f;

        if(motionVectorRenderer)
            motionVectorRenderer.material.SetFloat(Uniforms._MotionAmount, Mathf.Clamp(motionAmount, -0.25f, 0.25f));
    }
}
