/*
 * Finds where a point's projection falls along the line from a to b, as a fraction.
 */
namespace UnityEngine
{
    public static class Vector3Extensions
    {
        public static float InverseLerp(Vector3 a, Vector3 b, Vector3 value)
        {
            Vector3 direction = b - a;
            // Example: a=(0,0,0), b=(2,0,0), value=(1,5,0) gives 2/4 = 0.5; results are not
            // clamped to 0..1, and a equal to b gives 0/0.
            return Vector3.Dot(value - a, direction) / Vector3.Dot(direction, direction);
        }
    }
}
