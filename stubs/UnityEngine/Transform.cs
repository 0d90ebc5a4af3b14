// Stands in for Unity's Transform: a real hierarchy with local and world pose.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World, Self }

    public class Transform : Component
    {
        internal Vector3 lp, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        internal Transform par;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => lp; set { lp = value; EngineLoop.transformVersion++; } }
        public Quaternion localRotation { get => lr; set { lr = value; EngineLoop.transformVersion++; } }
        public Vector3 localScale { get => ls; set { ls = value; EngineLoop.transformVersion++; } }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => par is null ? lp : par.TransformPoint(lp);
            set => localPosition = par is null ? value : par.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => par is null ? lr : par.rotation * lr;
            set => localRotation = par is null ? value : Quaternion.Inverse(par.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => par is null ? ls : Vector3.Scale(par.lossyScale, ls);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A root transform gives 0 in this stub, unlike Unity, which gives its index among the
        /// scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => par is null ? 0 : par.children.IndexOf(this);

        internal Vector3 TransformPoint(Vector3 p)
        {
            p = lp + lr * Vector3.Scale(ls, p);
            return par is null ? p : par.TransformPoint(p);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (par is not null) p = par.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lr) * (p - lp), ls);
        }

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? a.x : a.x / b.x, b.y == 0 ? a.y : a.y / b.y, b.z == 0 ? a.z : a.z / b.z);

        /// <summary>Keeps the world pose; under an asset the object becomes an asset too.</summary>
        public Transform parent
        {
            get => par;
            set
            {
                Vector3 pos = position, s = lossyScale;
                var r = rotation;
                bool was = go.Live;
                Hook(value);
                position = pos;
                rotation = r;
                localScale = value is null ? s : Div(s, value.lossyScale);
                if (value is not null && value.go.asset) go.MarkAsset();
                EngineLoop.Moved(go, was);
            }
        }

        internal void Hook(Transform p)
        {
            par?.children.Remove(this);
            par = p;
            p?.children.Add(this);
            EngineLoop.transformVersion++;
        }

        public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            var e = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self) localRotation = lr * e;
            else rotation = e * rotation;
        }

        /// <summary>Turns about a local axis by an angle in radians.</summary>
        public void RotateAroundLocal(Vector3 axis, float angle) => localRotation = lr * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
    }
}
