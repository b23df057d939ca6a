// Stand-in for Unity's Object, GameObject, Component, Behaviour and MonoBehaviour: a plain replacement so the game's scripts run outside the engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Clone(original, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj != null)
            {
                Host.ScheduleDestroy(obj, t);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        bool active = true;
        string goName;

        public GameObject(string name, params Type[] components)
        {
            goName = name;
            Type trType = typeof(Transform);
            foreach (Type t in components)
            {
                if (typeof(Transform).IsAssignableFrom(t))
                {
                    trType = t;
                }
            }
            Transform transform = (Transform)Activator.CreateInstance(trType, true);
            Host.Register(this);
            Attach(transform);
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t))
                {
                    AddComponent(t);
                }
            }
        }

        // Used by Instantiate: a bare GameObject whose components are copied in afterwards.
        internal GameObject(string name, bool activeSelf)
        {
            goName = name;
            active = activeSelf;
            Host.Register(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            if (c is Transform t)
            {
                tr = t;
            }
            components.Add(c);
            Host.Register(c);
        }

        public override string name
        {
            get => goName;
            set => goName = value;
        }

        public string tag { get; set; } = "Untagged";

        public Transform transform => tr;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (tr.parentT == null || tr.parentT.go.activeInHierarchy);

        internal bool IsAsset
        {
            get
            {
                Transform t = tr;
                while (t.parentT != null)
                {
                    t = t.parentT;
                }
                return Host.IsPrefab(t.go);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
            {
                return;
            }
            active = value;
            Host.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) != null)
                {
                    continue;
                }
                if (typeof(Transform).IsAssignableFrom(req.m_Type0))
                {
                    ReplaceTransform(req.m_Type0);
                }
                else
                {
                    AddComponent(req.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Inspector.ApplyDefaults(c);
            Host.Refresh(c);
            return c;
        }

        // As Unity does when a UI component needs a RectTransform: the Transform is swapped in place.
        void ReplaceTransform(Type type)
        {
            Transform old = tr;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.localPos = old.localPos;
            t.localRot = old.localRot;
            t.localScl = old.localScl;
            t.parentT = old.parentT;
            if (old.parentT != null)
            {
                old.parentT.children[old.parentT.children.IndexOf(old)] = t;
            }
            foreach (Transform child in old.children)
            {
                child.parentT = t;
                t.children.Add(child);
            }
            old.children.Clear();
            old.destroyed = true;
            components.Remove(old);
            Attach(t);
            components.Remove(t);
            components.Insert(0, t);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awoken;
        internal bool onEnabled;
        internal bool started;
        internal int seq;

        public GameObject gameObject => go;
        public Transform transform => go.tr;

        public override string name
        {
            get => go.name;
            set => go.name = value;
        }

        public string tag => go.tag;

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();

        // Stand-in components with private state that must not be shared with a copy reset it here.
        internal virtual void AfterCopy()
        {
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    Host.Refresh(this);
                }
            }
        }

        internal void SetEnabledQuiet(bool value) => isEnabled = value;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public void Invoke(string methodName, float time) => Host.AddInvoke(this, methodName, time);

        public void CancelInvoke(string methodName) => Host.CancelInvoke(this, methodName);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // On an inactive object this stub returns null without any message, whereas Unity also
            // logs an error saying the coroutine could not be started.
            if (!go.activeInHierarchy || routine == null)
            {
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            routines.Add(c);
            Host.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.routine == routine)
                {
                    c.Stop();
                }
            }
        }

        /// <summary>
        /// This is internal in this stub, so game scripts cannot call it, unlike Unity, where
        /// MonoBehaviour.StopAllCoroutines is public.
        /// </summary>
        internal void StopAllCoroutines()
        {
            foreach (Coroutine c in routines.ToArray())
            {
                c.Stop();
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal bool atEndOfFrame;
        internal int resumeFrame;
        internal double resumeTime;
        internal Coroutine waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Due => !done && !atEndOfFrame && Time.frameCount >= resumeFrame && Host.time + Host.Epsilon >= resumeTime
            && (waitingFor == null || waitingFor.done);

        internal void Stop()
        {
            done = true;
            owner.routines.Remove(this);
        }

        internal void Step()
        {
            waitingFor = null;
            atEndOfFrame = false;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Host.LogException(e);
                more = false;
            }
            if (done)
            {
                return;
            }
            if (!more)
            {
                Stop();
                return;
            }
            resumeFrame = Time.frameCount + 1;
            resumeTime = 0;
            switch (routine.Current)
            {
                case WaitForSeconds w:
                    resumeTime = Host.time + w.seconds;
                    break;
                case WaitForEndOfFrame:
                    atEndOfFrame = true;
                    Host.endOfFrame.Add(this);
                    break;
                case Coroutine c:
                    waitingFor = c;
                    break;
            }
        }
    }
}
