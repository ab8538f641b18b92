// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour (engine not available here).
// Magic methods (Awake, Start, Update, ...) are found by name on the game's classes; none is declared here.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awoken, isOn, started;
        [NonSerialized] internal readonly int order = Engine.NextComponentIndex();

        public GameObject gameObject => go;
        public Transform transform => go?.tr;
        public bool CompareTag(string t) => go.CompareTag(t);

        // Enabled flag as the engine sees it (Behaviour, Collider and Renderer have their own).
        internal virtual bool EnabledSelf => true;
        // Engine-side reactions of built-in components when they turn on or off.
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; if (go != null) Engine.RefreshComponent(this); }
        }
        internal override bool EnabledSelf => m_Enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => Coroutines.StartByName(this, methodName, null, false);
        public Coroutine StartCoroutine(string methodName, object value) => Coroutines.StartByName(this, methodName, value, true);
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.methodName == methodName); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, c => c == routine); }
        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        // Plain instance methods: CallbackManager declares its own Invoke(string) beside these.
        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invokes.Cancel(this, null); }
    }
}
