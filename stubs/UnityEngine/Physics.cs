// Stand-in for Unity's engine (UnityEngine): 2D point queries and trigger exits, and 3D bodies that move by their
// velocity and report when their sphere colliders start to touch. Not Unity's physics.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse, VelocityChange }

    public class Collider2D : Behaviour
    {
        /// <summary>
        /// Only CircleCollider2D overrides these, so other 2D shapes are never hit by point or
        /// overlap tests, whereas Unity tests box, polygon and other shapes too.
        /// </summary>
        internal virtual bool Contains(Vector2 p) => false;
        internal virtual bool Overlaps(Collider2D other) => false;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal Vector3 center => transform.position;
        /// <summary>
        /// The radius scales by the x axis alone and the center takes no offset; Unity scales a
        /// circle by the larger of its x and y scale.
        /// </summary>
        internal float worldRadius => radius * Mathf.Abs(transform.lossyScale.x);
        internal override bool Contains(Vector2 p) => Vector3.Distance(new Vector3(p.x, p.y, 0), new Vector3(center.x, center.y, 0)) <= worldRadius;
        internal override bool Overlaps(Collider2D other) => other is CircleCollider2D c &&
            Vector3.Distance(new Vector3(center.x, center.y, 0), new Vector3(c.center.x, c.center.y, 0)) < worldRadius + c.worldRadius;
    }

    public static class Physics2D
    {
        static IEnumerable<Collider2D> Live() => Engine.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled && !c.destroyed);

        public static Collider2D OverlapPoint(Vector2 point) => Live().FirstOrDefault(c => c.Contains(point));

        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results)
        {
            int n = 0;
            foreach (Collider2D c in Live().Where(c => c.Contains(point)))
            {
                if (n >= results.Length) break;
                results[n++] = c;
            }
            return n;
        }

        // Sends OnTriggerExit2D to both sides of each pair that overlapped last frame and no longer does.
        internal static void Step(ref HashSet<(Collider2D, Collider2D)> previous)
        {
            // Only exits are sent, never enter or stay, and neither an isTrigger flag nor a
            // Rigidbody2D is needed, unlike Unity.
            List<Collider2D> live = Live().ToList();
            List<Collider2D> listening = live.Where(c => c.gameObject.components.OfType<MonoBehaviour>().Any(b => Listens(b))).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D a in listening)
                foreach (Collider2D b in live)
                    if (a != b && a.Overlaps(b)) now.Add((a, b));
            foreach (var (a, b) in previous.Where(p => !now.Contains(p)).ToList())
            {
                if (a.destroyed || b.destroyed) continue;
                Engine.Send(a.gameObject, "OnTriggerExit2D", b);
            }
            previous = now;
        }

        static readonly Dictionary<System.Type, bool> listens = new Dictionary<System.Type, bool>();

        static bool Listens(MonoBehaviour b)
        {
            System.Type t = b.GetType();
            if (!listens.TryGetValue(t, out bool l))
                listens[t] = l = t.GetMethod("OnTriggerExit2D", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) != null;
            return l;
        }
    }

    public class Collider : Component
    {
        [System.NonSerialized] bool isEnabled = true;
        public bool enabled { get => isEnabled; set => isEnabled = value; }
        internal virtual float worldRadius => 0;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        /// <summary>
        /// The sphere scales by x alone, where Unity uses the largest of its three axis scales.
        /// </summary>
        internal override float worldRadius => radius * Mathf.Abs(transform.lossyScale.x);
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;

        // A body of unit mass: an impulse changes the velocity as much as a velocity change does.
        public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
        public Transform transform => gameObject.transform;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        // Moves each body by its velocity, then sends OnCollisionEnter to both objects of each pair of colliders,
        // one of them on a body, that start to touch.
        internal static void Step(float dt, ref HashSet<(Collider, Collider)> previous)
        {
            // Bodies move only by velocity and gravity: a contact sends messages but pushes
            // nothing apart, so bodies pass through each other, unlike Unity, which resolves
            // contacts.
            foreach (Rigidbody body in Engine.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList())
            {
                if (body.useGravity) body.velocity += gravity * dt;
                body.transform.position += body.velocity * dt;
            }
            List<Collider> live = Engine.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled && !c.destroyed).ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in live)
            {
                if (a.GetComponent<Rigidbody>() == null) continue;
                foreach (Collider b in live)
                {
                    if (a.gameObject == b.gameObject) continue;
                    Vector3 pa = a.transform.position, pb = b.transform.position;
                    if (Vector3.Distance(pa, pb) > a.worldRadius + b.worldRadius) continue;
                    if (now.Contains((b, a))) continue;
                    now.Add((a, b));
                    if (previous.Contains((a, b)) || previous.Contains((b, a))) continue;
                    Vector3 point = pa + (pb - pa) * (a.worldRadius / (a.worldRadius + b.worldRadius));
                    Engine.Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject, contacts = new[] { new ContactPoint { point = point } } });
                    if (!b.destroyed) Engine.Send(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject, contacts = new[] { new ContactPoint { point = point } } });
                }
            }
            previous = now;
        }
    }
}
