// Stand-in for the Unity engine: GameObject (components, activation, SendMessage).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// An object of the scene: a Transform plus components. Activation drives Awake, OnEnable and OnDisable.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformValue;
        internal bool activeSelfValue = true;
        internal bool activeH = true;
        /// <summary>The scene of a root object (children belong to their root's scene).</summary>
        internal SceneManagement.SceneData sceneData;

        public GameObject(string name) : this(name, null)
        {
        }

        /// <summary>Creates the object under parent (no life cycle yet), or as a root of the current scene.</summary>
        internal GameObject(string name, Transform parent)
        {
            this.name = name;
            Attach(transformValue = new Transform());
            if (parent is null)
            {
                sceneData = SceneManagement.SceneManager.Current;
                EngineHost.roots.Add(this);
            }
            else
            {
                transformValue.parentT = parent;
                parent.children.Add(transformValue);
                activeH = parent.go.activeH;
            }
        }

        public Transform transform => transformValue;

        public int layer { get; set; }

        public bool activeSelf => activeSelfValue;

        public void SetActive(bool value)
        {
            if (activeSelfValue != value && !destroyed)
            {
                activeSelfValue = value;
                EngineHost.Refresh(this);
            }
        }

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        internal Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        /// <summary>Unity's serializer defaults, then Awake and OnEnable at once if the object is active.</summary>
        public T AddComponent<T>() where T : Component
        {
            if (typeof(Transform).IsAssignableFrom(typeof(T)))
            {
                if (typeof(T) == typeof(RectTransform) && transformValue is not RectTransform)
                {
                    UseRectTransform();
                }
                return transformValue as T;
            }
            var component = (T)Serializer.New(typeof(T));
            Serializer.ApplyDefaults(component);
            Attach(component);
            EngineHost.Register(component);
            EngineHost.Wake(component);
            return component;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        /// <summary>Calls the method (any visibility, no or one parameter) on every MonoBehaviour that has it.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var component in components.ToArray())
            {
                if (component is MonoBehaviour && !component.destroyed)
                {
                    EngineHost.Call(component, methodName, value);
                }
            }
        }

        internal void Attach(Component component)
        {
            component.go = this;
            components.Add(component);
        }

        internal void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeH)
            {
                return;
            }
            foreach (var component in components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            foreach (var child in transformValue.children)
            {
                child.go.Collect(found, includeInactive);
            }
        }

        /// <summary>Replaces the Transform by a RectTransform with the same place in the hierarchy.</summary>
        internal void UseRectTransform()
        {
            var old = transformValue;
            var rect = new RectTransform { go = this, parentT = old.parentT };
            rect.CopyLocal(old);
            rect.children.AddRange(old.children);
            foreach (var child in rect.children)
            {
                child.parentT = rect;
            }
            if (old.parentT is not null)
            {
                var siblings = old.parentT.children;
                siblings[siblings.IndexOf(old)] = rect;
            }
            components[components.IndexOf(old)] = rect;
            transformValue = rect;
            old.destroyed = true;
        }

        /// <summary>The scene of this object's root.</summary>
        internal SceneManagement.SceneData Scene
        {
            get
            {
                var root = transformValue;
                while (root.parentT is not null)
                {
                    root = root.parentT;
                }
                return root.go.sceneData;
            }
        }
    }
}
