// Stand-in for the Unity engine: UnityEngine.Object, GameObject, Component, Behaviour and
// MonoBehaviour, kept in memory and driven by the frame loop in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
#pragma warning disable CS0660, CS0661
    /// <summary>
    /// A destroyed object equals null and tests false, as in the engine.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal virtual bool IsAlive { get { return !destroyed; } }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || !o.IsAlive;
        }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b))
            {
                return IsNull(a) && IsNull(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Gives only the name, where Unity's ToString adds the type in brackets after it.
        /// </summary>
        public override string ToString() { return name; }

        /// <summary>
        /// Copies a GameObject with its children and components; references inside the copied tree
        /// point at the copies, and each UnityEvent is copied into one of its own.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject;
            // Only GameObjects are copied here and anything else throws, whereas Unity also takes
            // a component, copies its whole GameObject and returns the copied component.
            if (source == null)
            {
                throw new ArgumentException("The engine stand-in copies GameObjects only.");
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (Object part in map.Values)
            {
                if (part is Component component && !(part is Transform))
                {
                    Remap(component, map);
                }
            }
            if (copy.activeInHierarchy)
            {
                Host.Activate(copy);
            }
            return copy as T;
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            Transform t = (copy as GameObject).transform;
            t.position = position;
            t.rotation = rotation;
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.active = source.active;
            map[source] = copy;
            Transform from = source.transform, to = copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localEulerAngles = from.localEulerAngles;
            to.localScale = from.localScale;
            ((RectTransform)to).sizeDelta = ((RectTransform)from).sizeDelta;
            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.awoken = false;
                    behaviour.started = false;
                    Host.behaviours.Add(behaviour);
                }
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in from.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(to, false);
            }
            return copy;
        }

        static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    if (value is Object reference && map.TryGetValue(reference, out Object counterpart))
                    {
                        field.SetValue(component, counterpart);
                    }
                    else if (value is Events.UnityEventBase unityEvent)
                    {
                        field.SetValue(component, unityEvent.Copy());
                    }
                }
            }
        }

        /// <summary>
        /// Takes effect at the end of the frame, or t seconds of scaled time from now.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                Host.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // A child is quietly replaced by its root, which is then kept; Unity logs a warning
            // when this is called on an object that is not a root.
            GameObject go = target as GameObject ?? (target as Component).gameObject;
            while (go.transform.parent != null)
            {
                go = go.transform.parent.gameObject;
            }
            go.keptOnLoad = true;
        }
    }
#pragma warning restore CS0660, CS0661

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool keptOnLoad;

        /// <summary>
        /// Any string is accepted here, while Unity throws when a tag that is not defined is set.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a new GameObject a plain
            // Transform.
            var rect = new RectTransform();
            rect.gameObject = this;
            components.Add(rect);
            transform = rect;
            Host.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            // Turning an object off sends no OnDisable here, unlike Unity.
            active = value;
            if (value && activeInHierarchy)
            {
                Host.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Host.behaviours.Add(behaviour);
                if (activeInHierarchy)
                {
                    Host.Wake(behaviour);
                }
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T found && component)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component component in components)
            {
                if (component is T item && component)
                {
                    found.Add(item);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// Looks on this object, then depth first through its children, active or not.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            // Inactive objects are searched too, while Unity's GetComponentInChildren skips
            // inactive objects unless asked to include them.
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < transform.childCount; i++)
            {
                found = transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>
        /// An active object by name, or by path from a root object ("a/b").
        /// </summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (!go || go.name != parts[0] || !go.activeInHierarchy || (parts.Length > 1 && go.transform.parent != null))
                {
                    continue;
                }
                Transform found = parts.Length > 1 ? go.transform.Find(string.Join("/", parts, 1, parts.Length - 1)) : go.transform;
                if (found != null && found.gameObject.activeInHierarchy)
                {
                    return found.gameObject;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (go && go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        internal override bool IsAlive { get { return !destroyed && gameObject.IsAlive; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                // Only turning on sends a message; disabling sends no OnDisable here, unlike
                // Unity.
                bool turnedOn = value && !isEnabled;
                isEnabled = value;
                if (turnedOn && this is MonoBehaviour behaviour && behaviour.awoken && gameObject.activeInHierarchy)
                {
                    Host.Send(behaviour, "OnEnable");
                }
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
    }

    /// <summary>
    /// Its messages (Awake, OnEnable, Start, Update) and its Invoke and coroutine calls are run by
    /// Host, by name, private ones too.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            Host.invokes.Add(new Host.Timer { owner = this, method = methodName, due = Time.time + time, repeat = -1f });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.invokes.Add(new Host.Timer { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
        }

        public bool IsInvoking(string methodName)
        {
            return Host.invokes.Exists(t => t.owner == this && t.method == methodName);
        }

        public void CancelInvoke(string methodName)
        {
            Host.invokes.RemoveAll(t => ReferenceEquals(t.owner, this) && t.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Host.Step(coroutine);
            return coroutine;
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float due;
        internal bool atEndOfFrame;
        internal int frame;
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame { }
}
