// Stand-in for the Unity engine, which can't be had here: only the members that the game's scripts
// and the example host call, behaving as Unity documents them. Nothing is drawn.
// Engine is the host's side: the example builds the scene, calls Engine.Load once and then
// Engine.Frame for each frame of 1/60 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool loaded;
        internal static int frame;
        static List<Routine> routines = new List<Routine>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static List<Action> nextFrame = new List<Action>();

        class Routine { public MonoBehaviour owner; public IEnumerator body; public float until; public int frame; }

        /// <summary>Empties the scene, the clock, the touches and PlayerPrefs, as a fresh start of the game.</summary>
        public static void Clear()
        {
            objects.Clear(); routines.Clear(); touching.Clear(); nextFrame.Clear(); PlayerPrefs.values.Clear();
            loaded = false; frame = 0; Input.touches = new Touch[0];
        }

        /// <summary>Loads the built scene: Awake and OnEnable on what is active, then Start.</summary>
        public static void Load()
        {
            loaded = true;
            foreach (var go in objects.ToList()) if (go.transform.parent == null && go.activeSelf) Enable(go);
            Starts();
        }

        /// <summary>Queues a plug-in's callback for the next frame, as a service's answer reaches the game.</summary>
        public static void NextFrame(Action callback) => nextFrame.Add(callback);

        /// <summary>One frame: queued callbacks, Start where due, physics, triggers, Update, then coroutines.</summary>
        public static void Frame()
        {
            frame++;
            var due = nextFrame.ToList(); nextFrame.Clear(); due.ForEach(callback => callback());
            Starts();
            // Only gravity and velocity move a body here: a kinematic body stays put, though Unity
            // still moves one by its velocity, and solid colliders never push bodies apart as
            // Unity's solver would.
            foreach (var body in Active<Rigidbody2D>().Where(b => b.simulated && !b.isKinematic))
            {
                body.velocity += Physics2D.gravity * body.gravityScale * Time.deltaTime;
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
            Triggers();
            foreach (var b in Active<MonoBehaviour>()) if (b.isActiveAndEnabled) Send(b, "Update");
            foreach (var r in routines.ToList())
                if (routines.Contains(r) && r.frame < frame && Time.time >= r.until - 1e-4f) Step(r);
        }

        static List<T> Active<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        static void Starts()
        {
            foreach (var b in Active<MonoBehaviour>())
                if (b.isActiveAndEnabled && !b.started) { b.started = true; Send(b, "Start"); }
        }

        /// <summary>
        /// Only OnTriggerEnter2D is ever sent; Unity also sends OnTriggerStay2D, OnTriggerExit2D
        /// and, between solid colliders, OnCollisionEnter2D.
        /// </summary>
        static void Triggers()
        {
            var colliders = Active<Collider2D>().Where(c => c.enabled).Select(c => (collider: c, simulated: Simulated(c))).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    var ((a, aSimulated), (b, bSimulated)) = (colliders[i], colliders[j]);
                    if (!ReferenceEquals(a.gameObject, b.gameObject) && (a.isTrigger || b.isTrigger) && (aSimulated || bSimulated) && a.Overlaps(b))
                        now.Add((a, b));
                }
            var entered = now.Except(touching).ToList();
            touching = now;
            foreach (var (a, b) in entered)
            {
                Enter(a, b);
                Enter(b, a);
            }
        }

        static void Enter(Collider2D collider, Collider2D other)
        {
            foreach (var m in collider.gameObject.components.OfType<MonoBehaviour>().ToList()) Send(m, "OnTriggerEnter2D", other);
        }

        static bool Simulated(Collider2D collider)
        {
            for (var t = collider.transform; t != null; t = t.parent)
                if (t.GetComponent<Rigidbody2D>() is Rigidbody2D body) return body.simulated;
            return false;
        }

        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.isActiveAndEnabled) Send(b, "OnEnable");
        }

        internal static void Enable(GameObject go)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToList()) Wake(b);
            foreach (var child in go.transform.children.ToList()) if (child.gameObject.activeSelf) Enable(child.gameObject);
        }

        /// <summary>
        /// Deactivating sends no OnDisable, unlike Unity, which calls it on each enabled script of
        /// the hierarchy that goes inactive; here only the coroutines of inactive objects are
        /// dropped.
        /// </summary>
        internal static void Disable() => routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);

        internal static void Run(MonoBehaviour owner, IEnumerator body) => Step(new Routine { owner = owner, body = body });

        internal static void Stop(IEnumerator body) => routines.RemoveAll(r => r.body == body);

        static void Step(Routine r)
        {
            if (!r.body.MoveNext() || !r.owner.gameObject.activeInHierarchy) { routines.Remove(r); return; }
            // Any yielded value but WaitForSeconds, a yielded IEnumerator included, resumes on the
            // next frame, while Unity runs a yielded IEnumerator to its end first.
            r.until = r.body.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            r.frame = frame;
            if (!routines.Contains(r)) routines.Add(r);
        }

        /// <summary>Copies a GameObject with its children and components; references inside the copied hierarchy point at the copies.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original, null, map);
            copy.name += "(Clone)";
            foreach (var (from, to) in map)
                if (from is Component c && !(c is Transform)) CopyFields(c, (Component)to, map);
            if (loaded && copy.activeSelf) Enable(copy);
            return copy;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag, active = original.activeSelf };
            Transform from = original.transform, to = go.transform;
            to.localPosition = from.localPosition; to.localRotation = from.localRotation; to.localScale = from.localScale;
            if (parent != null) { to.parent = parent; parent.children.Add(to); }
            map[original] = go; map[from] = to;
            foreach (var c in original.components) if (!(c is Transform)) map[c] = go.Add(c.GetType());
            foreach (var child in from.children) Copy(child.gameObject, to, map);
            return go;
        }

        // Unity copies serialized fields: public or [SerializeField] ones in scripts, the engine's own state in its components.
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && (t.Assembly == typeof(Engine).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                    {
                        var value = f.GetValue(from);
                        f.SetValue(to, value is Object o && map.TryGetValue(o, out var mapped) ? mapped : value);
                    }
        }
    }

    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original) => Engine.Clone(original);

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Component =>
            Engine.objects.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>
        /// Only a null reference gives false; Unity also gives false for a destroyed object, and
        /// this stub has no way to destroy one.
        /// </summary>
        public static implicit operator bool(Object o) => o is not null;
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Add(typeof(Transform));
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component
        {
            var c = (T)Add(typeof(T));
            if (Engine.loaded && c is MonoBehaviour b && activeInHierarchy) Engine.Wake(b);
            return c;
        }

        internal Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public void SetActive(bool value)
        {
            if (value == active) return;
            bool was = activeInHierarchy;
            active = value;
            if (!Engine.loaded || was == activeInHierarchy) return;
            if (value) Engine.Enable(this); else Engine.Disable();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public new string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so switching it sends no OnEnable or OnDisable, unlike Unity's enabled
        /// property.
        /// </summary>
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;

        /// <summary>
        /// Returns nothing, where Unity returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.Stop(routine);
        public static void print(object message) => Debug.Log(message);
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get; internal set; }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition);
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 p = Quaternion.Inverse(parent.rotation) * (value - parent.position), s = parent.lossyScale;
                localPosition = new Vector3(p.x / s.x, p.y / s.y, p.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value.x, value.y, value.z); }

        public void Translate(Vector3 translation) => position += rotation * translation;
        public void Rotate(float x, float y, float z) => localRotation *= Quaternion.Euler(x, y, z);

        public void SetParent(Transform newParent)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            position = p;
            rotation = r;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Unity turns about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);

        static Quaternion Axis(float ax, float ay, float az, float degrees)
        {
            float half = degrees * Mathf.Deg2Rad / 2, sin = MathF.Sin(half);
            return new Quaternion(ax * sin, ay * sin, az * sin, MathF.Cos(half));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(r.x, r.y, r.z);
        }

        /// <summary>Interpolates along the shorter way and normalizes the result.</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -t : t, u = 1 - t;
            var q = new Quaternion(u * a.x + s * b.x, u * a.y + s * b.y, u * a.z + s * b.z, u * a.w + s * b.w);
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        public Vector3 eulerAngles => new Vector3(
            Degrees(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1))),
            Degrees(MathF.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
            Degrees(MathF.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));

        static float Degrees(float radians) => (radians * Mathf.Rad2Deg + 360) % 360;
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180, Rad2Deg = 180 / MathF.PI;
        public static float Abs(float f) => Math.Abs(f);
        public static float Sign(float f) => f >= 0 ? 1 : -1;
        public static float Clamp01(float f) => Math.Clamp(f, 0, 1);
    }

    public static class Random
    {
        static readonly System.Random source = new System.Random();
        public static int Range(int min, int max) => source.Next(min, max);
        public static float Range(float min, float max) => min + (float)(source.Next(int.MaxValue) / (double)(int.MaxValue - 1)) * (max - min);
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly 1/60 s, so 60 frames make Time.time 1; Unity measures the real
        /// length of each frame.
        /// </summary>
        public static float deltaTime => 1 / 60f;
        public static float time => Engine.frame / 60f;
    }

    /// <summary>Kept in memory, so each start is a fresh install.</summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values = new Dictionary<string, int>();
        public static int GetInt(string key) => values.TryGetValue(key, out var v) ? v : 0;
        public static void SetInt(string key, int value) => values[key] = value;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Aspect is a plain value, 16/9 unless set; Unity derives it from the screen or target
        /// size until a script sets it.
        /// </summary>
        public float orthographicSize = 5, aspect = 16f / 9;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch { public TouchPhase phase; }

    /// <summary>The host sets the touches of each frame.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
    }

    public enum ForceMode2D { Force, Impulse }

    /// <summary>Mass 1: an impulse adds to the velocity as it is.</summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic, simulated = true;
        public float gravityScale = 1;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (simulated && !isKinematic) velocity += mode == ForceMode2D.Impulse ? force : force * Time.deltaTime;
        }
    }

    /// <summary>Overlap is tested on axis-aligned shapes: boxes and capsules by their size, circles by their radius.</summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        internal abstract Vector2 Half { get; }
        internal virtual float Round => 0;

        protected Vector2 Scaled(Vector2 size)
        {
            Vector3 s = transform.lossyScale;
            return new Vector2(size.x * Math.Abs(s.x), size.y * Math.Abs(s.y)) * 0.5f;
        }

        internal bool Overlaps(Collider2D other)
        {
            Vector3 d = transform.position - other.transform.position;
            float dx = Math.Max(0, Math.Abs(d.x) - Half.x - other.Half.x), dy = Math.Max(0, Math.Abs(d.y) - Half.y - other.Half.y);
            float r = Round + other.Round;
            return dx * dx + dy * dy <= r * r;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Half => Scaled(size);
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// Tested as its bounding box, so the corners count as touching, unlike Unity's rounded
        /// capsule.
        /// </summary>
        internal override Vector2 Half => Scaled(size);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Half => Vector2.zero;
        internal override float Round => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));
    }

    public class ParticleSystem : Component
    {
        bool loop = true;
        /// <summary>
        /// Starts false and never plays by itself, while a Unity system with its default Play On
        /// Awake starts playing when enabled; Play, Pause and Stop only flip this flag, making no
        /// particles and leaving child systems alone.
        /// </summary>
        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public bool loop { get => system.loop; set => system.loop = value; }
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Does nothing here; Unity puts the animator into playback mode.
        /// </summary>
        public void StartPlayback() { }
    }

    public static class Social
    {
        public static SocialPlatforms.ISocialPlatform Active { get; set; }
        public static SocialPlatforms.ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        UnityAction calls;
        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }

    public class UnityEvent<T0, T1>
    {
        UnityAction<T0, T1> calls;
        public void AddListener(UnityAction<T0, T1> call) => calls += call;
        public void Invoke(T0 arg0, T1 arg1) => calls?.Invoke(arg0, arg1);
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        long value { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class Score : IScore
    {
        /// <summary>
        /// The board ID is dropped; Unity's Score keeps it.
        /// </summary>
        public Score(string leaderboardID, long value) => this.value = value;
        public long value { get; }
    }
}
