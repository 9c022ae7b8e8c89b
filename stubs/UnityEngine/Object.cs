// Stand-in for Unity's object model: objects with Unity's fake null, game objects, components,
// transforms, messages found by name, coroutines, and Engine, the frame loop Unity itself runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// Object model plus Engine.Frame, which each 0.02 s frame runs Start, one FixedUpdate, the
    /// physics step, Update, coroutine resumes, due destroys and changed screen lines in that
    /// order, where Unity may run several fixed steps or none in a frame and also sends Awake,
    /// LateUpdate and OnDisable, which this loop does not send.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && (object)a == b; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Copies a game object with its children and components; references inside the copy point
        /// at the copy, and the copy starts as a new object.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<Object, Object>();
            // Unlike Unity, the copy gets no Awake or OnEnable here; a copied behaviour first
            // hears Start on the next Frame.
            var copy = Engine.Copy((GameObject)original, map);
            copy.name += "(Clone)";
            foreach (var c in map.Values.OfType<Component>())
                for (var t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.ContainsKey(o))
                            f.SetValue(c, map[o]);
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var copy = (GameObject)Instantiate(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj, float t = 0)
        {
            // Unlike Unity, which can destroy a single component, this cast makes Destroy throw
            // InvalidCastException for anything but a game object.
            Engine.destroyAt.Add(new KeyValuePair<GameObject, float>((GameObject)obj, Time.time + t));
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Deactivation stops the coroutines below; activation sends OnEnable to enabled behaviours.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == activeSelf)
                return;
            activeSelf = value;
            foreach (var b in GetComponentsInChildren<MonoBehaviour>())
                if (!b.gameObject.activeInHierarchy)
                    b.StopAllCoroutines();
                else if (value && b.enabled)
                    Engine.Send(b, "OnEnable");
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class { return components.OfType<T>().FirstOrDefault(); }
        public T GetComponentInChildren<T>() where T : class { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>
        /// Inactive children are searched too, unlike Unity, whose GetComponentsInChildren and
        /// GetComponentInChildren skip inactive objects by default.
        /// </summary>
        public IEnumerable<T> GetComponentsInChildren<T>() where T : class
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>()));
        }

        public void SendMessage(string methodName, object value = null)
        {
            // A message no behaviour has is dropped without a word here, where Unity's SendMessage
            // logs an error by default.
            foreach (var b in components.OfType<MonoBehaviour>().ToList())
                Engine.Send(b, methodName, value);
        }

        /// <summary>
        /// Only an exact whole name matches, unlike Unity, which also reads a name with slashes as
        /// a path.
        /// </summary>
        public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy); }
        /// <summary>
        /// A tag that is not defined gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray(); }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        internal string shownLine;

        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }

        /// <summary>
        /// The line a renderer would show for this component, or null when it shows nothing.
        /// </summary>
        internal virtual string Shown() { return null; }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (value && !isEnabled && gameObject.activeInHierarchy)
                {
                    isEnabled = true;
                    Engine.Send(this, "OnEnable");
                }
                isEnabled = value;
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        class Routine { public IEnumerator steps; public float until; public int frame; }

        internal bool started;
        List<Routine> routines = new List<Routine>();

        /// <summary>
        /// Runs the routine to its first yield at once; the rest runs after the frame's Updates.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var r = new Routine { steps = routine };
            routines.Add(r);
            Step(r);
        }

        public void StopAllCoroutines() { routines = new List<Routine>(); }

        void Step(Routine r)
        {
            if (!r.steps.MoveNext())
            {
                routines.Remove(r);
                return;
            }
            var wait = r.steps.Current as WaitForSeconds;
            r.until = wait == null ? 0 : Time.time + wait.seconds;
            r.frame = Engine.frame;
        }

        internal void RunCoroutines()
        {
            foreach (var r in routines.ToList())
                if (routines.Contains(r) && r.frame < Engine.frame && r.until <= Time.time + 0.0001f)
                    Step(r);
        }

        internal void Reset()
        {
            started = false;
            routines = new List<Routine>();
        }
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Setting the parent keeps the world position and rotation.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentTransform != null)
                    parentTransform.children.Remove(this);
                parentTransform = value;
                if (value != null)
                    value.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            // Only the parent's own localScale is applied, not the scale of ancestors above it,
            // unlike Unity, which uses the whole inherited scale.
            get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.localScale, localPosition); }
            set
            {
                if (parent == null)
                    localPosition = value;
                else
                {
                    Vector3 v = Quaternion.Inverse(parent.rotation) * (value - parent.position);
                    localPosition = new Vector3(v.x / parent.localScale.x, v.y / parent.localScale.y, v.z / parent.localScale.z);
                }
            }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
        public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }
    }

    /// <summary>
    /// The engine's loop, which Unity runs and the host calls here: one frame is 0.02 real seconds
    /// with one fixed step.
    /// </summary>
    public static class Engine
    {
        public const float FRAME = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<KeyValuePair<GameObject, float>> destroyAt = new List<KeyValuePair<GameObject, float>>();
        internal static int frame;
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static string lastLine;
        static int repeats;

        internal static IEnumerable<T> All<T>() where T : Component
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToList();
        }

        static bool Runs(MonoBehaviour b) { return b.enabled && b.gameObject.activeInHierarchy; }

        public static void Frame()
        {
            frame++;
            Time.time += Time.deltaTime;
            foreach (var b in All<MonoBehaviour>())
                if (!b.started && Runs(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (var b in All<MonoBehaviour>().Where(b => b.started && Runs(b)))
                if (Runs(b))
                    Send(b, "FixedUpdate");
            Physics.Step();
            foreach (var b in All<MonoBehaviour>().Where(b => b.started && Runs(b)))
                if (Runs(b))
                    Send(b, "Update");
            foreach (var b in All<MonoBehaviour>())
                b.RunCoroutines();
            foreach (var d in destroyAt.Where(d => d.Value <= Time.time).ToList())
            {
                destroyAt.Remove(d);
                DestroyNow(d.Key);
            }
            foreach (var c in objects.SelectMany(o => o.components).ToList())
            {
                string line = c.gameObject.activeInHierarchy ? c.Shown() : null;
                if (line != null && line != c.shownLine)
                    Print(line);
                c.shownLine = line;
            }
            Input.keyUp = null;
        }

        /// <summary>
        /// Runs frames for this many real seconds.
        /// </summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - FRAME / 2; t += FRAME)
                Frame();
            Flush();
        }

        /// <summary>
        /// Destroys every object, so a new scene can be built.
        /// </summary>
        public static void Reset()
        {
            foreach (var o in objects.ToList())
                DestroyNow(o);
            objects.Clear();
            destroyAt.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            Application.isQuitting = false;
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (var b in go.GetComponentsInChildren<MonoBehaviour>().ToList())
            {
                b.StopAllCoroutines();
                if (b.started)
                    Send(b, "OnDestroy");
            }
            foreach (var c in go.GetComponentsInChildren<Component>().ToList())
            {
                c.destroyed = true;
                c.gameObject.destroyed = true;
                objects.Remove(c.gameObject);
            }
            if (go.transform.parent != null)
                go.transform.parent.children.Remove(go.transform);
        }

        internal static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            copy.components.Clear();
            map[original] = copy;
            foreach (var c in original.components)
            {
                // MemberwiseClone copies fields shallowly, so a list or array field stays shared
                // between original and copy, unlike Unity, which copies serialized collections.
                var clone = (Component)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null);
                clone.gameObject = copy;
                clone.shownLine = null;
                if (clone is MonoBehaviour)
                    ((MonoBehaviour)clone).Reset();
                copy.components.Add(clone);
                map[c] = clone;
            }
            copy.transform = (Transform)map[original.transform];
            copy.transform.children = new List<Transform>();
            copy.transform.parent = null;
            foreach (var child in original.transform.children)
            {
                var childCopy = Copy(child.gameObject, map).transform;
                childCopy.parent = copy.transform;
                childCopy.localPosition = child.localPosition;
                childCopy.localRotation = child.localRotation;
            }
            return copy;
        }

        /// <summary>
        /// Calls a message by name whatever its access, the most derived first; a call with an
        /// argument also reaches a method with none.
        /// </summary>
        internal static void Send(Component c, string name, object arg = null)
        {
            string key = c.GetType().FullName + "." + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (var t = c.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                methods[key] = m;
            }
            if (m == null)
                return;
            try
            {
                m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Prints what a screen, speaker, browser or phone would show; a line repeated at once is
        /// counted, not printed again.
        /// </summary>
        public static void Print(string line)
        {
            if (line == lastLine)
            {
                repeats++;
                return;
            }
            Flush();
            Console.WriteLine(line);
            lastLine = line;
        }

        public static void Flush()
        {
            if (repeats > 0)
                Console.WriteLine("  (x" + (repeats + 1) + ")");
            repeats = 0;
            lastLine = null;
        }
    }
}
