/*
 * Holds a single public string id, null until it is assigned.
 */
namespace UnityEngine.Purchasing
{
    public class Definition
    {
        public string id;

        public Definition()
        {
        }
    }
}
