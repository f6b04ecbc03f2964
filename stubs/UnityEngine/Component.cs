// Stand-in for the Unity engine's Component, Behaviour, Transform and RectTransform: the object hierarchy
// (parent, children, sibling order, Find) and positions kept as plain values (no rotation applied).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;
        internal long creationIndex;

        public GameObject gameObject => owner;

        public Transform transform => owner.transform;

        public override string name
        {
            get => owner.name;
            set => owner.name = value;
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>() => owner.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => owner.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => owner.GetComponentInParent<T>(includeInactive);
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value)
                    return;
                enabledValue = value;
                if (owner != null)
                    EngineHost.RefreshComponent(this);
            }
        }

        public bool isActiveAndEnabled => enabledValue && owner != null && owner.activeInHierarchy;
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        [SerializeField] Vector3 localPositionValue;
        [SerializeField] Quaternion localRotationValue = Quaternion.identity;
        [SerializeField] Vector3 localScaleValue = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            for (Transform t = p; t != null; t = t.parentTransform)
                if (t == this)
                    throw new InvalidOperationException("A transform cannot be parented under itself.");
            Vector3 worldPosition = position;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (p != null)
                gameObject.keptOnLoad = false;
            if (worldPositionStays)
            {
                localScale = Divide(worldScale, p == null ? Vector3.one : p.lossyScale);
                position = worldPosition;
            }
            if (wasActive != gameObject.activeInHierarchy)
                EngineHost.RefreshActivation(gameObject);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
            => new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

        public Vector3 localPosition
        {
            get => localPositionValue;
            set => localPositionValue = value;
        }

        /// <summary>Kept as set; rotations do not move children here (no object is drawn).</summary>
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

        /// <summary>The parent's position plus the local position scaled by the parents' scale.</summary>
        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.position + Vector3.Scale(parentTransform.lossyScale, localPositionValue);
            set => localPositionValue = parentTransform == null ? value : Divide(value - parentTransform.position, parentTransform.lossyScale);
        }

        /// <summary>
        /// This is internal here, while Unity's Transform exposes lossyScale as a public read-only
        /// property.
        /// </summary>
        internal Vector3 lossyScale => parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);

        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                current = current.children.Find(child => child.name == part);
                if (current == null)
                    return null;
            }
            return current;
        }

        /// <summary>
        /// A transform with no parent gives 0 in this stub, while Unity returns its index among the
        /// root objects of its scene.
        /// </summary>
        public int GetSiblingIndex() => parentTransform == null ? 0 : parentTransform.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            // A transform with no parent is left where it is in this stub, while Unity moves it to
            // that place among the root objects of its scene.
            if (parentTransform == null)
                return;
            List<Transform> siblings = parentTransform.children;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }
    }

    /// <summary>Every object here carries a RectTransform, so UI and scene objects are built alike.</summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        [SerializeField] Vector2 anchoredPositionValue;
        [SerializeField] Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        [SerializeField] Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        [SerializeField] Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition { get => anchoredPositionValue; set => anchoredPositionValue = value; }
        public Vector2 anchorMin { get => anchorMinValue; set => anchorMinValue = value; }
        public Vector2 anchorMax { get => anchorMaxValue; set => anchorMaxValue = value; }
        public Vector2 sizeDelta { get => sizeDeltaValue; set => sizeDeltaValue = value; }
        public Vector2 pivot { get => pivotValue; set => pivotValue = value; }

        public Vector2 offsetMin
        {
            get => anchoredPositionValue - Vector2.Scale(sizeDeltaValue, pivotValue);
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDeltaValue -= offset;
                anchoredPositionValue += Vector2.Scale(offset, Vector2.one - pivotValue);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPositionValue + Vector2.Scale(sizeDeltaValue, Vector2.one - pivotValue);
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDeltaValue += offset;
                anchoredPositionValue += Vector2.Scale(offset, pivotValue);
            }
        }

        Vector2 ParentSize => parent is RectTransform p ? p.rect.size : Vector2.zero;

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDeltaValue + Vector2.Scale(anchorMaxValue - anchorMinValue, ParentSize);
                return new Rect(-Vector2.Scale(size, pivotValue), size);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = sizeDeltaValue;
            delta[i] = size - (anchorMaxValue[i] - anchorMinValue[i]) * ParentSize[i];
            sizeDeltaValue = delta;
        }
    }
}
