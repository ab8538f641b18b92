// Stand-in for UnityEngine.Transform (engine not available here): parent/children, local and world position, rotation, scale.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] Vector3 lPos;
        [NonSerialized] Quaternion lRot = Quaternion.identity;
        [NonSerialized] Vector3 lScale = Vector3.one;

        public Vector3 localPosition { get { return lPos; } set { lPos = value; } }
        public Quaternion localRotation { get { return lRot; } set { lRot = value; } }
        public Vector3 localScale { get { return lScale; } set { lScale = value; } }
        public Vector3 localEulerAngles { get { return lRot.eulerAngles; } set { lRot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentT == null ? lPos : parentT.TransformPoint(lPos); }
            set { lPos = parentT == null ? value : parentT.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentT == null ? lRot : parentT.rotation * lRot; }
            set { lRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale => parentT == null ? lScale : Vector3.Scale(parentT.lossyScale, lScale);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lPos + lRot * Vector3.Scale(lScale, p);
            return parentT == null ? v : parentT.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = parentT == null ? p : parentT.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(lRot) * (q - lPos), lScale);
        }
        static Vector3 Div(Vector3 a, Vector3 s) => new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        public Transform parent { get { return parentT; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                lScale = p == null ? ws : Div(ws, p.lossyScale);
            }
            Engine.Refresh(go);
        }

        public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// A root transform keeps its place here, whereas Unity reorders it among the scene's root
        /// objects.
        /// </summary>
        public void SetSiblingIndex(int i) { if (parentT == null) return; parentT.children.Remove(this); parentT.children.Insert(Math.Min(i, parentT.children.Count), this); }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.Find(c => !c.destroyed && c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string name) => Find(name);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }
}
