using System;
using UnityEngine;

namespace DallaVo
{
    /// <summary>
    /// Behaviour with extra serialisation markers.
    /// </summary>
    public class ExtendedSerialisationBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Marks a serialized field that a prefab leaves null (filled in when the prefab is used).
        /// </summary>
        [AttributeUsage(AttributeTargets.Field)]
        public sealed class NullPrefabSerialisationAttribute : Attribute
        {
        }
    }
}
