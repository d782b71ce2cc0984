// Stand-in for the Unity engine: Transform and RectTransform. Every GameObject's transform is a
// RectTransform, as the game is all UI; world values compose the parents' position, scale and
// rotation about z.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localEulerAngles { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldAngles = eulerAngles, worldScale = lossyScale;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                eulerAngles = worldAngles;
                Vector3 by = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Divide(worldScale.x, by.x), Divide(worldScale.y, by.y), Divide(worldScale.z, by.z));
            }
        }

        static float Divide(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        public int GetSiblingIndex()
        {
            // A root object always reports 0 here, where Unity gives its place among the scene's
            // root objects.
            return parentTransform != null ? parentTransform.children.IndexOf(this) : 0;
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
                parentTransform.children.Insert(System.Math.Min(index, parentTransform.children.Count), this);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        /// <summary>
        /// A child by name, or a descendant by path ("a/b"), active or not.
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(c => c.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        Vector3 lossyScale
        {
            get
            {
                Vector3 by = parentTransform != null ? parentTransform.lossyScale : Vector3.one;
                return new Vector3(localScale.x * by.x, localScale.y * by.y, localScale.z * by.z);
            }
        }

        public Vector3 eulerAngles
        {
            // World angles are the sum of the parents' angles, which matches Unity only for
            // rotation about z.
            get { return parentTransform != null ? parentTransform.eulerAngles + localEulerAngles : localEulerAngles; }
            set { localEulerAngles = parentTransform != null ? value - parentTransform.eulerAngles : value; }
        }

        public Quaternion rotation
        {
            get { return Quaternion.Euler(eulerAngles); }
            set { eulerAngles = value.eulerAngles; }
        }

        public Vector3 position
        {
            get { return parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
        }

        /// <summary>
        /// Only the z angle turns the point, and scale is applied per axis before turning; Unity
        /// applies the full 3D rotation.
        /// </summary>
        Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale;
            float angle = eulerAngles.z / Mathf.Rad2Deg;
            float x = point.x * scale.x, y = point.y * scale.y;
            float cos = Mathf.Cos(angle), sin = (float)System.Math.Sin(angle);
            return position + new Vector3(x * cos - y * sin, x * sin + y * cos, point.z * scale.z);
        }

        Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale, offset = point - position;
            float angle = -eulerAngles.z / Mathf.Rad2Deg;
            float cos = Mathf.Cos(angle), sin = (float)System.Math.Sin(angle);
            float x = offset.x * cos - offset.y * sin, y = offset.x * sin + offset.y * cos;
            return new Vector3(Divide(x, scale.x), Divide(y, scale.y), Divide(offset.z, scale.z));
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// The local x and y, as with centred anchors.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>
        /// The rect is centred, as Unity gives it only for a pivot of (0.5, 0.5) with anchors that
        /// meet at one point.
        /// </summary>
        public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
    }
}
