// Stand-in for the engine's physics (UnityEngine): bodies fall under gravity and move by their
// velocity in scaled time; colliders are boxes scaled by their object's scale (a MeshCollider is its
// object's unit box); a new touch runs OnCollisionEnter on both sides, and a body touching while
// moving down stops and rests there while they touch. No friction, bounce or turning. Own code.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Bodies move by the frame's scaled deltaTime inside Engine.Step, not on a fixed timestep, and
    /// a Collision carries only the other collider, with no contacts or relative velocity.
    /// </summary>
    public enum ForceMode { Force, Impulse }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public bool useGravity = true, isKinematic, freezeRotation;
        public Vector3 velocity;
        internal HashSet<Collider> touching = new HashSet<Collider>();

        internal override Component CloneFor(GameObject owner)
        {
            var clone = (Rigidbody)base.CloneFor(owner);
            clone.touching = new HashSet<Collider>();
            return clone;
        }

        /// <summary>An impulse changes the velocity by force / mass.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity = velocity + force / mass * (mode == ForceMode.Impulse ? 1f : Time.deltaTime);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        internal virtual Vector3 boxCenter { get { return Vector3.zero; } }
        internal virtual Vector3 boxSize { get { return Vector3.one; } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero, size = Vector3.one;
        internal override Vector3 boxCenter { get { return center; } }
        internal override Vector3 boxSize { get { return size; } }
    }

    public class MeshCollider : Collider { }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        internal static void Step()
        {
            float dt = Time.deltaTime;
            if (dt <= 0)
                return;
            List<Collider> colliders = Engine.objects.SelectMany(go => go.components.OfType<Collider>()).ToList();
            foreach (Rigidbody body in Engine.objects.SelectMany(go => go.components.OfType<Rigidbody>()).ToList())
            {
                if (body.IsDestroyed || body.isKinematic || !body.gameObject.activeInHierarchy)
                    continue;
                // A body that stopped on a collider rests on it while they touch.
                if (body.useGravity && !(body.velocity.y == 0 && body.touching.Any(Live)))
                    body.velocity = body.velocity + gravity * dt;
                body.transform.position = body.transform.position + body.velocity * dt;
                Collider own = body.GetComponent<Collider>();
                if (!Live(own))
                    continue;
                foreach (Collider other in colliders)
                {
                    if (other.gameObject == body.gameObject)
                        continue;
                    if (!Live(other) || !Touch(own, other))
                    {
                        body.touching.Remove(other);
                        continue;
                    }
                    if (!body.touching.Add(other))
                        continue;
                    // The whole velocity is zeroed, including its sideways part.
                    if (body.velocity.y < 0)
                        body.velocity = Vector3.zero;
                    Notify(body.gameObject, other);
                    Notify(other.gameObject, own);
                    if (body.IsDestroyed || !Live(own))
                        break;
                }
            }
        }

        static void Notify(GameObject go, Collider other)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                if (b.awoken && !b.IsDestroyed)
                    Engine.Call(b, "OnCollisionEnter", new Collision { collider = other });
        }

        static bool Touch(Collider a, Collider b)
        {
            Box(a, out Vector3 ca, out Vector3 ha);
            Box(b, out Vector3 cb, out Vector3 hb);
            return System.Math.Abs(ca.x - cb.x) <= ha.x + hb.x && System.Math.Abs(ca.y - cb.y) <= ha.y + hb.y
                && System.Math.Abs(ca.z - cb.z) <= ha.z + hb.z;
        }

        static void Box(Collider c, out Vector3 center, out Vector3 half)
        {
            Vector3 s = c.transform.lossyScale, off = c.boxCenter, size = c.boxSize;
            center = c.transform.position + c.transform.TransformDirection(new Vector3(off.x * s.x, off.y * s.y, off.z * s.z));
            // The half-extents are never turned by the yaw, so every box stays axis-aligned,
            // unlike Unity's oriented colliders.
            half = new Vector3(System.Math.Abs(size.x * s.x) / 2, System.Math.Abs(size.y * s.y) / 2, System.Math.Abs(size.z * s.z) / 2);
        }
    }
}
