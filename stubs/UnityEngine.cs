// Stand-in for the Unity engine (UnityEngine): a plain object tree, frame loop and value types,
// with only the members that the game's scripts call, so that they run without the engine.
// EngineLoop is the one entry that Unity keeps to itself: the host registers scene builders and
// runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        internal bool keepOnLoad;
        private string objName = string.Empty;

        public virtual string name
        {
            get { return objName; }
            set { objName = value; }
        }

        private static bool isNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            if (isNull(a) || isNull(b))
                return isNull(a) && isNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && isNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // The type's short name is used, as in Car (GameObject), whereas Unity writes the full
            // name, as in Car (UnityEngine.GameObject).
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj)
        {
            if (!isNull(obj))
                EngineLoop.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!isNull(obj))
                obj.destroyNow();
        }

        internal virtual void destroyNow()
        {
            destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // For an object under a parent, the whole root hierarchy is kept here. Unity applies
            // DontDestroyOnLoad only to root objects and warns for any other.
            if (go != null)
                go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = cloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Value is Component c && !(c is Transform))
                    copyFields(pair.Key, c, map);
            }
            clone.transform.SetParent(parent, false);
            clone.name = source.name + "(Clone)";
            EngineLoop.awakeTree(clone);
            return original is GameObject ? clone : map[original];
        }

        private static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.activeSelfValue = source.activeSelf;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                map[c] = copy;
                go.attach(copy);
            }
            foreach (Transform child in source.transform.children)
            {
                cloneTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        // Serialized fields are copied, references into the cloned tree point at the clone, and
        // serializable classes are copied deeply, as Unity's Instantiate does.
        private static void copyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                // Every instance field is copied, private and non-serialized ones included.
                // Unity's Instantiate copies only serialized fields and leaves the rest of the
                // clone at the values its own construction gives.
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    f.SetValue(to, copyValue(f.GetValue(from), map));
                }
            }
        }

        private static object copyValue(object v, Dictionary<Object, Object> map)
        {
            // A null field stays null in the clone. Unity's serializer never leaves a field of a
            // serializable class null, so there the clone would get a new instance.
            if (v == null || v is Delegate)
                return null;
            if (v is Object o)
                return map.TryGetValue(o, out Object n) ? n : o;
            if (v is Events.UnityEventBase)
                return Activator.CreateInstance(v.GetType());
            if (v is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(copyValue(a.GetValue(i), map), i);
                return copy;
            }
            Type t = v.GetType();
            if (t.IsClass && t != typeof(string) && t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(t);
                copyFields(v, copy, map);
                return copy;
            }
            return v;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            // Only components are searched, so FindObjectsOfType<GameObject>() gives an empty
            // array here, while Unity returns every active GameObject.
            foreach (Component c in EngineLoop.components)
            {
                if (c is T t && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
                    found.Add(t);
            }
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            attach(transform);
            EngineLoop.roots.Add(this);
            foreach (Type t in components)
            {
                // Components named in the constructor are attached without Awake. In Unity,
                // creating an active GameObject with component types calls their Awake at once, as
                // AddComponent does.
                if (t != typeof(RectTransform))
                    attach((Component)Activator.CreateInstance(t));
            }
        }

        internal void attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            EngineLoop.components.Add(c);
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get { return !destroyed && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Activation only awakes behaviours that are not yet awoken. No OnEnable or OnDisable
            // is ever sent here, whereas Unity sends OnEnable when an object becomes active and
            // OnDisable when it becomes inactive.
            activeSelfValue = value;
            if (activeInHierarchy)
                EngineLoop.awakeTree(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                    return t;
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                    found.Add(t);
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            attach(c);
            if (activeInHierarchy)
                EngineLoop.awake(c);
            return c;
        }

        public static GameObject Find(string path)
        {
            // Without a slash, only root objects are matched by name, inactive ones included.
            // Unity's GameObject.Find searches the whole hierarchy for an active object of that
            // name.
            string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject root in EngineLoop.roots)
            {
                if (root.name == parts[0] && !root.destroyed)
                {
                    Transform t = parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
                    if (t != null)
                        return t.gameObject;
                }
            }
            return null;
        }

        internal override void destroyNow()
        {
            if (destroyed)
                return;
            foreach (Transform child in new List<Transform>(transform.children))
                child.gameObject.destroyNow();
            foreach (Component c in new List<Component>(components))
                c.destroyNow();
            transform.SetParent(null, false);
            EngineLoop.roots.Remove(this);
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal override void destroyNow()
        {
            if (destroyed)
                return;
            if (this is MonoBehaviour mb && mb.awoken)
                EngineLoop.send(mb, "OnDestroy");
            destroyed = true;
            gameObject.components.Remove(this);
            EngineLoop.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;

        public bool isActiveAndEnabled
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float resumeAt;
        internal bool done;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The coroutine starts even when the object is inactive. Unity refuses to start a
            // coroutine on an inactive GameObject and logs an error.
            var co = new Coroutine { owner = this };
            co.stack.Push(routine);
            EngineLoop.coroutines.Add(co);
            EngineLoop.step(co);
            return co;
        }
    }

    /// <summary>
    /// The host's entry into the engine: scenes are built by registered builders, and frames run
    /// Start, FixedUpdate, Update, coroutines, end-of-frame destruction and a pending scene load.
    /// </summary>
    public static class EngineLoop
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pendingScene;
        internal static AsyncOperation pendingOperation;
        private static bool building;
        private static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        public static void registerScene(string name, Action build)
        {
            scenes[name] = build;
        }

        internal static void send(MonoBehaviour mb, string message)
        {
            string key = mb.GetType().FullName + "." + message;
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m != null)
            {
                try
                {
                    m.Invoke(mb, null);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        internal static void awake(Component c)
        {
            if (building || !(c is MonoBehaviour mb) || mb.awoken || mb.destroyed)
                return;
            mb.awoken = true;
            send(mb, "Awake");
        }

        internal static void awakeTree(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in new List<Component>(go.components))
                awake(c);
            foreach (Transform child in new List<Transform>(go.transform.children))
                awakeTree(child.gameObject);
        }

        /// <summary>Runs one frame of the given length in seconds.</summary>
        public static void runFrame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    send(mb, "Start");
                }
            }
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.started && !mb.destroyed && mb.isActiveAndEnabled)
                {
                    // Each behaviour gets exactly one FixedUpdate, right before its own Update, in
                    // every frame. Unity runs FixedUpdate on a fixed time step, zero or more times
                    // per frame and for all behaviours before any Update. Unity also sends
                    // LateUpdate, which is never sent here.
                    send(mb, "FixedUpdate");
                    if (!mb.destroyed && mb.isActiveAndEnabled)
                        send(mb, "Update");
                }
            }
            // A yielded value of any other kind, such as a number, matches none of the tests
            // below, so the coroutine stays waiting for good. Unity resumes such a coroutine on
            // the next frame.
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                    co.done = true;
                else if (co.wait == null
                    || (co.wait is WaitForSeconds && Time.time >= co.resumeAt)
                    || (co.wait is AsyncOperation op && op.isDone)
                    || (co.wait is Coroutine inner && inner.done))
                    step(co);
            }
            coroutines.RemoveAll(co => co.done);
            foreach (Object o in destroyQueue.ToArray())
                Object.DestroyImmediate(o);
            destroyQueue.Clear();
            if (pendingScene != null)
                loadScene();
        }

        internal static void step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = top.Current;
                if (co.wait is WaitForSeconds w)
                    co.resumeAt = Time.time + w.seconds;
                return;
            }
            co.done = true;
        }

        private static void loadScene()
        {
            string name = pendingScene;
            AsyncOperation op = pendingOperation;
            pendingScene = null;
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.keepOnLoad)
                    Object.DestroyImmediate(root);
            }
            int first = components.Count;
            building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            Application.loadedLevelName = name;
            foreach (Component c in components.GetRange(first, components.Count - first))
            {
                if (c.gameObject.activeInHierarchy)
                    awake(c);
            }
            op.progress = 1f;
            op.isDone = true;
        }

        /// <summary>Calls OnDrawGizmos on every active behaviour, as the editor's scene view does.</summary>
        public static void drawGizmos()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.isActiveAndEnabled)
                    send(mb, "OnDrawGizmos");
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentValue;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get { return parentValue == null ? this : parentValue.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            if (parentValue != null)
                parentValue.children.Remove(this);
            else
                EngineLoop.roots.Remove(gameObject);
            parentValue = p;
            if (p != null)
                p.children.Add(this);
            else if (!destroyed && !gameObject.destroyed)
                EngineLoop.roots.Add(gameObject);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public Transform Find(string path)
        {
            Transform cur = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in cur.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                cur = next;
            }
            return cur;
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.position + parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition); }
            set
            {
                if (parentValue == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 s = parentValue.lossyScale;
                Vector3 p = Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position);
                localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        public Vector3 InverseTransformDirection(Vector3 direction)
        {
            return Quaternion.Inverse(rotation) * direction;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // The anchored position maps straight onto the x and y of localPosition. In Unity it
            // is the pivot's offset from the anchor reference point, which matches the local
            // position only for some anchor and pivot setups.
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return string.Format("({0:F1}, {1:F1})", x, y);
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float magnitude
        {
            get { return (float)Math.Sqrt(x * x + y * y + z * z); }
        }

        public Vector3 normalized
        {
            get { float m = magnitude; return m > 1e-5f ? this / m : zero; }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        /// <summary>The angle in degrees between two directions.</summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            // A zero vector normalizes to zero, which gives a dot product of 0 and so 90 degrees;
            // for example, Angle(zero, up) is 90 here. Unity's Vector3.Angle returns 0 when either
            // vector is near zero length.
            float d = Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f);
            return (float)(Math.Acos(d) * 180.0 / Math.PI);
        }

        public override string ToString()
        {
            return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2f;
            return v + t * q.w + Vector3.Cross(u, t);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        /// <summary>Rotation about z, then x, then y, in degrees, as Unity applies Euler angles.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 a = from.normalized, b = to.normalized;
            float d = Vector3.Dot(a, b);
            if (d < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(new Vector3(1, 0, 0), a);
                if (axis.magnitude < 1e-5f)
                    axis = Vector3.Cross(Vector3.up, a);
                return AngleAxis(180f, axis);
            }
            Vector3 c = Vector3.Cross(a, b);
            var q = new Quaternion(c.x, c.y, c.z, 1f + d);
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }

        public override string ToString()
        {
            return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
    }

    public static class Random
    {
        private static System.Random rng = new System.Random();

        /// <summary>An int from min up to, not including, max.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : rng.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // The result can equal min but never max, because NextDouble stays below 1. Unity's
            // float Range may return max as well.
            return min + (float)rng.NextDouble() * (max - min);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1f;
        public static float time;
    }

    public static class Screen
    {
        public static int width = 1280;
        public static int height = 720;
        public static int sleepTimeout;

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class QualitySettings
    {
        public static int antiAliasing;
    }

    public static class Application
    {
        public static bool runInBackground;
        public static int targetFrameRate;
        public static bool isPlaying = true;
        public static string loadedLevelName = string.Empty;

        /// <summary>The application ends: as the engine does at quit, PlayerPrefs are written to their file.</summary>
        public static void Quit()
        {
            // Nothing else happens: frames run on for as long as the host calls runFrame, whereas
            // a built Unity player closes on Quit.
            PlayerPrefs.Save();
        }

        /// <summary>The scene is built by the builder that the host registered, at the end of this frame.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            // An unregistered name throws here. Unity logs an error that the scene is not in the
            // build and loads nothing.
            if (!EngineLoop.scenes.ContainsKey(name))
                throw new ArgumentException("Scene '" + name + "' is not registered.");
            EngineLoop.pendingScene = name;
            EngineLoop.pendingOperation = new AsyncOperation();
            return EngineLoop.pendingOperation;
        }

        public static void OpenURL(string url)
        {
            // The URL is only printed, where Unity hands it to the system to open.
            Console.WriteLine("open url: " + url);
        }
    }

    /// <summary>
    /// Values kept in memory by type, as Unity keeps them; Save() writes them to the file that
    /// `path` names (by default the GAME_PREFS setting, else playerprefs.json in the working
    /// folder), and the first read loads that file.
    /// </summary>
    public static class PlayerPrefs
    {
        public class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        public static string path = Environment.GetEnvironmentVariable("GAME_PREFS") ?? "playerprefs.json";
        private static Store store;

        private static Store data
        {
            get
            {
                if (store == null)
                    store = File.Exists(path) ? System.Text.Json.JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) : new Store();
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return data.floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        // A key holds one type: setting it under another type drops the old value.
        public static void SetInt(string key, int value) { DeleteKey(key); data.ints[key] = value; }
        public static void SetFloat(string key, float value) { DeleteKey(key); data.floats[key] = value; }
        public static void SetString(string key, string value) { DeleteKey(key); data.strings[key] = value; }

        public static void DeleteKey(string key)
        {
            data.ints.Remove(key);
            data.floats.Remove(key);
            data.strings.Remove(key);
        }

        public static void Save()
        {
            File.WriteAllText(path, System.Text.Json.JsonSerializer.Serialize(data));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        /// <summary>Reads Resources/&lt;path&gt;.json or .txt beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            foreach (string ext in new[] { ".json", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
                // Only text loads here: for a T that is neither TextAsset nor Object, the cast
                // gives null. Unity's Resources.Load also loads sprites, prefabs and other asset
                // types.
                if (File.Exists(file))
                    return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) } as T;
            }
            return null;
        }

        /// <summary>
        /// Does nothing and returns void. Unity's version frees unreferenced assets and returns an
        /// AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("log: " + message); }
        public static void LogWarning(object message) { Console.WriteLine("warning: " + message); }
    }

    public static class Input
    {
        /// <summary>The device's tilt; the host sets it.</summary>
        public static Vector3 acceleration { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        DownArrow = 274,
    }

    /// <summary>Gizmos have no scene view here: each drawing is printed.</summary>
    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
            Console.WriteLine("gizmo: cube " + center + " size " + size + " " + color);
        }

        public static void DrawIcon(Vector3 center, string name, bool allowScaling)
        {
            Console.WriteLine("gizmo: icon " + name + " at " + center);
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            // The first active, enabled camera found is returned, whatever its tag. Unity's
            // Camera.main gives the first enabled camera tagged MainCamera.
            get { Camera[] cams = FindObjectsOfType<Camera>(); return cams.Length > 0 ? cams[0] : null; }
        }
    }

    /// <summary>Nothing is animated here.</summary>
    public class Animator : Behaviour
    {
        public void Play(string stateName) { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial = new Material();
        private Material own;
        public int lightmapIndex = -1;
        public Vector4 lightmapScaleOffset = new Vector4(1, 1, 0, 0);

        /// <summary>As in Unity, the first use gives this renderer its own copy of the material.</summary>
        public Material material
        {
            get
            {
                // Only the name and colour pass to the copy, and the name stays as it is. Unity
                // copies the whole material and adds (Instance) to its name.
                if (own == null)
                    own = new Material { name = sharedMaterial.name, color = sharedMaterial.color };
                return own;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Sprite : Object { }

    public class LensFlare : Behaviour { }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>Linear between keys, held at the end values outside them.</summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    // Segments here are straight lines. Unity's AnimationCurve interpolates with
                    // Hermite curves shaped by each key's tangents, so values between keys differ
                    // unless those tangents make the segment straight. For keys (0,0) and (2,4),
                    // Evaluate(1) gives 0 + 4 × 1 / 2 = 2 here.
                    return a.value + (b.value - a.value) * (time - a.time) / (b.time - a.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public class HideInInspector : Attribute { }

    public class ExecuteInEditMode : Attribute { }

    public class RequireComponent : Attribute
    {
        /// <summary>
        /// The type argument is ignored. Unity adds the named component automatically when a script
        /// carrying this attribute is added to a GameObject.
        /// </summary>
        public RequireComponent(Type type) { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase { }

    public class UnityEvent : UnityEventBase
    {
        private UnityAction calls;

        public void AddListener(UnityAction call) { calls += call; }

        public void Invoke()
        {
            if (calls != null)
                calls();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) { calls += call; }

        public void Invoke(T0 arg0)
        {
            if (calls != null)
                calls(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
