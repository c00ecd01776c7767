// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour and ScriptableObject.
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// A part of a GameObject. The engine drives its life cycle through the flags below.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool started;
        internal bool enableSent;

        public Transform transform => go.transformValue;

        public GameObject gameObject => go;

        public T GetComponent<T>() => go.GetComponent<T>();

        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Active in hierarchy, not destroyed and, for a Behaviour, enabled.</summary>
        internal bool IsRunning => !destroyed && go is not null && go.activeH && (this is not Behaviour behaviour || behaviour.enabledValue);

        /// <summary>Called once a frame, after the coroutines, while IsRunning. Engine modules override it.</summary>
        internal virtual void EngineUpdate()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        /// <summary>Toggling it on an active object sends OnEnable/OnDisable.</summary>
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (value)
                {
                    EngineHost.Wake(this);
                }
                else
                {
                    EngineHost.Sleep(this);
                }
            }
        }

        public bool isActiveAndEnabled => IsRunning;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

        public void StopCoroutine(Coroutine routine) => routine?.Stop();
    }

    public class ScriptableObject : Object
    {
        /// <summary>A new instance with Unity's serializer defaults, then Awake and OnEnable.</summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Serializer.New(typeof(T));
            Serializer.ApplyDefaults(instance);
            instance.Enable();
            return instance;
        }

        internal void Enable()
        {
            EngineHost.Call(this, "Awake");
            EngineHost.Call(this, "OnEnable");
        }
    }
}
