// Stand-in for the Unity engine: the scene, its objects, their scripts and the frame loop, with
// only the members the game's scripts call and what the host (example/) needs. No renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            return ReferenceEquals(Live(a), Live(b));
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        static Object Live(Object o)
        {
            return o is null || o.destroyed ? null : o;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            GameObject copy = Copy(original, null, scripts);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            scripts.ForEach(s => s.Send("Awake"));
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, List<MonoBehaviour> scripts)
        {
            GameObject copy = new GameObject(parent == null ? original.name + "(Clone)" : original.name);
            copy.tag = original.tag;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.rotation = original.transform.rotation;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                // Fresh state from the field initializers, then the original's public fields.
                Component n = (Component)Activator.CreateInstance(c.GetType());
                // Only public fields reach the copy, each reference shared as it is; Unity also
                // copies private serialized fields and points references into the copied hierarchy
                // at the copies.
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    f.SetValue(n, f.GetValue(c));
                }
                n.gameObject = copy;
                copy.components.Add(n);
                if (n is MonoBehaviour m)
                {
                    scripts.Add(m);
                }
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, copy.transform, scripts);
            }
            return copy;
        }

        /// <summary>
        /// Destroying a component only makes it compare equal to null here; unlike in Unity, which
        /// removes it, it stays on its object and keeps getting Update and contact messages.
        /// </summary>
        public static void Destroy(Object obj)
        {
            Engine.doomed.Add(obj);
        }

        /// <summary>Host: the components of type T on active objects.</summary>
        public static T[] FindObjectsOfType<T>()
        {
            return Engine.Active().SelectMany(o => o.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        internal List<Component> components = new List<Component>();
        internal bool prefab;
        internal Transform own;
        bool active = true;

        /// <summary>Host: a prefab stays out of the scene; it never runs and Find never sees it.</summary>
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            this.prefab = prefab;
            own = AddComponent<Transform>();
            if (!prefab)
            {
                Engine.objects.Add(this);
            }
        }

        /// <summary>Like Unity, a destroyed object's transform can't be read.</summary>
        public Transform transform
        {
            get { return destroyed ? throw new MissingReferenceException("The GameObject " + name + " has been destroyed.") : own; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        internal bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only the flag changes: unlike Unity, no OnDisable is sent and coroutines are not
        /// stopped, only paused while the object is inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            // Awake is sent even on an inactive object, where Unity waits until the object is
            // first activated.
            if (c is MonoBehaviour m && !prefab)
            {
                m.Send("Awake");
            }
            return c;
        }

        public static GameObject Find(string name)
        {
            return Engine.Active().FirstOrDefault(o => o.name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.Active().Where(o => o.tag == tag).ToArray();
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public bool CompareTag(string tag)
        {
            return gameObject.tag == tag;
        }
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion rotation;
        internal List<Transform> children = new List<Transform>();
        Transform parentTransform;

        /// <summary>A child follows its parent's position; rotation is kept per object.</summary>
        public Vector3 position
        {
            get { return parentTransform is null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform is null ? value : value - parentTransform.position; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        internal Transform root
        {
            get { return parentTransform is null ? this : parentTransform.root; }
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal bool started;
        internal List<Routine> routines = new List<Routine>();

        internal class Routine
        {
            public IEnumerator body;
            public float wakeAt;
            public bool stopped;
        }

        public void StartCoroutine(string methodName)
        {
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Any).Invoke(this, null));
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Routine r = new Routine { body = routine };
            routines.Add(r);
            Resume(r);
        }

        public void StopAllCoroutines()
        {
            routines.ForEach(r => r.stopped = true);
            routines.Clear();
        }

        internal void Resume(Routine r)
        {
            if (!r.body.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            // A yield other than WaitForSeconds waits only for the routine pass, which comes later
            // in the same frame for a routine started in Start or Update, where Unity waits a
            // frame; a nested routine is not waited for.
            r.wakeAt = Time.time + (r.body.Current is WaitForSeconds w ? w.seconds : 0);
        }

        /// <summary>Calls a Unity message (Start, Update, OnTriggerEnter2D...) if this script has it.</summary>
        internal void Send(string message, params object[] args)
        {
            // DoNotWrapExceptions lets a script's exception escape and end the whole frame, where
            // Unity logs it and goes on with the other scripts.
            GetType().GetMethod(message, Any)?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    /// <summary>Host: the scene and its frame loop.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> doomed = new List<Object>();
        static HashSet<(CircleCollider2D, CircleCollider2D)> contacts = new HashSet<(CircleCollider2D, CircleCollider2D)>();
        static int frame;

        internal static IEnumerable<GameObject> Active()
        {
            return objects.Where(o => o.activeInHierarchy);
        }

        static List<MonoBehaviour> Scripts()
        {
            return Active().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        public static void Clear()
        {
            objects.Clear();
            doomed.Clear();
            contacts.Clear();
            frame = 0;
            Time.time = 0;
            Input.Clear();
            Application.quitRequested = false;
        }

        public static void Frame()
        {
            frame++;
            Time.time = frame * Time.deltaTime;
            Input.NextFrame();
            foreach (MonoBehaviour m in Scripts().Where(m => !m.started))
            {
                m.started = true;
                m.Send("Start");
            }
            Contacts();
            foreach (MonoBehaviour m in Scripts().Where(m => m.started))
            {
                if (m.gameObject.activeInHierarchy)
                {
                    m.Send("Update");
                }
            }
            foreach (MonoBehaviour m in Scripts())
            {
                foreach (MonoBehaviour.Routine r in m.routines.ToArray())
                {
                    if (!r.stopped && Time.time >= r.wakeAt)
                    {
                        m.Resume(r);
                    }
                }
            }
            List<Object> gone = doomed.ToList();
            doomed.Clear();
            gone.ForEach(Remove);
        }

        static void Remove(Object o)
        {
            o.destroyed = true;
            if (o is GameObject g)
            {
                objects.Remove(g);
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                    (c as MonoBehaviour)?.StopAllCoroutines();
                }
                g.own.children.ToList().ForEach(t => Remove(t.gameObject));
                g.own.SetParent(null, true);
            }
        }

        static void Contacts()
        {
            List<CircleCollider2D> all = Active().SelectMany(o => o.components.OfType<CircleCollider2D>()).ToList();
            HashSet<(CircleCollider2D, CircleCollider2D)> now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    CircleCollider2D a = all[i];
                    CircleCollider2D b = all[j];
                    // Unlike Unity, no Rigidbody2D is needed for contacts, solid circles are never
                    // pushed apart, and colliders under one root never meet.
                    if (a.transform.root != b.transform.root && Vector2.Distance(a.transform.position, b.transform.position) < a.radius + b.radius)
                    {
                        now.Add((a, b));
                        if (!contacts.Contains((a, b)))
                        {
                            Touch(a, b, "Enter");
                        }
                    }
                }
            }
            foreach ((CircleCollider2D a, CircleCollider2D b) in contacts)
            {
                if (!now.Contains((a, b)) && a != null && b != null)
                {
                    Touch(a, b, "Exit");
                }
            }
            contacts = now;
        }

        static void Touch(CircleCollider2D a, CircleCollider2D b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase + "2D";
            Vector2 pa = a.transform.position;
            Vector2 pb = b.transform.position;
            // The single contact point is the midpoint of the two centres, not where the circles'
            // edges meet.
            ContactPoint2D[] point = { new ContactPoint2D { point = new Vector2((pa.x + pb.x) / 2, (pa.y + pb.y) / 2) } };
            Tell(a, message, trigger ? (object)b : new Collision2D { transform = b.transform, contacts = point });
            Tell(b, message, trigger ? (object)a : new Collision2D { transform = a.transform, contacts = point });
        }

        /// <summary>Sends a contact message to the scripts on the collider's own object.</summary>
        static void Tell(CircleCollider2D to, string message, object arg)
        {
            foreach (MonoBehaviour m in to.gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                m.Send(message, arg);
            }
        }
    }
}
