// Stand-in for the Unity engine: 2D bodies that move by their velocity, and box colliders that send
// trigger and collision messages. No gravity and no collision response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (isKinematic) return;
            // In Force mode the velocity changes at once by force / mass * Time.deltaTime, whereas
            // Unity accumulates the force and applies it at the next physics step.
            velocity += mode == ForceMode2D.Impulse ? force / mass : force / mass * Time.deltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public Vector2 offset { get; set; }

        /// <summary>World box from the position, the offset and the absolute lossy scale; rotation is ignored.</summary>
        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var center = transform.position + Vector3.Scale(offset, scale);
                return new Bounds(center, new Vector3(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y), 0f));
            }
        }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    internal static class Physics2D
    {
        static HashSet<(Collider2D a, Collider2D b, bool trigger)> contacts = new HashSet<(Collider2D, Collider2D, bool)>();

        internal static void Reset() => contacts.Clear();

        internal static void Step(float deltaTime)
        {
            foreach (var body in Engine.components.OfType<Rigidbody2D>().Where(b => !b.destroyed && b.gameObject.activeInHierarchy).ToArray())
            {
                if (!body.isKinematic) body.velocity *= 1f / (1f + body.drag * deltaTime);
                body.transform.position += (Vector3)(body.velocity * deltaTime);
            }

            var colliders = Engine.components.OfType<Collider2D>().Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy).ToArray();
            var bodies = colliders.Select(c => c.GetComponentInParent<Rigidbody2D>()).ToArray();
            var boxes = colliders.Select(c => c.bounds).ToArray();
            var current = new List<(Collider2D, Collider2D, bool)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    if ((bodies[i] == null && bodies[j] == null) || (bodies[i] != null && bodies[i] == bodies[j])) continue;
                    if (!Overlap(boxes[i], boxes[j])) continue;
                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (!trigger && !IsDynamic(bodies[i]) && !IsDynamic(bodies[j])) continue;
                    current.Add((colliders[i], colliders[j], trigger));
                }
            }

            var previous = contacts;
            contacts = new HashSet<(Collider2D, Collider2D, bool)>(current);
            foreach (var contact in previous.Where(c => !contacts.Contains(c)))
            {
                Send(contact, contact.trigger ? "OnTriggerExit2D" : "OnCollisionExit2D");
            }
            // Only triggers get a stay message, so a continuing collision sends nothing until it
            // ends, unlike Unity, which also sends OnCollisionStay2D each step.
            foreach (var contact in current)
            {
                if (!previous.Contains(contact)) Send(contact, contact.Item3 ? "OnTriggerEnter2D" : "OnCollisionEnter2D");
                else if (contact.Item3) Send(contact, "OnTriggerStay2D");
            }
        }

        static bool IsDynamic(Rigidbody2D body) => body != null && !body.isKinematic;

        static bool Overlap(Bounds a, Bounds b) => a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        static void Send((Collider2D a, Collider2D b, bool trigger) contact, string message)
        {
            Deliver(contact.a, contact.b, contact.trigger, message);
            Deliver(contact.b, contact.a, contact.trigger, message);
        }

        static void Deliver(Collider2D to, Collider2D other, bool trigger, string message)
        {
            if (to.gameObject.destroyed) return;
            object argument = trigger ? other : new Collision2D { gameObject = other.gameObject };
            Engine.SendMessage(to.gameObject, message, argument);
        }
    }
}
