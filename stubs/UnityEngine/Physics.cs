// Stand-in for the Unity engine's 2D physics, not the engine's solver: axis-aligned boxes, gravity,
// push-out along the shallower axis, the enter and exit messages, and a ray against the boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Behaviour
    {
        public Vector2 velocity;
        public float mass = 1f, gravityScale = 1f;

        public void AddForce(Vector2 force) => velocity += force * (0.02f / mass);
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    /// <summary>
    /// Carries no data, where Unity's gives the other collider, the contact points and the relative
    /// velocity.
    /// </summary>
    public class Collision2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
    }

    public static class Physics2D
    {
        static HashSet<(Collider2D, Collider2D)> touching = new(), overlapping = new();

        internal static void simulate()
        {
            var boxes = Engine.live<BoxCollider2D>();
            var contacts = new HashSet<(Collider2D, Collider2D)>();
            foreach (var body in Engine.live<Rigidbody2D>())
            {
                var t = body.transform;
                body.velocity += new Vector2(0, -9.81f * body.gravityScale * Time.deltaTime);
                t.position += (Vector3)(body.velocity * Time.deltaTime);
                foreach (var a in boxes.Where(c => c.gameObject == body.gameObject && !c.isTrigger))
                    foreach (var b in boxes.Where(c => c.gameObject != body.gameObject && !c.isTrigger))
                    {
                        var (x, y, d) = overlap(a, b);
                        if (x <= 0 || y <= 0)
                            continue;
                        contacts.Add((a, b));
                        contacts.Add((b, a));
                        if (x < y)
                        {
                            t.position += new Vector3(d.x > 0 ? -x : x, 0, 0);
                            body.velocity = body.velocity with { x = 0 };
                        }
                        else
                        {
                            t.position += new Vector3(0, d.y > 0 ? -y : y, 0);
                            body.velocity = body.velocity with { y = 0 };
                        }
                    }
            }
            var triggers = new HashSet<(Collider2D, Collider2D)>(
                from a in boxes
                from b in boxes
                where a.gameObject != b.gameObject && (a.isTrigger || b.isTrigger)
                    && (a.GetComponent<Rigidbody2D>() != null || b.GetComponent<Rigidbody2D>() != null)
                let o = overlap(a, b)
                where o.x > 0 && o.y > 0
                select ((Collider2D)a, (Collider2D)b));
            // Only the start of a contact or an overlap is sent, and trigger exits: no
            // OnCollisionExit2D, OnCollisionStay2D or OnTriggerStay2D ever goes, where Unity sends
            // all three.
            foreach (var (a, b) in contacts.Except(touching))
                Engine.send(a.gameObject, "OnCollisionEnter2D", new Collision2D());
            foreach (var (a, b) in triggers.Except(overlapping))
                Engine.send(a.gameObject, "OnTriggerEnter2D", b);
            foreach (var (a, b) in overlapping.Except(triggers))
                Engine.send(a.gameObject, "OnTriggerExit2D", b);
            touching = contacts;
            overlapping = triggers;
        }

        // How deep the boxes overlap on each axis, and the way from a to b.
        static (float x, float y, Vector3 d) overlap(BoxCollider2D a, BoxCollider2D b)
        {
            var d = b.transform.position - a.transform.position;
            return ((a.size.x + b.size.x) / 2 - Math.Abs(d.x), (a.size.y + b.size.y) / 2 - Math.Abs(d.y), d);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            var way = direction.normalized;
            foreach (var c in Engine.live<BoxCollider2D>().Where(c => (layerMask >> c.gameObject.layer & 1) != 0))
            {
                Vector2 p = c.transform.position, half = c.size * 0.5f;
                float near = 0, far = distance;
                if (slab(origin.x, way.x, p.x - half.x, p.x + half.x, ref near, ref far)
                    && slab(origin.y, way.y, p.y - half.y, p.y + half.y, ref near, ref far))
                {
                    hit.collider = c;
                    hit.point = origin + way * near;
                    distance = near;
                }
            }
            return hit;
        }

        // Narrows [near, far] to where the ray lies between lo and hi on one axis.
        static bool slab(float from, float way, float lo, float hi, ref float near, ref float far)
        {
            if (way == 0)
                return from >= lo && from <= hi;
            float a = (lo - from) / way, b = (hi - from) / way;
            near = Math.Max(near, Math.Min(a, b));
            far = Math.Min(far, Math.Max(a, b));
            return near <= far;
        }
    }
}
