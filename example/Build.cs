using System;
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Small helpers for building scenes and prefabs in code, as the Unity editor would lay them out.
    /// </summary>
    public static class Build
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>A root object created inactive, so its components wake only once their fields are set.</summary>
        public static GameObject Root(string name)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        /// <summary>A child object at a local position; rect gives it a RectTransform (UI).</summary>
        public static GameObject Child(string name, Transform parent, Vector3 localPosition = default, bool rect = false)
        {
            var go = new GameObject(name);
            if (rect)
            {
                go.AddComponent<RectTransform>();
            }
            go.transform.parent = parent;
            go.transform.localPosition = localPosition;
            return go;
        }

        /// <summary>A child object holding component T, which is returned.</summary>
        public static T Make<T>(string name, Transform parent, Vector3 localPosition = default) where T : Component
        {
            return Child(name, parent, localPosition).AddComponent<T>();
        }

        /// <summary>Sets a (private, inherited) serialized field by reflection, converting arrays and implicit casts.</summary>
        public static void Set(object target, string field, object value)
        {
            FieldInfo info = Field(target.GetType(), field) ?? throw new MissingFieldException(target.GetType().Name, field);
            info.SetValue(target, Convert(value, info.FieldType));
        }

        public static object Get(object target, string field)
        {
            FieldInfo info = Field(target.GetType(), field) ?? throw new MissingFieldException(target.GetType().Name, field);
            return info.GetValue(target);
        }

        /// <summary>Sets field/value pairs in order: Fill(x, "a", 1, "b", 2).</summary>
        public static T Fill<T>(T target, params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
            {
                Set(target, (string)pairs[i], pairs[i + 1]);
            }
            return target;
        }

        /// <summary>A new instance of a (possibly private) serializable class with its fields set.</summary>
        public static object New(Type type, params object[] pairs)
        {
            return Fill(Activator.CreateInstance(type, true), pairs);
        }

        static FieldInfo Field(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(name, Fields);
                if (info != null)
                {
                    return info;
                }
            }
            return null;
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsArray && value is Array source)
            {
                Array array = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    array.SetValue(Convert(source.GetValue(i), type.GetElementType()), i);
                }
                return array;
            }
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name == "op_Implicit" && method.ReturnType == type && method.GetParameters()[0].ParameterType == value.GetType())
                {
                    return method.Invoke(null, new[] { value });
                }
            }
            return System.Convert.ChangeType(value, type);
        }

        /// <summary>Layer mask of the given project layers (GameEnums.Layer names).</summary>
        public static int Mask(params GameEnums.Layer[] layers)
        {
            int mask = 0;
            foreach (GameEnums.Layer layer in layers)
            {
                mask |= 1 << Layer(layer);
            }
            return mask;
        }

        public static int Layer(GameEnums.Layer layer)
        {
            return LayerMask.NameToLayer(layer.ToString());
        }

        public static BoxCollider Box(GameObject go, Vector3 size, GameEnums.Layer layer)
        {
            go.layer = Layer(layer);
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            return box;
        }

        /// <summary>A haptic controller on go playing one impulse per (delay, impact) pair, on loop or once.</summary>
        public static HapticController Haptic(GameObject go, bool loop, params (float delay, DallaVo.HapticFeedback.ImpactStyle impact)[] keyframes)
        {
            Type keyframe = typeof(HapticController).GetNestedType("HapticKeyframe", BindingFlags.NonPublic);
            return Fill(go.AddComponent<HapticController>(), "loop", loop, "keyframes",
                Array.ConvertAll(keyframes, pair => New(keyframe, "delayFromPreviousKeyframe", pair.delay, "impact", pair.impact)));
        }

        public static AnimationClip Clip(string name, float length)
        {
            return new AnimationClip { name = name, length = length };
        }

        /// <summary>An Animation holding the clips by name; the first is its default clip.</summary>
        public static Animation Animation(GameObject go, params AnimationClip[] clips)
        {
            var animation = go.AddComponent<Animation>();
            animation.playAutomatically = false;
            animation.clip = clips[0];
            foreach (AnimationClip clip in clips)
            {
                animation.AddClip(clip, clip.name);
            }
            return animation;
        }

        /// <summary>A curve from time/value pairs: Curve(0, 1, 0.2f, 0).</summary>
        public static AnimationCurve Curve(params float[] pairs)
        {
            var keys = new Keyframe[pairs.Length / 2];
            for (int i = 0; i < keys.Length; i++)
            {
                keys[i] = new Keyframe(pairs[2 * i], pairs[2 * i + 1]);
            }
            return new AnimationCurve(keys);
        }

        /// <summary>A child with an AudioSource (a one second blank clip) and its AudioSourceController.</summary>
        public static AudioSourceController Audio(string name, Transform parent)
        {
            return Source(name, parent).gameObject.AddComponent<AudioSourceController>();
        }

        public static AudioSource Source(string name, Transform parent)
        {
            var source = Make<AudioSource>(name, parent);
            source.clip = AudioClip.Create(name, 44100, 1, 44100, false);
            source.volume = 1;
            source.pitch = 1;
            return source;
        }

        /// <summary>A CanvasGroup plus the game's DisplayCanvasGroup fading it.</summary>
        public static DisplayCanvasGroup Fader(GameObject go)
        {
            var group = go.AddComponent<CanvasGroup>();
            return Fill(go.AddComponent<DisplayCanvasGroup>(), "canvasGroup", group, "fadeSpeed", 4f);
        }
    }
}
