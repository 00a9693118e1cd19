// Stand-in for the Unity engine: top-down 2D physics with box-shaped colliders and no gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1;
        public float drag;
        public float angularDrag = 0.05f;
        /// <summary>
        /// gravityScale is stored but never read here, unlike Unity, where it scales the gravity
        /// applied to the body.
        /// </summary>
        public float gravityScale = 1;
        public bool isKinematic;

        /// <summary>A continuous force: it changes the velocity by force / mass over one physics step.</summary>
        public void AddForce(Vector2 force)
        {
            if (!isKinematic) velocity += force / mass * Time.fixedDeltaTime;
        }
        /// <summary>
        /// Torque is divided by mass in this stub, unlike Unity, which divides by the body's
        /// rotational inertia.
        /// </summary>
        public void AddTorque(float torque)
        {
            if (!isKinematic) angularVelocity += torque / mass * Time.fixedDeltaTime * Mathf.Rad2Deg;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        /// <summary>
        /// Every collider is treated as an axis-aligned box of this size, ignoring rotation, unlike
        /// Unity, where circles and capsules keep their shapes and boxes turn with the transform.
        /// </summary>
        internal virtual Vector2 Size => Vector2.one;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb) return rb;
                return null;
            }
        }

        internal Vector2 Center
        {
            get
            {
                var s = transform.lossyScale;
                return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }
        internal Vector2 Half
        {
            get
            {
                var s = transform.lossyScale;
                return new Vector2(Mathf.Abs(Size.x * s.x), Mathf.Abs(Size.y * s.y)) / 2;
            }
        }
        internal bool Live => !IsDead && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(0.5f, 1);
        internal override Vector2 Size => size;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 Size => new Vector2(radius * 2, radius * 2);
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 relativeVelocity { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        internal static readonly Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();
        private const float skin = 0.01f;

        private static IEnumerable<Collider2D> Colliders() => Engine.FindAll<Collider2D>();

        internal static void Simulate(float dt)
        {
            // As Unity does, the contacts of a step are found where the bodies stand before it moves them.
            // Each collider's box and body once a step; pairs are swept along x.
            var boxes = Colliders().Select(c => (c, center: c.Center, half: c.Half, body: c.attachedRigidbody))
                .OrderBy(b => b.center.x - b.half.x).ToList();
            var now = new Dictionary<(Collider2D, Collider2D), bool>();
            var entered = new List<(Collider2D a, Collider2D b, bool trigger, Vector2 relative)>();
            for (int i = 0; i < boxes.Count; i++)
            {
                var (a, ca, ha, ra) = boxes[i];
                for (int j = i + 1; j < boxes.Count && boxes[j].center.x - boxes[j].half.x < ca.x + ha.x + skin; j++)
                {
                    var (b, cb, hb, rb) = boxes[j];
                    // Pairs with no Rigidbody2D on either side still get contacts and messages
                    // here, unlike Unity, where at least one collider needs a body.
                    if (ra != null && ra == rb) continue;
                    if (Mathf.Abs(ca.y - cb.y) >= ha.y + hb.y + skin || Mathf.Abs(ca.x - cb.x) >= ha.x + hb.x + skin) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    var key = a.GetHashCode() < b.GetHashCode() ? (a, b) : (b, a);
                    now[key] = trigger;
                    var relative = (ra != null ? ra.velocity : Vector2.zero) - (rb != null ? rb.velocity : Vector2.zero);
                    entered.Add((key.Item1, key.Item2, trigger, key.Item1 == a ? relative : -relative));
                    if (!trigger) Separate(a, b, ra, rb);
                }
            }

            foreach (var (a, b, trigger, relative) in entered)
            {
                bool stay = contacts.TryGetValue((a, b), out var was) && was == trigger;
                Send(a, b, trigger, stay ? "Stay2D" : "Enter2D", relative);
            }
            foreach (var pair in contacts.Where(p => !now.ContainsKey(p.Key)).ToList())
            {
                var (a, b) = pair.Key;
                if (a.Live && b.Live) Send(a, b, pair.Value, "Exit2D", Vector2.zero);
            }
            contacts.Clear();
            foreach (var p in now) contacts[p.Key] = p.Value;

            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>().Where(r => !r.isKinematic))
            {
                rb.velocity *= 1 / (1 + rb.drag * dt);
                rb.angularVelocity *= 1 / (1 + rb.angularDrag * dt);
                if (rb.velocity.sqrMagnitude > 0) rb.transform.position += (Vector3)(rb.velocity * dt);
                if (rb.angularVelocity != 0) rb.transform.Rotate(0, 0, rb.angularVelocity * dt);
            }
        }

        /// <summary>Tells the scripts on both objects: a trigger message gets the other collider, a collision one a Collision2D.</summary>
        private static void Send(Collider2D a, Collider2D b, bool trigger, string phase, Vector2 relative)
        {
            var message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            if (!a.IsDead && !b.IsDead) Engine.SendMessage(a.gameObject, message, trigger ? (object)b : new Collision2D { collider = b, relativeVelocity = relative });
            if (!a.IsDead && !b.IsDead) Engine.SendMessage(b.gameObject, message, trigger ? (object)a : new Collision2D { collider = a, relativeVelocity = -relative });
        }

        /// <summary>Pushes a moving body out of a solid collider along the shallower axis.</summary>
        private static void Separate(Collider2D a, Collider2D b, Rigidbody2D ra, Rigidbody2D rb)
        {
            bool move_a = ra != null && !ra.isKinematic;
            bool move_b = rb != null && !rb.isKinematic;
            if (!move_a && !move_b) return;
            var d = a.Center - b.Center;
            float px = a.Half.x + b.Half.x - Mathf.Abs(d.x);
            float py = a.Half.y + b.Half.y - Mathf.Abs(d.y);
            // Boxes that only touch are pushed by nothing but still stop a body moving into the other.
            Vector2 normal = px < py ? new Vector2(Mathf.Sign(d.x), 0) : new Vector2(0, Mathf.Sign(d.y));
            Vector2 push = normal * Mathf.Max(Mathf.Min(px, py), 0);
            float share = move_a && move_b ? 0.5f : 1;
            if (move_a) { ra.transform.position += (Vector3)(push * share); Stop(ra, normal); }
            if (move_b) { rb.transform.position -= (Vector3)(push * share); Stop(rb, -normal); }
        }

        private static void Stop(Rigidbody2D body, Vector2 normal)
        {
            if (normal.x != 0 && Mathf.Sign(body.velocity.x) != Mathf.Sign(normal.x)) body.velocity = new Vector2(0, body.velocity.y);
            if (normal.y != 0 && Mathf.Sign(body.velocity.y) != Mathf.Sign(normal.y)) body.velocity = new Vector2(body.velocity.x, 0);
        }

        private static bool InMask(Collider2D c, int mask) => (mask & (1 << c.gameObject.layer)) != 0;

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Colliders().Where(c =>
            {
                var d = point - c.Center;
                var nearest = new Vector2(Mathf.Clamp(d.x, -c.Half.x, c.Half.x), Mathf.Clamp(d.y, -c.Half.y, c.Half.y));
                return (d - nearest).sqrMagnitude <= radius * radius;
            }).ToArray();

        /// <summary>The nearest collider on the mask's layers along the ray; one holding the origin is hit at distance 0.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layer_mask)
        {
            var hit = new RaycastHit2D { distance = Mathf.Infinity };
            var dir = direction.normalized;
            foreach (var c in Colliders().Where(c => InMask(c, layer_mask)))
            {
                var center = c.Center; var half = c.Half;
                var min = center - half; var max = center + half;
                float enter = 0, exit = distance;
                bool miss = false;
                for (int axis = 0; axis < 2 && !miss; axis++)
                {
                    float o = axis == 0 ? origin.x : origin.y, v = axis == 0 ? dir.x : dir.y;
                    float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
                    if (Mathf.Abs(v) < 1e-8f) { if (o < lo || o > hi) miss = true; continue; }
                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                    if (enter > exit) miss = true;
                }
                if (miss || enter >= hit.distance) continue;
                hit = new RaycastHit2D { collider = c, distance = enter, point = origin + dir * enter };
            }
            if (hit.collider == null) hit.distance = 0;
            return hit;
        }
    }
}
