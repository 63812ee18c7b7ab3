// Stand-in for the engine (UnityEngine): plain physics. Spheres and boxes (axis-aligned, scale
// ignored), bodies moved by their velocity each fixed step, contacts reported as collisions; no
// solver, no gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        /// <summary>
        /// Only stored: Step moves positions by velocity but never turns a body by this value,
        /// while Unity's physics also rotates bodies by their angular velocity.
        /// </summary>
        public Vector3 angularVelocity;
        bool kinematic;

        /// <summary>A kinematic body is not moved by the physics; turning it on stops the body.</summary>
        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                kinematic = value;
                if (value)
                    velocity = angularVelocity = Vector3.zero;
            }
        }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>Mass 1: Force adds force x fixed step to the velocity, VelocityChange adds it as is.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (!kinematic)
                velocity += mode == ForceMode.VelocityChange ? force : force * Time.fixedDeltaTime;
        }

        /// <summary>
        /// With Force, torque times the fixed step goes straight into the angular velocity, as if
        /// the inertia were one about every axis; Unity divides by the body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (!kinematic)
                angularVelocity += mode == ForceMode.VelocityChange ? torque : torque * Time.fixedDeltaTime;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent) {
                    Rigidbody body = t.gameObject.rigidbody;
                    if (body)
                        return body;
                }
                return null;
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Collider collider;
        public Rigidbody rigidbody;
        public ContactPoint[] contacts;
        public Transform transform { get { return gameObject.transform; } }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Collider collider { get; set; }
    }

    public static class Physics
    {
        static readonly HashSet<int> ignored = new HashSet<int>();
        static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

        internal static void Reset()
        {
            ignored.Clear();
            touching.Clear();
        }

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignored.Add(LayerPair(layer1, layer2));
        }

        static int LayerPair(int a, int b) { return Math.Min(a, b) * 32 + Math.Max(a, b); }

        static Collider[] Colliders()
        {
            return Host.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToArray();
        }

        /// <summary>Moves the bodies, then sends OnCollisionEnter / OnCollisionExit for pairs that start / stop touching.</summary>
        internal static void Step()
        {
            foreach (Rigidbody body in Host.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>())) {
                if (!body.isKinematic)
                    body.transform.position += body.velocity * Time.fixedDeltaTime;
            }
            Collider[] colliders = Colliders();
            Dictionary<long, Collider[]> current = new Dictionary<long, Collider[]>();
            for (int i = 0; i < colliders.Length; i++) {
                for (int j = i + 1; j < colliders.Length; j++) {
                    Collider a = colliders[i], b = colliders[j];
                    // A pair counts when either collider has a body, even a kinematic one against
                    // a static collider, where Unity sends no collision message; only colliders on
                    // one game object are skipped, while Unity never collides colliders sharing a
                    // rigidbody.
                    if (a.gameObject == b.gameObject || ignored.Contains(LayerPair(a.gameObject.layer, b.gameObject.layer)) || (!a.attachedRigidbody && !b.attachedRigidbody) || !Overlap(a, b))
                        continue;
                    current[(long)a.id << 32 | (uint)b.id] = new[] { a, b };
                }
            }
            Dictionary<long, Collider[]> before = touching;
            touching = current;
            // Only enter and exit are sent; pairs that stay touching get no OnCollisionStay, which
            // Unity sends each step.
            foreach (KeyValuePair<long, Collider[]> pair in current.Where(p => !before.ContainsKey(p.Key)).ToArray()) {
                Report(pair.Value[0], pair.Value[1], "OnCollisionEnter");
                Report(pair.Value[1], pair.Value[0], "OnCollisionEnter");
            }
            foreach (KeyValuePair<long, Collider[]> pair in before.Where(p => !current.ContainsKey(p.Key)).ToArray()) {
                if (pair.Value[0] && pair.Value[1]) {
                    Report(pair.Value[0], pair.Value[1], "OnCollisionExit");
                    Report(pair.Value[1], pair.Value[0], "OnCollisionExit");
                }
            }
        }

        static void Report(Collider self, Collider other, string message)
        {
            if (!self || !other)
                return;
            Vector3 p = self.transform.position, q = other.transform.position;
            Vector3 normal = (p - q).normalized;
            Collision collision = new Collision {
                gameObject = other.gameObject,
                collider = other,
                rigidbody = other.attachedRigidbody,
                contacts = new[] { new ContactPoint { point = (p + q) * 0.5f, normal = normal == Vector3.zero ? Vector3.up : normal } }
            };
            foreach (MonoBehaviour b in self.gameObject.components.OfType<MonoBehaviour>().ToArray()) {
                if (b)
                    Host.Send(b, message, collision);
            }
        }

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position;
            SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
            if (sa != null && sb != null)
                return (pa - pb).sqrMagnitude < (sa.radius + sb.radius) * (sa.radius + sb.radius);
            if (sa != null || sb != null) {
                SphereCollider s = sa ?? sb;
                BoxCollider box = (sa != null ? b : a) as BoxCollider;
                Vector3 c = s.transform.position, half = box.size * 0.5f, center = box.transform.position;
                Vector3 closest = new Vector3(Mathf.Clamp(c.x, center.x - half.x, center.x + half.x),
                    Mathf.Clamp(c.y, center.y - half.y, center.y + half.y), Mathf.Clamp(c.z, center.z - half.z, center.z + half.z));
                return (closest - c).sqrMagnitude < s.radius * s.radius;
            }
            Vector3 ha = ((BoxCollider)a).size * 0.5f, hb = ((BoxCollider)b).size * 0.5f;
            return Math.Abs(pa.x - pb.x) < ha.x + hb.x && Math.Abs(pa.y - pb.y) < ha.y + hb.y && Math.Abs(pa.z - pb.z) < ha.z + hb.z;
        }

        /// <summary>The nearest collider the ray meets within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider c in Colliders()) {
                float t = Distance(ray, c);
                if (t >= 0 && t <= maxDistance && t < best) {
                    best = t;
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * t, collider = c };
                }
            }
            return best != float.MaxValue;
        }

        /// <summary>
        /// An origin inside a sphere gives 0, and inside a box near stays 0, so a ray starting
        /// inside a collider hits it at distance 0; Unity's raycasts do not detect colliders the
        /// ray starts inside.
        /// </summary>
        static float Distance(Ray ray, Collider c)
        {
            Vector3 center = c.transform.position;
            SphereCollider sphere = c as SphereCollider;
            if (sphere != null) {
                Vector3 m = ray.origin - center;
                float b = Vector3.Dot(m, ray.direction), cc = m.sqrMagnitude - sphere.radius * sphere.radius;
                float disc = b * b - cc;
                if (disc < 0 || (cc > 0 && b > 0))
                    return -1;
                return Math.Max(0, -b - (float)Math.Sqrt(disc));
            }
            Vector3 half = ((BoxCollider)c).size * 0.5f;
            float near = 0, far = float.MaxValue;
            float[] o = { ray.origin.x - center.x, ray.origin.y - center.y, ray.origin.z - center.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] h = { half.x, half.y, half.z };
            for (int i = 0; i < 3; i++) {
                if (Math.Abs(d[i]) < 1e-8f) {
                    if (Math.Abs(o[i]) > h[i])
                        return -1;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far)
                    return -1;
            }
            return near;
        }
    }
}
