// Stands in for UnityEngine.Transform: the parent/child hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; } = Vector3.zero;

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentValue == null ? this : parentValue.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            // An index outside 0 to childCount - 1 throws the list's ArgumentOutOfRangeException
            // in this stub, where Unity throws a UnityException saying the transform child is out
            // of bounds.
            return children[index];
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentValue)
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = p == null ? scale : Divide(scale, p.lossyScale);
            }
            gameObject.RefreshTree();
        }

        public void DetachChildren()
        {
            foreach (Transform child in children.ToArray())
            {
                child.SetParent(null);
            }
        }

        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public int GetSiblingIndex()
        {
            // A transform without a parent always gives 0 in this stub, while Unity gives its
            // index among the root objects of its scene.
            return parentValue == null ? 0 : parentValue.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // Without a parent this stub changes nothing, while Unity reorders the transform among
            // the root objects of its scene.
            if (parentValue != null)
            {
                List<Transform> list = parentValue.children;
                list.Remove(this);
                list.Insert(System.Math.Max(0, System.Math.Min(index, list.Count)), this);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : Multiply(parentValue.rotation, localRotation); }
            set { localRotation = parentValue == null ? value : Multiply(Inverse(parentValue.rotation), value); }
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public void Rotate(Vector3 eulers)
        {
            localRotation = Multiply(localRotation, Quaternion.Euler(eulers));
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + RotateVector(rotation, Scale(lossyScale, p));
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            return Divide(RotateVector(Inverse(rotation), p - position), lossyScale);
        }

        static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }

        static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        static Vector3 RotateVector(Quaternion q, Vector3 v)
        {
            float x = q.x * 2f, y = q.y * 2f, z = q.z * 2f;
            float xx = q.x * x, yy = q.y * y, zz = q.z * z;
            float xy = q.x * y, xz = q.x * z, yz = q.y * z;
            float wx = q.w * x, wy = q.w * y, wz = q.w * z;
            return new Vector3(
                (1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
                (xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
                (xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
        }
    }
}
