// Stand-in for Unity's message dispatch, coroutines and Invoke scheduling (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal bool done;
        internal object current;
        internal int yieldFrame;
        internal double waitUntil;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    // Methods found by name on the game's classes, whatever their access; the most-derived declaration wins.
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        internal static MethodInfo[] Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            found = new MethodInfo[0];
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                var ms = t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
                if (ms.Length > 0) { found = ms; break; }
            }
            return cache[(type, name)] = found;
        }

        // Picks the overload for a call with or without an argument; null when none fits.
        internal static MethodInfo Pick(MethodInfo[] ms, object arg, bool hasArg, out object[] args)
        {
            args = null;
            if (hasArg)
            {
                var m1 = ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
                if (m1 != null) { args = new[] { arg }; return m1; }
            }
            var m0 = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (m0 != null || hasArg) return m0;
            var m = ms.FirstOrDefault();
            if (m == null) return null;
            var p = m.GetParameters()[0];
            args = new[] { p.HasDefaultValue ? p.DefaultValue : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null };
            return m;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
        }

        static readonly Dictionary<(Type, string), MethodInfo> magicCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo FindNoArgs(Type type, string name)
        {
            if (!magicCache.TryGetValue((type, name), out var m))
                magicCache[(type, name)] = m = Find(type, name).FirstOrDefault(x => x.GetParameters().Length == 0);
            return m;
        }

        internal static object Magic(Component c, string name)
        {
            var m = FindNoArgs(c.GetType(), name);
            return m == null ? null : Invoke(c, m, null);
        }

        internal static bool Call(Component c, string name, object arg, bool hasArg)
        {
            var m = Pick(Find(c.GetType(), name), arg, hasArg, out object[] args);
            if (m == null) return false;
            Invoke(c, m, args);
            return true;
        }

        internal static bool Send(GameObject g, string name, object value)
        {
            if (!g.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in g.comps.ToList())
                if (c is MonoBehaviour && !c.destroyed) any |= Call(c, name, value, value != null);
            return any;
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            owner.coroutines.Add(c);
            all.Add(c);
            Step(c);
            return c;
        }

        internal static Coroutine StartByName(MonoBehaviour owner, string name, object arg, bool hasArg)
        {
            var ms = Messages.Find(owner.GetType(), name).Where(m => typeof(IEnumerator).IsAssignableFrom(m.ReturnType)).ToArray();
            var m = Messages.Pick(ms, arg, hasArg, out object[] args);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + name + "' couldn't be started!");
                return null;
            }
            return Start(owner, (IEnumerator)m.Invoke(owner, args), name);
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (c.done) return;
            if (!more) { Finish(c); return; }
            object y = c.routine.Current;
            if (y is IEnumerator nested) y = Start(c.owner, nested, null);
            c.current = y;
            c.yieldFrame = Engine.FrameCount;
            if (y is WaitForSeconds w) c.waitUntil = Time.timeD + w.seconds;
            if (y is Coroutine child)
            {
                if (child.done) Step(c);
                else child.waiters.Add(c);
            }
        }

        static void Finish(Coroutine c)
        {
            Remove(c);
            foreach (var w in c.waiters.ToList()) if (!w.done && w.current == c) Step(w);
        }

        static void Remove(Coroutine c)
        {
            c.done = true;
            c.owner.coroutines.Remove(c);
            all.Remove(c);
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in owner.coroutines.Where(which).ToList()) Remove(c);
        }

        // One resume pass: after Update (endOfFrame false) or at the end of the frame (true).
        internal static void Pass(bool endOfFrame)
        {
            int frame = Engine.FrameCount;
            foreach (var c in all.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { Remove(c); continue; }
                object y = c.current;
                bool ready;
                // Any other yielded value, including null, resumes on the next frame here. Unity
                // instead holds a yielded AsyncOperation until it completes and a
                // WaitForFixedUpdate until the next physics step.
                if (y is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame || y is Coroutine) ready = false;
                else if (y is WaitForSeconds) ready = c.yieldFrame < frame && Time.timeD >= c.waitUntil - 1e-9;
                else ready = c.yieldFrame < frame;
                if (!ready) continue;
                if (y is WWW www) www.WaitDone();
                Step(c);
            }
        }

        internal static void Clear() { all.Clear(); }
    }

    internal static class Invokes
    {
        class Entry { public MonoBehaviour owner; public string name; public double due; public float rate; }
        static readonly List<Entry> list = new List<Entry>();

        internal static void Add(MonoBehaviour owner, string name, float time, float rate)
        {
            list.Add(new Entry { owner = owner, name = name, due = Time.timeD + time, rate = rate });
        }
        internal static void Cancel(MonoBehaviour owner, string name) { list.RemoveAll(e => e.owner == (object)owner && (name == null || e.name == name)); }
        internal static void Clear() { list.Clear(); }

        internal static void Pass()
        {
            foreach (var e in list.ToList())
            {
                if (!list.Contains(e) || Time.timeD < e.due - 1e-9) continue;
                if (e.rate > 0f) e.due += e.rate; else list.Remove(e);
                if (e.owner.destroyed) { list.Remove(e); continue; }
                var m = Messages.FindNoArgs(e.owner.GetType(), e.name);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                    list.Remove(e);
                    continue;
                }
                Messages.Invoke(e.owner, m, null);
            }
        }
    }
}
