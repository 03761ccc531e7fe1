// Stand-in of the Unity engine, not Unity itself: only the members that the scripts and the example call,
// with Unity's rules for messages, coroutines, Instantiate/Destroy and 2D raycasts. Scene.Frame(dt) does the
// host's frame. No gravity, collisions, rendering or sound output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityScript.Lang { }

namespace UnityEngine
{
    public class Object
    {
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            var src = original as GameObject ?? ((Component)original).gameObject;
            var copy = new GameObject { tag = src.tag, layer = src.layer, active = src.active };
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = src.transform.localScale;
            Object result = copy;
            // Copies only the source's own components and not its children, unlike Unity, which
            // clones the whole hierarchy.
            foreach (var c in src.components)
            {
                var k = c.Clone();
                k.gameObject = copy;
                copy.components.Add(k);
                if (c == original) result = k;
            }
            return result;
        }

        /// <summary>
        /// Removes the object and its children from the scene at once, while Unity waits until the
        /// end of the frame; a component passed here stays in place, whereas Unity removes it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject g && Scene.objects.Remove(g))
                foreach (var c in g.transform.children) Destroy(c.gameObject);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool active = true;
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject()
        {
            transform = new Transform { gameObject = this };
            Scene.objects.Add(this);
        }

        public GameObject gameObject => this;

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A message that no behaviour handles is silently dropped, while Unity's default options
        /// log an error.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToList()) Scene.Call(b, methodName, value);
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            SendMessage(methodName, value);
            foreach (var c in transform.children.ToList()) if (c.gameObject.active) c.gameObject.BroadcastMessage(methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public void BroadcastMessage(string methodName, object value = null) => gameObject.BroadcastMessage(methodName, value);
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component { public bool enabled = true; }
    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        Vector3 local;
        Transform up;
        internal List<Transform> children = new List<Transform>();
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public Vector3 position
        {
            // A child is only offset from its parent's position; the parent's rotation and scale
            // are ignored, unlike Unity.
            get => up == null ? local : up.position + local;
            set => local = up == null ? value : value - up.position;
        }

        // As in Unity, a new parent keeps the world position.
        public Transform parent
        {
            get => up;
            set
            {
                var p = position;
                up?.children.Remove(this);
                up = value;
                value?.children.Add(this);
                position = p;
            }
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        // A body put to sleep loses its velocity, as in Box2D.
        public void Sleep() => velocity = new Vector2(0, 0);
    }

    // A box of size around its object.
    public class Collider2D : Behaviour { public Vector2 size = new Vector2(1, 1); }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> flags = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => flags[name] = value;
        public bool GetBool(string name) => flags.TryGetValue(name, out var v) && v;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float pitch = 1, volume = 1;
        /// <summary>
        /// Plays nothing, while Unity starts the clip.
        /// </summary>
        public void Play() { }
    }

    public struct RaycastHit2D { public Collider2D collider; }

    public static class Physics2D
    {
        // The nearest enabled collider on an active object of a layer in layerMask whose box the segment crosses.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y), best = float.MaxValue;
            var hit = new RaycastHit2D();
            foreach (var g in Scene.objects)
                if (g.active && (layerMask >> g.layer & 1) != 0)
                    foreach (var c in g.components.OfType<Collider2D>())
                    {
                        // The box is centred on the object's position with the collider's size
                        // alone, leaving out the transform scale and rotation that Unity applies.
                        Vector3 p = g.transform.position;
                        float a = 0, b = distance;
                        if (c.enabled && Slab(origin.x, direction.x / len, p.x, c.size.x / 2, ref a, ref b)
                            && Slab(origin.y, direction.y / len, p.y, c.size.y / 2, ref a, ref b) && a < best)
                        {
                            best = a;
                            hit.collider = c;
                        }
                    }
            return hit;
        }

        static bool Slab(float o, float d, float center, float half, ref float a, ref float b)
        {
            if (d == 0) return Math.Abs(o - center) <= half;
            float t1 = (center - half - o) / d, t2 = (center + half - o) / d;
            a = Math.Max(a, Math.Min(t1, t2));
            b = Math.Min(b, Math.Max(t1, t2));
            return a <= b;
        }
    }

    public static class Random
    {
        static readonly System.Random r = new System.Random();
        public static float Range(float min, float max) => min + (max - min) * r.Next(16777217) / 16777216f;
        public static int Range(int min, int max) => r.Next(min, max);
    }

    public static class Time { public static float deltaTime, time; }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 right => new Vector2(1, 0);
        public static Vector2 operator -(Vector2 v) => new Vector2(-v.x, -v.y);
        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator -(Vector3 v) => new Vector3(-v.x, -v.y, -v.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static float Distance(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public struct LayerMask
    {
        int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    // The host's side: the objects in the scene and one frame of it.
    public static class Scene
    {
        public static List<GameObject> objects = new List<GameObject>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<(MonoBehaviour b, IEnumerator e, float at)> routines = new List<(MonoBehaviour, IEnumerator, float)>();

        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            // FixedUpdate runs once per frame with the frame's dt, not at Unity's fixed timestep.
            Each("FixedUpdate");
            foreach (var g in objects)
                if (g.GetComponent<Rigidbody2D>() is Rigidbody2D body) g.transform.position += body.velocity * dt;
            Each("Update");
            Time.time += dt;
            foreach (var r in routines.ToList())
                if (r.at <= Time.time && routines.Remove(r) && objects.Contains(r.b.gameObject)) Run(r.b, r.e);
        }

        static void Each(string method)
        {
            // Only the object's own active flag is checked, so children of an inactive parent
            // still update, unlike Unity.
            foreach (var b in objects.Where(g => g.active).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                if (b.enabled && objects.Contains(b.gameObject))
                {
                    // Awake and OnEnable, which Unity calls before Start, never run.
                    if (started.Add(b)) Call(b, "Start", null);
                    Call(b, method, null);
                }
        }

        // A method with no parameter is called without the value; one that returns IEnumerator runs as a coroutine.
        internal static void Call(MonoBehaviour b, string method, object value)
        {
            var m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null && m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value }) is IEnumerator e) Run(b, e);
        }

        static void Run(MonoBehaviour b, IEnumerator e)
        {
            if (e.MoveNext()) routines.Add((b, e, Time.time + (e.Current is WaitForSeconds w ? w.seconds : 0)));
        }
    }
}
