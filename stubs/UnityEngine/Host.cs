// Stand-in for the Unity engine: the player's frame loop, and the small host API with which the
// example and the tests play the engine's part (run frames, move the pointer, press, drag and
// touch objects, and read what was played, opened or logged).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Host
    {
        const float FrameTime = 1f / 60f;

        internal sealed class Timer
        {
            internal MonoBehaviour owner;
            internal string method;
            internal float due;
            internal float repeat;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Timer> invokes = new List<Timer>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly Dictionary<string, int> sceneIndices = new Dictionary<string, int>();
        internal static string activeScene;
        internal static string pendingScene;
        static int frameCount;

        /// <summary>The names of the clips played, in order.</summary>
        public static readonly List<string> Sounds = new List<string>();

        /// <summary>The exceptions that scripts threw, each logged as the engine does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static string OpenedUrl { get; internal set; }
        public static bool QuitCalled { get; internal set; }

        /// <summary>The pointer's screen position, which Input.mousePosition reads.</summary>
        public static Vector3 pointer;

        /// <summary>
        /// Ends every object and timer and opens an empty scene of the given name.
        /// </summary>
        public static void Reset(string scene = "SplashScene")
        {
            foreach (GameObject go in objects.ToArray())
            {
                DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            invokes.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            sceneIndices.Clear();
            Sounds.Clear();
            Errors.Clear();
            PlayerPrefs.values.Clear();
            Resources.loaded.Clear();
            // The random generator starts from the same fixed seed on every Reset, so repeated
            // runs draw the same values. Unity seeds its Random differently at each start of the
            // player.
            Random.generator = new System.Random(1);
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            AudioListener.pause = false;
            OpenedUrl = null;
            QuitCalled = false;
            pointer = Vector3.zero;
            pendingScene = null;
            SetActiveScene(scene);
        }

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - FrameTime / 2f; t += FrameTime)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            frameCount++;
            // Every frame lasts exactly 1/60 s of unscaled time here, so with timeScale 0.5 each
            // frame adds 0.00833 s. In Unity, deltaTime is the measured time of the real frame,
            // scaled by timeScale.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;

            // Behaviours made by a Start start too, before the frame's first Update.
            for (bool starting = true; starting;)
            {
                starting = false;
                foreach (MonoBehaviour behaviour in behaviours.ToArray())
                {
                    if (!behaviour.started && behaviour && behaviour.isActiveAndEnabled)
                    {
                        behaviour.started = starting = true;
                        Send(behaviour, "Start");
                    }
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started && behaviour && behaviour.isActiveAndEnabled)
                {
                    Send(behaviour, "Update");
                }
            }
            foreach (Timer timer in invokes.ToArray())
            {
                if (timer.due > Time.time || !invokes.Contains(timer))
                {
                    continue;
                }
                if (timer.repeat >= 0f)
                {
                    timer.due += timer.repeat;
                }
                else
                {
                    invokes.Remove(timer);
                }
                if (timer.owner)
                {
                    Send(timer.owner, timer.method);
                }
            }
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.atEndOfFrame && coroutine.frame < frameCount && coroutine.due <= Time.time)
                {
                    Resume(coroutine);
                }
            }

            // The end of the frame: end-of-frame waits, then destroys, then a scene load.
            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.atEndOfFrame)
                {
                    Resume(coroutine);
                }
            }
            foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray())
            {
                if (entry.Value <= Time.time)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
            behaviours.RemoveAll(b => !b);
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                foreach (GameObject go in objects.ToArray())
                {
                    if (go && go.transform.parent == null && !go.keptOnLoad)
                    {
                        DestroyNow(go);
                    }
                }
                SetActiveScene(scene);
            }
        }

        internal static void SetActiveScene(string scene)
        {
            if (!sceneIndices.ContainsKey(scene))
            {
                sceneIndices[scene] = sceneIndices.Count;
            }
            activeScene = scene;
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            obj.destroyed = true;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in go.components)
                {
                    component.destroyed = true;
                }
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                objects.Remove(go);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }

        /// <summary>
        /// Wakes the behaviours of an object that has just become active, and of its active
        /// children: Awake the first time, then OnEnable.
        /// </summary>
        internal static void Activate(GameObject go)
        {
            foreach (Component component in go.components.ToArray())
            {
                if (component is MonoBehaviour behaviour)
                {
                    Wake(behaviour);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Activate(child.gameObject);
                }
            }
        }

        internal static void Wake(MonoBehaviour behaviour)
        {
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Send(behaviour, "Awake");
            }
            if (behaviour.enabled && behaviour)
            {
                Send(behaviour, "OnEnable");
            }
        }

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = new KeyValuePair<Type, string>(type, name + parameters);
            if (!methods.TryGetValue(key, out MethodInfo found))
            {
                for (Type t = type; found == null && t != null; t = t.BaseType)
                {
                    foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.Name == name && method.GetParameters().Length == parameters)
                        {
                            found = method;
                            break;
                        }
                    }
                }
                methods[key] = found;
            }
            return found;
        }

        /// <summary>
        /// Calls a script's method by name, as the engine sends its messages; what it throws is
        /// logged and the frame goes on.
        /// </summary>
        internal static void Send(MonoBehaviour target, string method, params object[] args)
        {
            MethodInfo found = FindMethod(target.GetType(), method, args.Length);
            if (found == null)
            {
                return;
            }
            try
            {
                object result = found.Invoke(target, args);
                if (result is IEnumerator routine)
                {
                    target.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>
        /// Runs a coroutine to its next yield; what it yields says when it goes on.
        /// </summary>
        internal static void Step(Coroutine coroutine)
        {
            coroutine.frame = frameCount;
            coroutine.atEndOfFrame = false;
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            coroutines.Remove(coroutine);
            if (!more)
            {
                return;
            }
            object current = coroutine.routine.Current;
            coroutine.due = current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
            coroutine.atEndOfFrame = current is WaitForEndOfFrame;
            coroutines.Add(coroutine);
        }

        static void Resume(Coroutine coroutine)
        {
            if (coroutine.owner && coroutine.owner.gameObject.activeInHierarchy)
            {
                Step(coroutine);
            }
            else
            {
                coroutines.Remove(coroutine);
            }
        }

        static void Dispatch<T>(GameObject go, Action<T, PointerEventData> handler, bool dragging)
        {
            var data = new PointerEventData { position = pointer, dragging = dragging };
            // Only the given object's own handlers run. Unity's event system instead walks up to
            // the nearest parent that has a handler when the pressed object has none.
            foreach (T target in go.GetComponents<T>())
            {
                if ((target as Behaviour) == null || (target as Behaviour).isActiveAndEnabled)
                {
                    handler(target, data);
                }
            }
        }

        /// <summary>A press on an object: its pointer-down handlers run.</summary>
        public static void Press(GameObject go)
        {
            Dispatch<IPointerDownHandler>(go, (h, d) => h.OnPointerDown(d), false);
        }

        /// <summary>One frame of dragging to a screen point: its drag handlers run.</summary>
        public static void Drag(GameObject go, Vector2 to)
        {
            pointer = to;
            Dispatch<IDragHandler>(go, (h, d) => h.OnDrag(d), true);
        }

        /// <summary>Letting go of an object: its pointer-up handlers run.</summary>
        public static void Release(GameObject go)
        {
            Dispatch<IPointerUpHandler>(go, (h, d) => h.OnPointerUp(d), false);
        }

        /// <summary>A click on an object, as the event system sends it.</summary>
        public static void Click(GameObject go)
        {
            Dispatch<IPointerClickHandler>(go, (h, d) => h.OnPointerClick(d), false);
        }

        /// <summary>
        /// Stands in for 2D physics: when both objects are active with an enabled collider, the
        /// first one's scripts get OnTriggerEnter2D (or OnTriggerStay2D) with the other's collider.
        /// </summary>
        public static bool Touch(GameObject item, GameObject target, bool stay = false)
        {
            Collider2D a = item.GetComponent<Collider2D>(), b = target.GetComponent<Collider2D>();
            // No Rigidbody2D is needed here, whereas Unity sends trigger messages only when at
            // least one of the two colliders has a Rigidbody2D.
            if (a == null || b == null || !a.isActiveAndEnabled || !b.isActiveAndEnabled)
            {
                return false;
            }
            // Only the first object's scripts get the message. Unity sends OnTriggerEnter2D and
            // OnTriggerStay2D to the scripts on both objects.
            foreach (MonoBehaviour behaviour in item.GetComponents<MonoBehaviour>())
            {
                Send(behaviour, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D", b);
            }
            return true;
        }
    }
}
