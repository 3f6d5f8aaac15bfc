// Stand-in for the Unity engine's scene components: Transform, the camera and visibility, meshes,
// renderers, colliders and trigger contacts, as far as the game's scripts use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Vector3 lp = Vector3.zero, ls = Vector3.one;
        internal Quaternion lr = Quaternion.identity;
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        internal override void CopyFrom(Component source, Func<object, object> map) { }

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public Transform root => parentT == null ? this : parentT.root;

        /// <summary>Keeps the world position, rotation and scale when worldStays.</summary>
        public void SetParent(Transform p, bool worldStays)
        {
            Vector3 wp = position, sc = lossyScale;
            var wr = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (!worldStays) return;
            position = wp;
            rotation = wr;
            var ps = p == null ? Vector3.one : p.lossyScale;
            ls = new Vector3(sc.x / ps.x, sc.y / ps.y, sc.z / ps.z);
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        /// <summary>Kept of unit length, as the engine keeps it.</summary>
        public Quaternion localRotation { get => lr; set => lr = value.Normalized(); }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
        /// <summary>The largest world scale on any axis, as bounds and sphere colliders use it.</summary>
        internal float MaxScale { get { var s = lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
        public Vector3 position
        {
            get => parentT == null ? lp : parentT.TransformPoint(lp);
            set => lp = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? lr : parentT.rotation * lr;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
        }

        /// <summary>Moves along the object's own axes.</summary>
        public void Translate(Vector3 t) => position += rotation * t;
        /// <summary>Turns by Euler degrees about the object's own axes.</summary>
        public void Rotate(Vector3 euler) => localRotation = lr * Quaternion.Euler(euler);
        public void LookAt(Vector3 target) => rotation = Quaternion.LookRotation(target - position, Vector3.up);
        public void LookAt(Transform target) => LookAt(target.position);

        /// <summary>A child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
            return t;
        }
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        /// <summary>
        /// Unlike Unity, where color is the "_Color" property, this stub keeps color apart from the
        /// SetColor table, so SetColor("_Color", c) leaves it unchanged.
        /// </summary>
        public Color color = Color.white;
        public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : color;
        public void SetColor(string property, Color c) => colors[property] = c;
        internal Material Copy()
        {
            var m = new Material { name = name, color = color };
            foreach (var kv in colors) m.colors[kv.Key] = kv.Value;
            return m;
        }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        /// <summary>The radius of the drawn bounds in local units, for the camera's view test.</summary>
        public float boundsRadius = 0.5f;
        public Material sharedMaterial;
        [NonSerialized] bool ownMaterial;
        [NonSerialized] bool wasVisible;

        /// <summary>This renderer's own material, copied from the shared one on first use.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) { sharedMaterial = sharedMaterial?.Copy() ?? new Material(); ownMaterial = true; }
                return sharedMaterial;
            }
        }

        /// <summary>
        /// Unlike Unity, where any camera counts, this stub tests only against Camera.main, with a
        /// sphere of boundsRadius scaled by the largest world scale.
        /// </summary>
        public bool isVisible => VisibleTo(Camera.main);

        bool VisibleTo(Camera cam)
            => enabled && go.activeInHierarchy && cam != null && cam.InView(transform.position, boundsRadius * transform.MaxScale);

        /// <summary>Sends OnBecameVisible and OnBecameInvisible where the state changed.</summary>
        internal static void UpdateVisibility()
        {
            var cam = Camera.main;
            foreach (var r in Engine.Live<Renderer>().ToList())
            {
                if (r.destroyed) continue;
                bool v = r.VisibleTo(cam);
                if (v == r.wasVisible) continue;
                r.wasVisible = v;
                r.go.SendMessage(v ? "OnBecameVisible" : "OnBecameInvisible", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Unlike Unity, whose new cameras are perspective, this stub starts orthographic, and
        /// ScreenPointToRay, WorldToScreenPoint and InView always use the orthographic view box
        /// whatever this flag says.
        /// </summary>
        public bool orthographic = true;
        public float orthographicSize = 5f;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.go.activeInHierarchy && c.CompareTag("MainCamera"));

        float Aspect => (float)Screen.width / Screen.height;

        /// <summary>Screen pixels, y counted from the bottom, to a ray from the camera's plane.</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            float vx = p.x / Screen.width * 2 - 1, vy = p.y / Screen.height * 2 - 1;
            var r = transform.rotation;
            var origin = transform.position + r * new Vector3(vx * orthographicSize * Aspect, vy * orthographicSize, 0);
            return new Ray(origin, r * Vector3.forward);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((v.x / (orthographicSize * Aspect) + 1) / 2 * Screen.width, (v.y / orthographicSize + 1) / 2 * Screen.height, v.z);
        }

        internal bool InView(Vector3 p, float radius)
        {
            var v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return Math.Abs(v.x) - radius <= orthographicSize * Aspect && Math.Abs(v.y) - radius <= orthographicSize && v.z + radius >= 0;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual Vector3 Center => transform.position;
        internal virtual float Radius => 0f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;
        internal override Vector3 Center => transform.TransformPoint(center);
        internal override float Radius => radius * transform.MaxScale;
    }

    public static class Physics
    {
        static HashSet<long> touching = new HashSet<long>();
        static readonly HashSet<long> ignored = new HashSet<long>();

        internal static void Reset() { touching.Clear(); ignored.Clear(); }

        static long Key(Collider a, Collider b) => a.id < b.id ? ((long)a.id << 32) | (uint)b.id : ((long)b.id << 32) | (uint)a.id;

        static List<Collider> Active() => Engine.Live<Collider>().Where(c => c.enabled && c.go.activeInHierarchy).ToList();

        /// <summary>
        /// Every collider is a sphere here: a plain Collider has radius 0 and so is a point at its
        /// transform, and only SphereCollider has extent.
        /// </summary>
        static bool Overlap(Collider a, Collider b) => Vector3.Distance(a.Center, b.Center) <= a.Radius + b.Radius;

        public static void IgnoreCollision(Collider a, Collider b)
        {
            if (a && b) ignored.Add(Key(a, b));
        }

        /// <summary>The active colliders that touch the sphere, on a layer in the mask, nearest first.</summary>
        public static Collider[] OverlapSphere(Vector3 center, float radius, int layerMask)
            => Active().Where(c => (layerMask & (1 << c.go.layer)) != 0 && Vector3.Distance(center, c.Center) <= radius + c.Radius)
                       .OrderBy(c => Vector3.Distance(center, c.Center) - c.Radius).ToArray();

        /// <summary>OnTriggerEnter to both objects once, when an overlap begins.</summary>
        internal static void Step()
        {
            var cols = Active();
            var now = new HashSet<long>();
            var begun = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    // Unlike Unity, which needs a trigger collider and a Rigidbody, this stub
                    // sends OnTriggerEnter for every overlapping pair of different objects with no
                    // isTrigger or Rigidbody check, and sends no OnTriggerStay or OnTriggerExit.
                    if (a.go == b.go || !Overlap(a, b)) continue;
                    long k = Key(a, b);
                    if (ignored.Contains(k)) continue;
                    now.Add(k);
                    if (!touching.Contains(k)) begun.Add((a, b));
                }
            touching = now;
            foreach (var (a, b) in begun)
            {
                if (a && b && a.go.activeInHierarchy) a.go.SendMessage("OnTriggerEnter", b, SendMessageOptions.DontRequireReceiver);
                if (a && b && b.go.activeInHierarchy) b.go.SendMessage("OnTriggerEnter", a, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit;
    }

    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }
}
