// Stand-in for the Unity engine (physics and navigation: colliders, Rigidbody, CharacterController, joints, Physics, NavMesh): written from the project's callers; answers from collider bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f, staticFriction = 0.6f, dynamicFriction2, staticFriction2;
        public PhysicMaterialCombine frictionCombine;
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        PhysicMaterial shared;
        public PhysicMaterial material { get { return shared ?? (shared = new PhysicMaterial()); } set { shared = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        internal bool usable { get { return enabled && !destroyed && gameObject.live; } }
        internal static float Max(Vector3 s) { return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale)); } }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * radius * Max(transform.lossyScale))); } }
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;
        public override Bounds bounds { get { return sharedMesh == null ? new Bounds(transform.position, transform.lossyScale) : new Bounds(transform.TransformPoint(sharedMesh.bounds.center), Vector3.Scale(sharedMesh.bounds.size, transform.lossyScale)); } }
    }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f, slopeLimit = 45f, stepOffset = 0.3f;
        public Vector3 velocity { get; private set; }
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), new Vector3(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius)); } }
        public CollisionFlags collisionFlags { get; private set; }
        // Ground: a solid collider outside this hierarchy whose top was at or below the feet and whose x/z extent holds the centre stops a downward move at its top.
        public CollisionFlags Move(Vector3 motion)
        {
            // Unlike Unity's controller, which collides in every direction, only a downward move
            // can be stopped here: sideways and upward moves pass through colliders, slopeLimit
            // and stepOffset are unused, and collisionFlags is only Below or None.
            Vector3 start = transform.position;
            float feet = bounds.min.y, top = float.NegativeInfinity;
            transform.position += motion;
            Bounds now = bounds;
            if (motion.y <= 0)
                foreach (Collider c in FindObjectsOfType<Collider>())
                {
                    Bounds b = c.bounds;
                    if (!c.isTrigger && c.usable && !c.transform.IsChildOf(transform) && b.max.y <= feet + 1e-3f && b.max.y > top
                        && now.center.x >= b.min.x && now.center.x <= b.max.x && now.center.z >= b.min.z && now.center.z <= b.max.z) top = b.max.y;
                }
            collisionFlags = top >= now.min.y - 1e-3f ? CollisionFlags.Below : CollisionFlags.None;
            if (top > now.min.y) transform.position += Vector3.up * (top - now.min.y);
            velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            return collisionFlags;
        }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Vector3 moveDirection { get; internal set; }
    }
    public class Collision
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1f;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Impulse) velocity += force / mass;
            else if (mode == ForceMode.VelocityChange) velocity += force;
            else velocity += force * Time.fixedDeltaTime / (mode == ForceMode.Force ? mass : 1f);
        }
        public void Sleep() { velocity = Vector3.zero; }
    }

    public class Joint : Component { public Rigidbody connectedBody; }
    public class FixedJoint : Joint { }
    public class ConfigurableJoint : Joint { public Quaternion targetRotation = Quaternion.identity; }

    public static class Physics
    {
        // Trigger messages, once a frame after FixedUpdate: pairs with a trigger and a Rigidbody or CharacterController whose bounds overlap.
        internal static HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
        internal static void Step()
        {
            Collider[] all = Object.FindObjectsOfType<Collider>().Where(c => c.usable).OrderBy(c => c.id).ToArray();
            Rigidbody[] body = all.Select(c => c.attachedRigidbody).ToArray();
            Bounds[] box = all.Select(c => c.bounds).ToArray();
            var now = new HashSet<KeyValuePair<Collider, Collider>>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = body[i], rb = body[j];
                    if (!(a.isTrigger || b.isTrigger) || (ra == null && rb == null && !(a is CharacterController) && !(b is CharacterController))) continue;
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb) || !box[i].Intersects(box[j])) continue;
                    var k = new KeyValuePair<Collider, Collider>(a, b);
                    now.Add(k);
                    Send(k, touching.Contains(k) ? "OnTriggerStay" : "OnTriggerEnter");
                }
            foreach (var k in touching) if (!now.Contains(k)) Send(k, "OnTriggerExit");
            touching = now;
        }
        static void Send(KeyValuePair<Collider, Collider> k, string message)
        {
            Send(k.Key, k.Value, message); Send(k.Value, k.Key, message);
        }
        static void Send(Collider self, Collider other, string message)
        {
            if (self.destroyed || self.go == null || !self.go.live) return;
            Rigidbody r = self.attachedRigidbody;
            foreach (GameObject g in r != null && r.gameObject != self.gameObject ? new[] { self.gameObject, r.gameObject } : new[] { self.gameObject })
                foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour && !c.destroyed) Messages.Send(c, message, other, true);
        }

        static IEnumerable<Collider> All(int mask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.usable && ((1 << c.gameObject.layer) & mask) != 0) yield return c;
        }

        static bool Hit(Collider c, Ray ray, float max, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            // Each collider is tested as its axis-aligned bounds box, not as its real shape as in
            // Unity.
            Bounds b = c.bounds; Vector3 mn = b.min, mx = b.max, o = ray.origin, d = ray.direction;
            float t0 = 0f, t1 = max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f) { if (o[i] < mn[i] || o[i] > mx[i]) return false; continue; }
                float a = (mn[i] - o[i]) / d[i], z = (mx[i] - o[i]) / d[i];
                if (a > z) { float s = a; a = z; z = s; }
                t0 = Mathf.Max(t0, a); t1 = Mathf.Min(t1, z);
                if (t0 > t1) return false;
            }
            // The normal is the reversed ray direction, not the surface normal Unity reports. A
            // ray that starts inside a box hits it at distance 0, while Unity ignores colliders
            // the ray starts inside.
            hit.collider = c; hit.distance = t0; hit.point = o + d * t0; hit.normal = -d;
            return true;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool any = false;
            foreach (Collider c in All(layerMask))
            {
                RaycastHit h;
                if (Hit(c, ray, distance, out h) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
            }
            return any;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
        /// <summary>
        /// No sphere is swept here: a thin ray is cast with the radius added to its length, so it
        /// misses hits beside the path that Unity's SphereCast finds.
        /// </summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(origin, direction, out hitInfo, distance + radius, layerMask); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return All(layerMask).Where(c =>
            {
                Bounds b = c.bounds; Vector3 mn = b.min, mx = b.max;
                // The sphere is tested against each collider's bounds box, so rotated or round
                // shapes count as overlapping more often than in Unity.
                Vector3 q = new Vector3(Mathf.Clamp(position.x, mn.x, mx.x), Mathf.Clamp(position.y, mn.y, mx.y), Mathf.Clamp(position.z, mn.z, mx.z));
                return (q - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 dest;
        bool pathSet, stopped;
        public float speed = 3.5f;
        public bool updateRotation = true;
        public Vector3 velocity { get; set; }
        public Vector3 destination { get { return dest; } set { SetDestination(value); } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
        /// <summary>
        /// The target is always accepted as given, and Tick then moves the agent straight at it
        /// with no navmesh or path, unlike Unity's agent.
        /// </summary>
        public bool SetDestination(Vector3 target) { dest = target; pathSet = true; stopped = false; return true; }
        public void Stop() { stopped = true; velocity = Vector3.zero; }
        public void Resume() { stopped = false; }
        internal override void Tick()
        {
            if (!enabled || !pathSet || stopped) return;
            Vector3 d = dest - transform.position;
            float step = speed * Time.deltaTime;
            if (d.magnitude <= step) { transform.position = dest; velocity = Vector3.zero; pathSet = false; return; }
            velocity = d.normalized * speed;
            transform.position += d.normalized * step;
            Vector3 flat = new Vector3(d.x, 0, d.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
    public class NavMeshObstacle : Behaviour { }

    public static class NavMesh
    {
        static readonly string[] layers = { "Default", "Not Walkable", "Jump" };
        public static int GetNavMeshLayerFromName(string layerName) { return Array.IndexOf(layers, layerName); }
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
        {
            // Always succeeds with the input point, whereas Unity returns the nearest navmesh
            // point within maxDistance and false when none is found.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }
}
