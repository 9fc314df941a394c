// Stand-in for the Unity engine (UnityEngine.dll), not Unity itself: the objects, components and
// messages that the game's scripts use, and Engine, a small frame loop that does the host's part of
// running frames in the order Unity calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static implicit operator bool(Object o)
        {
            // Only null counts as false here, and nothing in this stub destroys an object, whereas
            // in Unity a destroyed object also tests false.
            return o != null;
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            foreach (GameObject o in Engine.objects)
            {
                T found = o.activeSelf ? o.GetComponent<T>() : null;
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; }
        public Transform transform { get; private set; }
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        /* On an active object the new component wakes at once, as in Unity. */
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (activeSelf)
            {
                component.Activate();
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            if (value != activeSelf)
            {
                activeSelf = value;
                foreach (Component component in components.ToArray())
                {
                    if (value)
                    {
                        component.Activate();
                    }
                    else
                    {
                        component.Deactivate();
                    }
                }
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual void Activate() { }
        internal virtual void Deactivate() { }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;
        private bool awoken;
        internal bool started;

        /* OnEnable and OnDisable run when the component changes while its object is active. */
        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value != isEnabled)
                {
                    isEnabled = value;
                    if (gameObject.activeSelf)
                    {
                        Send(value ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }

        /* Awake runs once, the first time the object is active, even on a disabled component. */
        internal override void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (isEnabled)
            {
                Send("OnEnable");
            }
        }

        internal override void Deactivate()
        {
            if (isEnabled)
            {
                Send("OnDisable");
            }
        }

        /* Calls a parameterless method by name, private ones too, as Unity's messages do. */
        internal void Send(string message)
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Engine.Schedule(this, methodName, time, 0);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.Schedule(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => i.target == this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.target == this && i.method == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.invokes.Exists(i => i.target == this && i.method == methodName);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// deltaTime is always the fixed step of 0.02 s in this stub, unlike Unity, where it is the
        /// measured length of the last frame.
        /// </summary>
        public static float deltaTime { get; internal set; } = Engine.step;
        /// <summary>
        /// timeScale is stored but nothing in this stub reads it, so time and deltaTime never slow
        /// down or stop, unlike Unity, which scales both by it.
        /// </summary>
        public static float timeScale = 1.0f;
    }

    /* The host's loop: advances the game in fixed frames of Engine.step seconds. Each frame runs
     * Start where due, then FixedUpdate, Update, the due invokes and LateUpdate on enabled
     * components of active objects; invokes fire on disabled components too.
     */
    public static class Engine
    {
        public const float step = 0.02f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        private static int frames;

        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float repeat;
        }

        private static double Now
        {
            get { return frames * (double)step; }
        }

        /* Unloads the scene before another is built: objects, pending invokes and the clock. */
        public static void NewScene()
        {
            objects.Clear();
            invokes.Clear();
            frames = 0;
            Time.time = 0;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / step); i > 0; i--)
            {
                frames++;
                Time.time = (float)Now;
                foreach (Behaviour behaviour in Live().Where(b => !b.started))
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
                Send("FixedUpdate");
                Send("Update");
                foreach (Invocation due in invokes.Where(v => v.due <= Now + 1e-6).OrderBy(v => v.due).ToList())
                {
                    if (invokes.Contains(due))
                    {
                        if (due.repeat > 0)
                        {
                            due.due += due.repeat;
                        }
                        else
                        {
                            invokes.Remove(due);
                        }
                        due.target.Send(due.method);
                    }
                }
                Send("LateUpdate");
            }
        }

        internal static void Schedule(MonoBehaviour target, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { target = target, method = method, due = Now + time, repeat = repeat });
        }

        private static IEnumerable<Behaviour> Live()
        {
            // Only each object's own activeSelf is checked, so a child of an inactive object still
            // gets its messages here, unlike Unity, where deactivating a parent stops every object
            // in its hierarchy.
            return objects.ToArray().Where(o => o.activeSelf).SelectMany(o => o.components.ToArray())
                .OfType<Behaviour>().Where(b => b.enabled && b.gameObject.activeSelf);
        }

        private static void Send(string message)
        {
            foreach (Behaviour behaviour in Live())
            {
                behaviour.Send(message);
            }
        }
    }
}
