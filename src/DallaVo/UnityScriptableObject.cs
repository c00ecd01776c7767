using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// Base of the framework's ScriptableObject assets.
    /// </summary>
    public class UnityScriptableObject : ScriptableObject
    {
    }
}
