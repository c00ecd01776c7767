// Stand-in for the Unity engine: rendering state (Renderer, Material, Shader, TrailRenderer, Sprite, Font, FontStyle,
// Camera, Canvas, CanvasGroup, ParticleSystem). Nothing is drawn; the values are kept for the game and the host.
// Settings are serialized fields ([field: SerializeField] on properties), so Instantiate copies them as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material ownMaterial;

        [field: SerializeField]
        public bool enabled { get; set; } = true;

        /// <summary>
        /// This renderer's own material, made on first use.
        /// </summary>
        public Material material => ownMaterial ?? (ownMaterial = new Material());

        /// <summary>
        /// World box of the renderer: centred on the transform, as large as its world scale.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public sealed class TrailRenderer : Renderer
    {
        /// <summary>
        /// How long, in seconds, the trail lingers.
        /// </summary>
        [field: SerializeField]
        public float time { get; set; } = 5;
    }

    /// <summary>
    /// Shader property values by property id.
    /// </summary>
    public class Material : Object
    {
        private Dictionary<int, Color> colors = new Dictionary<int, Color>();
        private Dictionary<int, float> floats = new Dictionary<int, float>();

        /// <summary>
        /// White until set, as a fresh material's colour is.
        /// </summary>
        public Color GetColor(string name) => colors.TryGetValue(Shader.PropertyToID(name), out Color value) ? value : new Color(1, 1, 1, 1);

        public void SetColor(string name, Color value)
        {
            colors[Shader.PropertyToID(name)] = value;
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public float GetFloat(int nameID) => floats.TryGetValue(nameID, out float value) ? value : 0f;
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// The same id for the same name for the whole run.
        /// </summary>
        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    id = ids.Count + 1;
                    ids.Add(name, id);
                }

                return id;
            }
        }
    }

    public sealed class Sprite : Object
    {
    }

    public sealed class Font : Object
    {
        public int fontSize { get; set; }
    }

    public enum FontStyle
    {
        Normal,
    }

    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Vertical field of view in degrees.
        /// </summary>
        [field: SerializeField]
        public float fieldOfView { get; set; } = 60;

        [field: SerializeField]
        public float orthographicSize { get; set; } = 5;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Perspective projection through this camera: pixels from the bottom left, z is the depth in front of the
        /// camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = local.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (1 + local.x / (halfHeight * aspect)) * 0.5f * Screen.width;
            float y = (1 + local.y / halfHeight) * 0.5f * Screen.height;
            return new Vector3(x, y, local.z);
        }
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField]
        public float alpha { get; set; } = 1;

        [field: SerializeField]
        public bool blocksRaycasts { get; set; } = true;

        [field: SerializeField]
        public bool interactable { get; set; } = true;
    }

    /// <summary>
    /// Plays until stopped; emission can be switched off while it plays.
    /// </summary>
    public sealed class ParticleSystem : Component
    {
        [SerializeField]
        private bool emitting = true;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public EmissionModule emission => new EmissionModule(this);

        /// <summary>
        /// A view of the system's emission settings; changes go to the system.
        /// </summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get => system.emitting;
                set => system.emitting = value;
            }
        }
    }
}
