// Stand-in for Unity's 2D physics: axis-aligned shapes, blocking moves, contact and trigger
// messages, and the queries src/ makes (shared/ENGINE.md). Not Unity's physics engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    // A circle (radius > 0) or an axis-aligned box, in world units.
    internal struct Shape
    {
        public Vector2 min, max, centre;
        public float radius;

        public static Shape Circle(Vector2 c, float r) => new Shape { centre = c, radius = r, min = c - new Vector2(r, r), max = c + new Vector2(r, r) };
        public static Shape Box(Vector2 min, Vector2 max) => new Shape { min = min, max = max, centre = (min + max) / 2 };
        public static Vector2 Mul(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        public Shape Moved(Vector2 d) => radius > 0 ? Circle(centre + d, radius) : Box(min + d, max + d);

        const float Eps = 1e-4f;
        public bool Overlaps(Shape o)
        {
            if (min.x >= o.max.x - Eps || o.min.x >= max.x - Eps || min.y >= o.max.y - Eps || o.min.y >= max.y - Eps) return false;
            if (radius > 0 && o.radius > 0) return (centre - o.centre).magnitude < radius + o.radius - Eps;
            if (radius > 0) return o.Near(centre, radius);
            if (o.radius > 0) return Near(o.centre, o.radius);
            return true;
        }

        bool Near(Vector2 c, float r) =>
            (new Vector2(Mathf.Clamp(c.x, min.x, max.x), Mathf.Clamp(c.y, min.y, max.y)) - c).magnitude < r - Eps;

        public bool Contains(Vector2 p) => radius > 0 ? (p - centre).magnitude < radius : p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y;

        // Distance along a unit ray to the shape, or -1.
        public float Ray(Vector2 o, Vector2 d)
        {
            if (radius > 0)
            {
                Vector2 m = o - centre;
                float b = m.x * d.x + m.y * d.y, c = m.x * m.x + m.y * m.y - radius * radius, disc = b * b - c;
                if (disc < 0) return -1;
                float t = -b - (float)Math.Sqrt(disc);
                return t >= 0 ? t : (c <= 0 ? 0 : -1);
            }
            float t0 = 0, t1 = float.MaxValue;
            if (!Slab(o.x, d.x, min.x, max.x, ref t0, ref t1) || !Slab(o.y, d.y, min.y, max.y, ref t0, ref t1)) return -1;
            return t0;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float t0, ref float t1)
        {
            if (Math.Abs(d) < 1e-9f) return o >= lo && o <= hi;
            float a = (lo - o) / d, b = (hi - o) / d;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy && !gameObject.isPrefab;
        internal Rigidbody2D body => GetComponent<Rigidbody2D>();
        internal Vector2 Centre => transform.position;
        internal virtual IEnumerable<Shape> Shapes(Shape area) { yield break; }
        internal virtual Shape Bounds => new Shape();

        internal bool Overlaps(Shape s) => s.Overlaps(Bounds) && Shapes(s).Any(s.Overlaps);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape Bounds
        {
            get { Vector3 s = transform.lossyScale; return Shape.Circle(Centre, radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y))); }
        }
        internal override IEnumerable<Shape> Shapes(Shape area) { yield return Bounds; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Shape Bounds
        {
            // Always axis-aligned, ignoring the transform's rotation, whereas Unity's
            // BoxCollider2D turns with its object.
            get
            {
                Vector3 s = transform.lossyScale;
                Vector2 half = new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2;
                return Shape.Box(Centre - half, Centre + half);
            }
        }
        internal override IEnumerable<Shape> Shapes(Shape area)
        {
            Shape b = Bounds;
            if (b.max.x > b.min.x && b.max.y > b.min.y) yield return b;
        }
    }

    // Each cell whose tile's colliderType is not None is a 1x1 box.
    public class TilemapCollider2D : Collider2D
    {
        [NonSerialized] int version = -1;
        [NonSerialized] HashSet<Vector3Int> cells;
        [NonSerialized] Shape bounds;

        HashSet<Vector3Int> Cells()
        {
            Tilemap map = GetComponent<Tilemap>();
            if (map.version != version)
            {
                version = map.version;
                cells = map.Cells.Where(c => c.Value is Tile t && t.colliderType != Tile.ColliderType.None).Select(c => c.Key).ToHashSet();
                bounds = cells.Count == 0 ? new Shape() : Shape.Box(new Vector2(cells.Min(c => c.x), cells.Min(c => c.y)), new Vector2(cells.Max(c => c.x) + 1, cells.Max(c => c.y) + 1));
            }
            return cells;
        }

        internal override Shape Bounds
        {
            get
            {
                Cells();
                Vector2 p = transform.position, s = transform.lossyScale;
                return Shape.Box(p + Shape.Mul(bounds.min, s), p + Shape.Mul(bounds.max, s));
            }
        }

        internal override IEnumerable<Shape> Shapes(Shape area)
        {
            HashSet<Vector3Int> set = Cells();
            Vector2 p = transform.position, s = transform.lossyScale;
            int x0 = Mathf.FloorToInt((area.min.x - p.x) / s.x), x1 = Mathf.FloorToInt((area.max.x - p.x) / s.x);
            int y0 = Mathf.FloorToInt((area.min.y - p.y) / s.y), y1 = Mathf.FloorToInt((area.max.y - p.y) / s.y);
            if ((long)(x1 - x0 + 1) * (y1 - y0 + 1) > set.Count)
            {
                foreach (Vector3Int c in set)
                    if (c.x >= x0 && c.x <= x1 && c.y >= y0 && c.y <= y1) yield return Cell(c, p, s);
                yield break;
            }
            for (int x = x0; x <= x1; x++)
                for (int y = y0; y <= y1; y++)
                    if (set.Contains(new Vector3Int(x, y, 0))) yield return Cell(new Vector3Int(x, y, 0), p, s);
        }

        static Shape Cell(Vector3Int c, Vector2 p, Vector2 s) => Shape.Box(p + new Vector2(c.x * s.x, c.y * s.y), p + new Vector2((c.x + 1) * s.x, (c.y + 1) * s.y));
    }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Only this velocity moves the body, in Physics2D.Step, with no gravity, drag or forces,
        /// whereas Unity's dynamic Rigidbody2D falls under gravity by default.
        /// </summary>
        public Vector2 velocity;
        /// <summary>
        /// Physics2D.Step never reads mass, whereas in Unity it changes how colliding bodies push
        /// each other.
        /// </summary>
        public float mass = 1;

        public Vector2 position
        {
            get
            {
                if (destroyed) throw new MissingReferenceException("The object of type 'Rigidbody2D' has been destroyed but you are still trying to access it.");
                return transform.position;
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;
    }

    public static class Physics2D
    {
        public static bool queriesStartInColliders = true;
        const int IgnoreRaycast = 1 << 2, DefaultLayers = ~IgnoreRaycast;
        static HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>(), contacts = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { triggers.Clear(); contacts.Clear(); }

        static IEnumerable<Collider2D> Live(int layerMask) =>
            Runtime.colliders.Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0);

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultLayers)
        {
            Shape s = Shape.Circle(point, radius);
            return Live(layerMask).Where(c => c.Overlaps(s)).ToArray();
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
        {
            Shape s = Shape.Box(new Vector2(Math.Min(pointA.x, pointB.x), Math.Min(pointA.y, pointB.y)), new Vector2(Math.Max(pointA.x, pointB.x), Math.Max(pointA.y, pointB.y)));
            return Live(DefaultLayers).Where(c => c.Overlaps(s)).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            RaycastHit2D hit = new RaycastHit2D { distance = float.MaxValue };
            Vector2 d = direction.normalized;
            if (d == Vector2.zero) return new RaycastHit2D();
            foreach (Collider2D c in Live(DefaultLayers))
            {
                Shape all = c.Bounds;
                if (all.Ray(origin, d) < 0 && !all.Contains(origin)) continue;
                foreach (Shape s in c.Shapes(Shape.Box(all.min - new Vector2(1, 1), all.max + new Vector2(1, 1))))
                {
                    if (!queriesStartInColliders && s.Contains(origin)) continue;
                    float t = s.Ray(origin, d);
                    if (t >= 0 && t < hit.distance) hit = new RaycastHit2D { collider = c, distance = t };
                }
            }
            return hit.collider == null ? new RaycastHit2D() : hit;
        }

        // One step: each body moves by velocity along x, then y; a move into a new overlap with a
        // solid collider is not made and that velocity component becomes 0.
        internal static void Step(float dt)
        {
            List<Collider2D> all = Runtime.colliders.Where(c => c.Live).ToList();
            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
            foreach (Rigidbody2D rb in Runtime.bodies.ToList())
            {
                if (rb.destroyed || !rb.gameObject.activeInHierarchy || rb.velocity == Vector2.zero) continue;
                List<Collider2D> mine = all.Where(c => c.gameObject == rb.gameObject && !c.isTrigger).ToList();
                Move(rb, new Vector2(rb.velocity.x * dt, 0), mine, all, touching, true);
                Move(rb, new Vector2(0, rb.velocity.y * dt), mine, all, touching, false);
            }

            HashSet<(Collider2D, Collider2D)> overlapping = new HashSet<(Collider2D, Collider2D)>();
            foreach (Collider2D a in all.Where(c => c.body != null))
            {
                Shape sa = a.Bounds;
                foreach (Collider2D b in all)
                {
                    if (b.gameObject == a.gameObject || (b.body != null && overlapping.Contains((b, a))) || !b.Bounds.Overlaps(sa)) continue;
                    if (a.Shapes(b.Bounds).Any(b.Overlaps)) overlapping.Add((a, b));
                }
            }
            foreach (var p in overlapping.Where(p => !p.Item1.isTrigger && !p.Item2.isTrigger)) touching.Add(p);

            HashSet<(Collider2D, Collider2D)> nowTriggers = overlapping.Where(p => p.Item1.isTrigger || p.Item2.isTrigger).ToHashSet();
            // Only enter and exit are sent for triggers, with no OnTriggerStay2D each step as
            // Unity sends.
            foreach (var p in nowTriggers.Where(p => !triggers.Contains(p)).ToList()) Both(p, "OnTriggerEnter2D", false);
            foreach (var p in triggers.Where(p => !nowTriggers.Contains(p)).ToList()) Both(p, "OnTriggerExit2D", false);
            triggers = nowTriggers;
            // Only OnCollisionEnter2D is sent; unlike Unity, no OnCollisionStay2D or
            // OnCollisionExit2D ever follows.
            foreach (var p in touching.Where(p => !contacts.Contains(p) && !contacts.Contains((p.Item2, p.Item1))).ToList()) Both(p, "OnCollisionEnter2D", true);
            contacts = touching;
        }

        static void Move(Rigidbody2D rb, Vector2 delta, List<Collider2D> mine, List<Collider2D> all, HashSet<(Collider2D, Collider2D)> touching, bool alongX)
        {
            if (delta == Vector2.zero) return;
            bool blocked = false;
            foreach (Collider2D c in mine)
            {
                Shape from = c.Bounds, to = from.Moved(delta);
                foreach (Collider2D o in all)
                {
                    if (o.isTrigger || o.gameObject == rb.gameObject || !o.Live) continue;
                    if (o.Overlaps(to) && !o.Overlaps(from)) { blocked = true; touching.Add((c, o)); }
                }
            }
            // A blocked step is dropped whole, so a body can stop up to one step's distance short
            // of the surface, whereas Unity's solver brings it to contact.
            if (blocked)
            {
                rb.velocity = alongX ? new Vector2(0, rb.velocity.y) : new Vector2(rb.velocity.x, 0);
                return;
            }
            rb.transform.position += (Vector3)delta;
        }

        // Each side hears of the other, if its object is still there and active.
        static void Both((Collider2D, Collider2D) p, string message, bool collision)
        {
            var (a, b) = p;
            if (!a.destroyed && a.gameObject.activeInHierarchy) Runtime.SendToObject(a.gameObject, message, collision ? new Collision2D { collider = b } : (object)b);
            if (!b.destroyed && b.gameObject.activeInHierarchy) Runtime.SendToObject(b.gameObject, message, collision ? new Collision2D { collider = a } : (object)a);
        }
    }
}
