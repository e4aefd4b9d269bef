// Stand-in for UnityEngine.Transform (local pose, parenting, world conversions), written from the project's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform p;
        internal List<Transform> children = new List<Transform>();

        public Transform parent { get => p; set => SetParent(value); }
        public Vector3 position { get => p == null ? localPosition : p.TransformPoint(localPosition); set => localPosition = p == null ? value : p.InverseTransformPoint(value); }
        public Quaternion rotation { get => p == null ? localRotation : p.rotation * localRotation; set => localRotation = p == null ? value : Quaternion.Inverse(p.rotation) * value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Only the per-axis product of scales is used; Unity derives lossyScale from the combined
        /// rotation and scale, which gives a different result when a scaled parent is rotated.
        /// </summary>
        public Vector3 lossyScale => p == null ? localScale : Vector3.Scale(p.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            p?.children.Remove(this);
            p = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = parent == null ? ws : div(ws, parent.lossyScale);
            }
            Engine.awake(go);
        }

        static Vector3 div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        public Vector3 TransformPoint(Vector3 position)
        {
            var v = localPosition + localRotation * Vector3.Scale(localScale, position);
            return p == null ? v : p.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var v = p == null ? position : p.InverseTransformPoint(position);
            return div(Quaternion.Inverse(localRotation) * (v - localPosition), localScale);
        }

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f)
            {
                rotation = Quaternion.LookRotation(d);
            }
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var s in n.Split('/'))
            {
                if ((t = t.children.Find(c => c.name == s)) == null)
                {
                    break;
                }
            }
            return t;
        }
    }
}
