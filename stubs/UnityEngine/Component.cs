// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour: plain, only the members the game calls.
// Messages (Awake, Start, Update, ...) are called by name by StandIn; coroutines are run by StandIn's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken, started, onEnabled;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go == null ? null : go.transform; } }
        public Renderer renderer { get { return go == null ? null : go.renderer; } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public override string name
        {
            get { return go == null ? base.name : go.name; }
            set { if (go == null) base.name = value; else go.name = value; }
        }

        public T GetComponent<T>() where T : Component { return go == null ? null : go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go == null ? null : go.GetComponent(type); }
        public T[] GetComponents<T>() where T : Component { return go == null ? new T[0] : go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return go == null ? null : go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return go == null ? new T[0] : go.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        /// <summary>Turning a behaviour on or off on an active object sends OnEnable / OnDisable.</summary>
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (destroyed || go == null || !go.IsLive) return;
                if (value) StandIn.Wake(this);
                else if (onEnabled) { onEnabled = false; StandIn.Send(this, "OnDisable"); }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield at once; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (go == null || !go.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            StandIn.Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in StandIn.Coroutines.ToArray()) if (ReferenceEquals(c.owner, this)) c.Stop();
        }
    }
}
