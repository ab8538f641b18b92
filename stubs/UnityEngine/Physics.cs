// Stand-in for UnityEngine's trigger physics (engine not available here): enabled BoxColliders of active objects whose
// world-space boxes overlap get OnTriggerEnter, and OnTriggerExit when they part; checked once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        internal override bool EnabledSelf => m_Enabled;
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        internal virtual bool WorldBox(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // Bounding box of the 8 transformed corners.
        internal override bool WorldBox(out Vector3 min, out Vector3 max)
        {
            // A rotated box is tested by this axis-aligned bound, so it can touch others here
            // where Unity's exact box shape would not.
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = m_Center + Vector3.Scale(m_Size / 2f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                var p = transform.TransformPoint(corner);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            return true;
        }
    }

    internal static class Physics
    {
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void CheckTriggers()
        {
            var cols = Engine.Live<Collider>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var boxes = new Dictionary<Collider, (Vector3 min, Vector3 max)>();
            foreach (var c in cols) if (c.WorldBox(out var mn, out var mx)) boxes[c] = (mn, mx);
            var now = new HashSet<(Collider, Collider)>();
            var list = boxes.Keys.ToList();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                {
                    Collider a = list[i], b = list[j];
                    if (a.gameObject == b.gameObject) continue;
                    var (amin, amax) = boxes[a];
                    var (bmin, bmax) = boxes[b];
                    // isTrigger and rigidbodies are not consulted, so any two overlapping boxes
                    // exchange trigger messages, whereas Unity sends them only when at least one
                    // collider is a trigger and a Rigidbody takes part.
                    if (amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z)
                        now.Add(a.order < b.order ? (a, b) : (b, a));
                }
            var old = contacts;
            contacts = now;
            foreach (var (a, b) in now.Where(p => !old.Contains(p)).ToList()) Send(a, b, "OnTriggerEnter");
            // Pairs that part while both stay enabled and active; a pair whose collider went away ends silently.
            foreach (var (a, b) in old.Where(p => !now.Contains(p) && boxes.ContainsKey(p.Item1) && boxes.ContainsKey(p.Item2)).ToList())
                Send(a, b, "OnTriggerExit");
        }

        static void Send(Collider a, Collider b, string message)
        {
            if (!a.destroyed && !b.destroyed) Messages.Send(a.gameObject, message, b);
            if (!a.destroyed && !b.destroyed) Messages.Send(b.gameObject, message, a);
        }

        internal static void Clear() { contacts.Clear(); }
    }
}
