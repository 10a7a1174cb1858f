// Stand-in for the Unity engine (physics and navigation: colliders, Rigidbody, CharacterController, joints, Physics, NavMesh): written from the project's callers; answers from collider bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float dynamicFriction = 0.6f, staticFriction = 0.6f, dynamicFriction2, staticFriction2, bounciness;
        public Vector3 frictionDirection2;
        public PhysicMaterialCombine frictionCombine, bounceCombine;
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public PhysicMaterial sharedMaterial;
        public PhysicMaterial material { get { return sharedMaterial ?? (sharedMaterial = new PhysicMaterial()); } set { sharedMaterial = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Vector3 ClosestPointOnBounds(Vector3 p)
        {
            Bounds b = bounds; Vector3 mn = b.min, mx = b.max;
            return new Vector3(Mathf.Clamp(p.x, mn.x, mx.x), Mathf.Clamp(p.y, mn.y, mx.y), Mathf.Clamp(p.z, mn.z, mx.z));
        }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Physics.Hit(this, ray, distance, out hitInfo); }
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
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f;
        public int direction = 1;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.one * (2 * radius); s[direction] = Mathf.Max(height, 2 * radius);
                return new Bounds(transform.TransformPoint(center), Vector3.Scale(s, transform.lossyScale));
            }
        }
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex, smoothSphereCollisions;
        public override Bounds bounds { get { return sharedMesh == null ? new Bounds(transform.position, transform.lossyScale) : new Bounds(transform.TransformPoint(sharedMesh.bounds.center), Vector3.Scale(sharedMesh.bounds.size, transform.lossyScale)); } }
    }
    public class TerrainCollider : Collider { }
    public class WheelCollider : Collider { }

    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f, height = 2f, slopeLimit = 45f, stepOffset = 0.3f;
        public bool detectCollisions = true;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }
        public override Bounds bounds { get { return new Bounds(transform.TransformPoint(center), new Vector3(2 * radius, Mathf.Max(height, 2 * radius), 2 * radius)); } }
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            velocity = Time.deltaTime > 0 ? motion / Time.deltaTime : Vector3.zero;
            isGrounded = motion.y <= 0;
            collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
            return collisionFlags;
        }
        public bool SimpleMove(Vector3 speed) { Move(speed * Time.deltaTime); return true; }
    }

    public class ControllerColliderHit
    {
        public CharacterController controller { get; internal set; }
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public float moveLength { get; internal set; }
    }
    public class Collision
    {
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity, centerOfMass, inertiaTensor;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f, sleepVelocity, sleepAngularVelocity;
        public bool isKinematic, useGravity = true, freezeRotation, detectCollisions = true;
        public RigidbodyInterpolation interpolation;
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? force / (mode == ForceMode.Impulse ? mass : 1f) : force * Time.fixedDeltaTime / (mode == ForceMode.Force ? mass : 1f); }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
        public void AddTorque(Vector3 torque) { }
        public void AddTorque(Vector3 torque, ForceMode mode) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force); }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
        public void AddExplosionForce(float force, Vector3 position, float radius) { AddExplosionForce(force, position, radius, 0f, ForceMode.Force); }
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwards) { AddExplosionForce(force, position, radius, upwards, ForceMode.Force); }
        public void AddExplosionForce(float force, Vector3 position, float radius, float upwards, ForceMode mode)
        {
            Vector3 d = this.position - position;
            if (d.magnitude <= radius) AddForce(d.normalized * force + Vector3.up * upwards, mode);
        }
        public void MovePosition(Vector3 p) { position = p; }
        public void MoveRotation(Quaternion r) { rotation = r; }
        public void Sleep() { velocity = Vector3.zero; }
        public void WakeUp() { }
        public bool IsSleeping() { return velocity == Vector3.zero; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        public Vector3 anchor, axis = Vector3.right, connectedAnchor;
        public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;
    }
    public class FixedJoint : Joint { }
    public class HingeJoint : Joint { public bool useSpring, useMotor, useLimits; }
    public class SpringJoint : Joint { public float spring, damper, minDistance, maxDistance; }
    public class CharacterJoint : Joint { public Vector3 swingAxis = Vector3.up; }
    public class ConfigurableJoint : Joint
    {
        public Vector3 secondaryAxis = Vector3.up, targetPosition, targetVelocity, targetAngularVelocity;
        public Quaternion targetRotation = Quaternion.identity;
        public bool configuredInWorldSpace, swapBodies;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;

        static IEnumerable<Collider> All(int mask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
                if (c.usable && ((1 << c.gameObject.layer) & mask) != 0) yield return c;
        }

        internal static bool Hit(Collider c, Ray ray, float max, out RaycastHit hit)
        {
            hit = default(RaycastHit);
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
            hit.collider = c; hit.distance = t0; hit.point = o + d * t0; hit.normal = -d;
            return true;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            var l = new List<RaycastHit>();
            foreach (Collider c in All(layerMask)) { RaycastHit h; if (Hit(c, ray, distance, out h)) l.Add(h); }
            return l.OrderBy(h => h.distance).ToArray();
        }
        public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray, distance, DefaultRaycastLayers); }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return RaycastAll(new Ray(origin, direction), distance, layerMask); }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
        public static bool Raycast(Ray ray, float distance) { RaycastHit h; return Raycast(ray, out h, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(new Ray(origin, direction), out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, layerMask); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, distance, DefaultRaycastLayers); }
        public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(new Ray(origin, direction), out h, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end) { return Linecast(start, end, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask); }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(origin, direction, out hitInfo, distance + radius, layerMask); }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance) { return SphereCast(origin, radius, direction, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo) { return SphereCast(origin, radius, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask) { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, distance, layerMask); }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance) { return SphereCast(ray.origin, radius, ray.direction, out hitInfo, distance, DefaultRaycastLayers); }

        public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return All(layerMask).Where(c => (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius).ToArray();
        }
        public static bool CheckSphere(Vector3 position, float radius) { return OverlapSphere(position, radius).Length > 0; }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask) { return OverlapSphere(position, radius, layerMask).Length > 0; }
        public static void IgnoreCollision(Collider a, Collider b) { }
        public static void IgnoreCollision(Collider a, Collider b, bool ignore) { }
        public static void IgnoreLayerCollision(int a, int b) { }
        public static void IgnoreLayerCollision(int a, int b, bool ignore) { }
        public static bool GetIgnoreLayerCollision(int a, int b) { return false; }
    }

    public class NavMeshAgent : Behaviour
    {
        Vector3 dest;
        bool pathSet, stopped;
        public float speed = 3.5f, angularSpeed = 120f, acceleration = 8f, stoppingDistance, radius = 0.5f, height = 2f, baseOffset;
        public bool updateRotation = true, updatePosition = true, autoBraking = true, autoRepath = true;
        public int walkableMask = -1, avoidancePriority = 50;
        public Vector3 velocity { get; set; }
        public Vector3 destination { get { return dest; } set { SetDestination(value); } }
        public Vector3 nextPosition { get { return transform.position; } set { transform.position = value; } }
        public Vector3 steeringTarget { get { return dest; } }
        public bool hasPath { get { return pathSet; } }
        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return true; } }
        public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
        public float remainingDistance { get { return pathSet ? Vector3.Distance(transform.position, dest) : 0f; } }
        public bool SetDestination(Vector3 target) { dest = target; pathSet = true; stopped = false; return true; }
        public void Stop() { stopped = true; velocity = Vector3.zero; }
        public void Stop(bool stopUpdates) { Stop(); }
        public void Resume() { stopped = false; }
        public void ResetPath() { pathSet = false; velocity = Vector3.zero; }
        public bool Warp(Vector3 p) { transform.position = p; return true; }
        public void Move(Vector3 offset) { transform.position += offset; }
        internal override void Tick()
        {
            if (!enabled || !pathSet || stopped || !updatePosition) return;
            Vector3 d = dest - transform.position;
            float step = speed * Time.deltaTime;
            if (d.magnitude <= Mathf.Max(stoppingDistance, step)) { if (stoppingDistance <= 0) transform.position = dest; velocity = Vector3.zero; pathSet = false; return; }
            velocity = d.normalized * speed;
            transform.position += d.normalized * step;
            Vector3 flat = new Vector3(d.x, 0, d.z);
            if (updateRotation && flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
    public class NavMeshObstacle : Behaviour { public float radius = 0.5f, height = 2f; public bool carving; public Vector3 velocity; }

    public static class NavMesh
    {
        public static string[] LayerNames = { "Default", "Not Walkable", "Jump" };
        public static int GetNavMeshLayerFromName(string layerName) { return Array.IndexOf(LayerNames, layerName); }
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int allowedMask)
        {
            hit = new NavMeshHit { position = sourcePosition, hit = true, mask = allowedMask };
            return true;
        }
    }
}
