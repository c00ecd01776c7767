// Stand-in for the Unity engine: the base Object (identity, destroyed objects compare equal to null, Instantiate,
// Destroy) and the serialisation attributes.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Base of everything the engine owns. A destroyed object is "null" to ==, != and the bool conversion.
    /// </summary>
    public class Object
    {
        private static int lastInstanceId;
        private readonly int instanceId = ++lastInstanceId;
        private string objectName = "";
        internal bool destroyed;

        /// <summary>A component shares the name of its GameObject.</summary>
        public string name
        {
            get => NameHolder.objectName;
            set => NameHolder.objectName = value;
        }

        private Object NameHolder => this is Component component && component.go is not null ? component.go : this;

        public int GetInstanceID() => instanceId;

        public static T Instantiate<T>(T original) where T : Object => Serializer.Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Serializer.Instantiate(original, parent);

        public static void Destroy(GameObject obj) => EngineHost.Destroy(obj, true);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override string ToString() => $"{name} ({GetType().Name})";

        private static bool IsNull(Object obj) => obj is null || obj.destroyed;
    }

    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
