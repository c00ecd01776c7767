// Stand-in for the Unity engine: Transform (hierarchy, local and world placement) and RectTransform.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale relative to the parent; world values are composed through the parents.
    /// </summary>
    public class Transform : Component
    {
        internal Vector3 localPositionValue;
        internal Quaternion localRotationValue = Quaternion.identity;
        internal Vector3 localScaleValue = Vector3.one;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set => localRotationValue = value;
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set => localScaleValue = value;
        }

        public Vector3 position
        {
            get => parentT is null ? localPositionValue : parentT.TransformPoint(localPositionValue);
            set => localPositionValue = parentT is null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT is null ? localRotationValue : parentT.rotation * localRotationValue;
            set => localRotationValue = parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        /// <summary>
        /// Multiplies scales component by component and ignores rotation, so it only matches
        /// Unity's lossyScale when rotations keep the axes aligned.
        /// </summary>
        public Vector3 lossyScale => parentT is null ? localScaleValue : Vector3.Scale(parentT.lossyScale, localScaleValue);

        /// <summary>World rotation in degrees (Unity's Z, X, Y order, as Quaternion.Euler).</summary>
        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value, Vector3.up);
        }

        /// <summary>Setting it keeps the world position, rotation and scale.</summary>
        public Transform parent
        {
            get => parentT;
            set => SetParent(value);
        }

        public void LookAt(Transform target)
        {
            var direction = target.position - position;
            if (direction != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(direction, Vector3.up);
            }
        }

        private void SetParent(Transform newParent)
        {
            if (ReferenceEquals(newParent, parentT))
            {
                return;
            }
            for (var above = newParent; above is not null; above = above.parentT)
            {
                if (ReferenceEquals(above, this))
                {
                    EngineHost.Log.Add($"SetParent: {name} cannot be parented under itself.");
                    return;
                }
            }
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            if (parentT is null)
            {
                EngineHost.roots.Remove(go);
            }
            else
            {
                go.sceneData = go.Scene;
                parentT.children.Remove(this);
            }
            parentT = newParent;
            if (newParent is null)
            {
                EngineHost.roots.Add(go);
            }
            else
            {
                newParent.children.Add(this);
            }
            position = worldPosition;
            rotation = worldRotation;
            localScaleValue = parentT is null ? worldScale : Divide(worldScale, parentT.lossyScale);
            EngineHost.Refresh(go);
        }

        internal Vector3 TransformPoint(Vector3 point)
        {
            var inParent = localPositionValue + localRotationValue * Vector3.Scale(localScaleValue, point);
            return parentT is null ? inParent : parentT.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            var inParent = parentT is null ? point : parentT.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue), localScaleValue);
        }

        internal void CopyLocal(Transform source)
        {
            localPositionValue = source.localPositionValue;
            localRotationValue = source.localRotationValue;
            localScaleValue = source.localScaleValue;
            if (this is RectTransform rect && source is RectTransform sourceRect)
            {
                rect.offsetMin = sourceRect.offsetMin;
                rect.offsetMax = sourceRect.offsetMax;
                rect.sizeDelta = sourceRect.sizeDelta;
            }
        }

        private static float Divide(float value, float by) => by == 0f ? 0f : value / by;

        private static Vector3 Divide(Vector3 value, Vector3 by) => new Vector3(Divide(value.x, by.x), Divide(value.y, by.y), Divide(value.z, by.z));
    }

    /// <summary>
    /// A UI Transform. Its values are kept as set; rect is centred on the pivot with the size of sizeDelta.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Assumes a centred pivot; Unity offsets rect by the pivot, as -pivot times the size.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);

        /// <summary>
        /// Stored independently here; in Unity offsetMin, offsetMax and sizeDelta all derive from
        /// the same anchored rectangle, so setting one changes the others.
        /// </summary>
        public Vector2 offsetMax { get; set; }

        public Vector2 offsetMin { get; set; }

        public Vector2 sizeDelta { get; set; }
    }
}
