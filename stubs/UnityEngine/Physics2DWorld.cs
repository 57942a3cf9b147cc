// Stand-in for UnityEngine's Physics2D: the plain 2D world. Simulate(step) moves the bodies, pushes
// dynamic bodies out of solid colliders and sends the trigger and collision messages; the queries
// (ray casts, line casts, touching, contacts) test the same axis-aligned boxes and circles.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        const int DefaultRaycastLayers = ~(1 << 2);   // every layer but "Ignore Raycast"

        /// <summary>
        /// Gravity here is private and fixed at this value, whereas in Unity Physics2D.gravity is a
        /// public property that scripts can read and change, with this value as its default.
        /// </summary>
        static readonly Vector2 gravity = new Vector2(0f, -9.81f);
        // Shapes this close count as touching (Unity's default contact offset).
        const float skin = 0.01f;
        // Overlaps deeper than this are pushed apart.
        const float slop = 1e-5f;

        /// <summary>
        /// A shape holds no angle, so every box stays axis-aligned and a collider's rotation has no
        /// effect on it; in Unity a BoxCollider2D turns with its transform, and polygon, capsule
        /// and edge colliders are also available.
        /// </summary>
        internal struct Shape
        {
            public bool circle;
            public Vector2 c;   // centre
            public Vector2 h;   // half size (a circle: its radius both ways)
            public float r;     // radius of a circle
        }

        enum Kind { Static, Kinematic, Dynamic }

        // ---------------------------------------------------------------- live objects

        internal static bool Live(Collider2D c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        internal static List<Collider2D> LiveColliders()
        {
            var list = new List<Collider2D>();
            foreach (var c in Engine.Components)
                if (c is Collider2D col && !col.destroyed && Live(col)) list.Add(col);
            return list;
        }

        static Kind KindOf(Rigidbody2D b)
        {
            if (b == null || b.bodyType == RigidbodyType2D.Static) return Kind.Static;
            return b.bodyType == RigidbodyType2D.Kinematic ? Kind.Kinematic : Kind.Dynamic;
        }

        /// <summary>Whether the two colliders can touch at all: not the same body, a trigger meets
        /// anything that has a moving body on one side, two solids need a dynamic body on one side.</summary>
        static bool Pairs(Collider2D a, Collider2D b, Rigidbody2D ba, Rigidbody2D bb)
        {
            // Layers play no part in pairing here. Unity also drops pairs whose layers are
            // excluded by the layer collision matrix, or that Physics2D.IgnoreCollision has set to
            // ignore each other, and this stub checks neither.
            if (ReferenceEquals(a, b)) return false;
            if (ba != null && ReferenceEquals(ba, bb)) return false;
            Kind ka = KindOf(ba), kb = KindOf(bb);
            if (a.isTrigger || b.isTrigger) return ka != Kind.Static || kb != Kind.Static;
            return ka == Kind.Dynamic || kb == Kind.Dynamic;
        }

        /// <summary>Whether a and b touch; when points is given, the contact points (solids only) are added to it.</summary>
        internal static bool Touching(Collider2D a, Collider2D b, List<ContactPoint2D> points)
        {
            if (!Pairs(a, b, a.body, b.body)) return false;
            float depth; Vector2 normal;
            var sa = a.Shape(); var sb = b.Shape();
            Test(sa, sb, out normal, out depth);
            if (depth <= -skin) return false;
            if (points != null && !a.isTrigger && !b.isTrigger) AddPoints(sa, sb, normal, points);
            return true;
        }

        // ---------------------------------------------------------------- geometry

        /// <summary>Penetration of b into a along normal (from a towards b); negative is a gap.</summary>
        static void Test(Shape a, Shape b, out Vector2 normal, out float depth)
        {
            float dx = b.c.x - a.c.x, dy = b.c.y - a.c.y;
            if (!a.circle && !b.circle)
            {
                float ox = a.h.x + b.h.x - Math.Abs(dx), oy = a.h.y + b.h.y - Math.Abs(dy);
                if (ox < oy) { normal = new Vector2(dx < 0 ? -1f : 1f, 0f); depth = ox; }
                else { normal = new Vector2(0f, dy < 0 ? -1f : 1f); depth = oy; }
                return;
            }
            if (a.circle && b.circle)
            {
                float d = (float)Math.Sqrt(dx * dx + dy * dy);
                normal = d > 1e-6f ? new Vector2(dx / d, dy / d) : new Vector2(0f, 1f);
                depth = a.r + b.r - d;
                return;
            }
            if (a.circle)
            {
                Test(b, a, out normal, out depth);
                normal = new Vector2(-normal.x, -normal.y);
                return;
            }
            // a is a box, b a circle
            float qx = Clamp(b.c.x, a.c.x - a.h.x, a.c.x + a.h.x);
            float qy = Clamp(b.c.y, a.c.y - a.h.y, a.c.y + a.h.y);
            if (qx == b.c.x && qy == b.c.y)
            {
                // centre inside the box: out through the nearest face
                float ox = a.h.x - Math.Abs(dx), oy = a.h.y - Math.Abs(dy);
                if (ox < oy) { normal = new Vector2(dx < 0 ? -1f : 1f, 0f); depth = ox + b.r; }
                else { normal = new Vector2(0f, dy < 0 ? -1f : 1f); depth = oy + b.r; }
                return;
            }
            float vx = b.c.x - qx, vy = b.c.y - qy;
            float dist = (float)Math.Sqrt(vx * vx + vy * vy);
            normal = new Vector2(vx / dist, vy / dist);
            depth = b.r - dist;
        }

        /// <summary>
        /// Each contact point gets only a position (m_Point) and no normal, separation or impulse,
        /// whereas Unity fills a ContactPoint2D with its normal as well.
        /// </summary>
        static void AddPoints(Shape a, Shape b, Vector2 n, List<ContactPoint2D> points)
        {
            if (!a.circle && !b.circle)
            {
                // the two ends of the shared stretch of the touching faces
                if (n.y != 0f)
                {
                    float lo = Math.Max(a.c.x - a.h.x, b.c.x - b.h.x), hi = Math.Min(a.c.x + a.h.x, b.c.x + b.h.x);
                    float y = n.y > 0 ? (a.c.y + a.h.y + b.c.y - b.h.y) / 2f : (a.c.y - a.h.y + b.c.y + b.h.y) / 2f;
                    AddSegment(points, new Vector2(lo, y), new Vector2(hi, y), lo >= hi);
                }
                else
                {
                    float lo = Math.Max(a.c.y - a.h.y, b.c.y - b.h.y), hi = Math.Min(a.c.y + a.h.y, b.c.y + b.h.y);
                    float x = n.x > 0 ? (a.c.x + a.h.x + b.c.x - b.h.x) / 2f : (a.c.x - a.h.x + b.c.x + b.h.x) / 2f;
                    AddSegment(points, new Vector2(x, lo), new Vector2(x, hi), lo >= hi);
                }
                return;
            }
            // one point, on the circle's surface
            Vector2 p;
            if (b.circle) p = new Vector2(b.c.x - n.x * b.r, b.c.y - n.y * b.r);
            else p = new Vector2(a.c.x + n.x * a.r, a.c.y + n.y * a.r);
            points.Add(new ContactPoint2D { m_Point = p });
        }

        static void AddSegment(List<ContactPoint2D> points, Vector2 p1, Vector2 p2, bool single)
        {
            if (single)
            {
                points.Add(new ContactPoint2D { m_Point = new Vector2((p1.x + p2.x) / 2f, (p1.y + p2.y) / 2f) });
                return;
            }
            points.Add(new ContactPoint2D { m_Point = p1 });
            points.Add(new ContactPoint2D { m_Point = p2 });
        }

        static float Clamp(float v, float lo, float hi) { return v < lo ? lo : v > hi ? hi : v; }

        // ---------------------------------------------------------------- stepping

        struct PairKey
        {
            public Collider2D a, b;
            public bool trigger;
        }

        sealed class PairComparer : IEqualityComparer<PairKey>
        {
            public bool Equals(PairKey x, PairKey y)
            {
                return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) ||
                       (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
            }

            public int GetHashCode(PairKey k)
            {
                return RuntimeHelpers.GetHashCode(k.a) ^ RuntimeHelpers.GetHashCode(k.b);
            }
        }

        static Dictionary<PairKey, bool> touching = new Dictionary<PairKey, bool>(new PairComparer());

        /// <summary>One physics step: bodies move, dynamic bodies are pushed out of solids, messages are sent.</summary>
        public static bool Simulate(float step)
        {
            var colliders = LiveColliders();
            var bodyOf = new Dictionary<Collider2D, Rigidbody2D>(ReferenceEqualityComparer.Instance);
            var own = new Dictionary<Rigidbody2D, List<Collider2D>>(ReferenceEqualityComparer.Instance);
            foreach (var c in colliders)
            {
                var b = c.body;
                bodyOf[c] = b;
                if (b == null || c.isTrigger) continue;
                if (!own.TryGetValue(b, out var list)) own[b] = list = new List<Collider2D>();
                list.Add(c);
            }
            var bodies = new List<Rigidbody2D>();
            foreach (var c in Engine.Components)
                if (c is Rigidbody2D b && !b.destroyed && b.gameObject.activeInHierarchy) bodies.Add(b);

            foreach (var b in bodies)
                if (KindOf(b) == Kind.Kinematic) Move(b, b.velocity.x * step, b.velocity.y * step);

            // new velocities first, so that each solid's reach this step is known
            var moving = new List<Rigidbody2D>();
            var reach = new Dictionary<Rigidbody2D, Vector2>(ReferenceEqualityComparer.Instance);
            foreach (var b in bodies)
            {
                if (KindOf(b) != Kind.Dynamic) { b.force = Vector2.zero; continue; }
                var v = b.velocity;
                float im = b.mass > 0f ? 1f / b.mass : 0f;
                v = new Vector2(v.x + (gravity.x * b.gravityScale + b.force.x * im) * step,
                                v.y + (gravity.y * b.gravityScale + b.force.y * im) * step);
                b.force = Vector2.zero;
                if ((b.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
                if ((b.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
                b.velocity = v;
                moving.Add(b);
                reach[b] = new Vector2(Math.Abs(v.x * step) + 0.1f, Math.Abs(v.y * step) + 0.1f);
            }

            // the solids where they stand (a body's own entries are renewed once it has moved), and for
            // each moving body the solids within reach of it (sort and sweep along x)
            var solids = new List<(Shape s, Rigidbody2D b)>();
            var index = new Dictionary<Collider2D, int>(ReferenceEqualityComparer.Instance);
            var boxes = new List<(float x0, float x1, float y0, float y1, int i)>();
            foreach (var c in colliders)
            {
                if (c.isTrigger) continue;
                var sh = c.Shape();
                var b = bodyOf[c];
                var r = b != null && reach.TryGetValue(b, out var rv) ? rv : new Vector2(skin, skin);
                index[c] = solids.Count;
                boxes.Add((sh.c.x - sh.h.x - r.x, sh.c.x + sh.h.x + r.x, sh.c.y - sh.h.y - r.y, sh.c.y + sh.h.y + r.y, solids.Count));
                solids.Add((sh, b));
            }
            boxes.Sort((p, q) => p.x0.CompareTo(q.x0));
            var near = new Dictionary<Rigidbody2D, HashSet<int>>(ReferenceEqualityComparer.Instance);
            for (var i = 0; i < boxes.Count; i++)
                for (var j = i + 1; j < boxes.Count && boxes[j].x0 <= boxes[i].x1; j++)
                {
                    if (boxes[j].y0 > boxes[i].y1 || boxes[i].y0 > boxes[j].y1) continue;
                    Rigidbody2D bi = solids[boxes[i].i].b, bj = solids[boxes[j].i].b;
                    if (bi != null && ReferenceEquals(bi, bj)) continue;
                    if (bi != null && reach.ContainsKey(bi)) Near(near, bi).Add(boxes[j].i);
                    if (bj != null && reach.ContainsKey(bj)) Near(near, bj).Add(boxes[i].i);
                }

            foreach (var b in moving)
            {
                float dx = b.velocity.x * step, dy = b.velocity.y * step;
                if (!own.TryGetValue(b, out var mine) || !near.TryGetValue(b, out var around))
                {
                    Move(b, dx, dy);
                    if (mine != null) foreach (var m in mine) solids[index[m]] = (m.Shape(), b);
                    continue;
                }
                var others = new List<Shape>();
                foreach (var i in around) others.Add(solids[i].s);
                SweepAxis(b, mine, others, dx, true);
                SweepAxis(b, mine, others, dy, false);
                PushOut(b, mine, others);
                foreach (var m in mine) solids[index[m]] = (m.Shape(), b);
            }

            SendMessages(colliders, bodyOf);
            return true;
        }

        static HashSet<int> Near(Dictionary<Rigidbody2D, HashSet<int>> near, Rigidbody2D b)
        {
            if (!near.TryGetValue(b, out var set)) near[b] = set = new HashSet<int>();
            return set;
        }

        static void Move(Rigidbody2D b, float dx, float dy)
        {
            if ((b.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) dx = 0f;
            if ((b.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) dy = 0f;
            if (dx == 0f && dy == 0f) return;
            var p = b.transform.position;
            b.transform.position = new Vector3(p.x + dx, p.y + dy, p.z);
        }

        /// <summary>Moves the body along one axis and backs it out of the boxes it ran into on that axis
        /// (ones it was already inside are left to PushOut).</summary>
        static void SweepAxis(Rigidbody2D b, List<Collider2D> mine, List<Shape> others, float d, bool x)
        {
            if (d == 0f || (b.constraints & (x ? RigidbodyConstraints2D.FreezePositionX : RigidbodyConstraints2D.FreezePositionY)) != 0)
                return;
            Move(b, x ? d : 0f, x ? 0f : d);
            float back = 0f;
            foreach (var m in mine)
            {
                var sm = m.Shape();
                if (sm.circle) continue;
                foreach (var so in others)
                {
                    if (so.circle || BoxDepth(sm, so) <= slop) continue;
                    var before = sm;
                    if (x) before.c.x -= d; else before.c.y -= d;
                    if (BoxDepth(before, so) > slop) continue;
                    float need = x
                        ? (d > 0 ? sm.c.x + sm.h.x - (so.c.x - so.h.x) : so.c.x + so.h.x - (sm.c.x - sm.h.x))
                        : (d > 0 ? sm.c.y + sm.h.y - (so.c.y - so.h.y) : so.c.y + so.h.y - (sm.c.y - sm.h.y));
                    if (need > back) back = need;
                }
            }
            if (back <= 0f) return;
            if (back > Math.Abs(d)) back = Math.Abs(d);
            float s = d > 0 ? -back : back;
            Move(b, x ? s : 0f, x ? 0f : s);
            var v = b.velocity;
            if (x) v.x = 0f; else v.y = 0f;
            b.velocity = v;
        }

        static float BoxDepth(Shape a, Shape b)
        {
            return Math.Min(a.h.x + b.h.x - Math.Abs(b.c.x - a.c.x), a.h.y + b.h.y - Math.Abs(b.c.y - a.c.y));
        }

        /// <summary>Pushes the body out of any solid it still overlaps, the shortest way, and drops the
        /// velocity going into it.</summary>
        static void PushOut(Rigidbody2D b, List<Collider2D> mine, List<Shape> others)
        {
            for (var pass = 0; pass < 4; pass++)
            {
                var moved = false;
                foreach (var m in mine)
                    foreach (var so in others)
                    {
                        float depth; Vector2 n;
                        Test(m.Shape(), so, out n, out depth);
                        if (depth <= slop) continue;
                        if ((b.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) n.x = 0f;
                        if ((b.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) n.y = 0f;
                        if (n.x == 0f && n.y == 0f) continue;
                        Move(b, -n.x * depth, -n.y * depth);
                        moved = true;
                        var v = b.velocity;
                        float into = v.x * n.x + v.y * n.y;
                        if (into > 0f) b.velocity = new Vector2(v.x - n.x * into, v.y - n.y * into);
                    }
                if (!moved) return;
            }
        }

        // ---------------------------------------------------------------- messages

        static void SendMessages(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf)
        {
            var now = new Dictionary<PairKey, bool>(new PairComparer());
            var order = new List<PairKey>();
            var sorted = new List<(float min, float max, Collider2D c, Shape s)>();
            foreach (var c in colliders)
            {
                var s = c.Shape();
                sorted.Add((s.c.x - s.h.x - skin, s.c.x + s.h.x + skin, c, s));
            }
            sorted.Sort((p, q) => p.min.CompareTo(q.min));
            for (var i = 0; i < sorted.Count; i++)
                for (var j = i + 1; j < sorted.Count && sorted[j].min <= sorted[i].max; j++)
                {
                    Collider2D a = sorted[i].c, b = sorted[j].c;
                    if (!Pairs(a, b, bodyOf[a], bodyOf[b])) continue;
                    Test(sorted[i].s, sorted[j].s, out _, out var depth);
                    if (depth <= -skin) continue;
                    var key = new PairKey { a = a, b = b, trigger = a.isTrigger || b.isTrigger };
                    now[key] = key.trigger;
                    order.Add(key);
                }

            var ended = new List<PairKey>();
            // Only Enter and Exit messages come out of this comparison. Unity also sends
            // OnTriggerStay2D and OnCollisionStay2D on each step that a pair stays in touch, and
            // this method sends no Stay message.
            foreach (var old in touching)
                if (!now.TryGetValue(old.Key, out var trig) || trig != old.Value) ended.Add(old.Key);
            var previous = touching;
            touching = now;

            foreach (var k in ended)
            {
                if (k.trigger)
                {
                    Send(k.a, "OnTriggerExit2D", k.b);
                    Send(k.b, "OnTriggerExit2D", k.a);
                }
                else
                {
                    Send(k.a, "OnCollisionExit2D", MakeCollision(k.b, null));
                    Send(k.b, "OnCollisionExit2D", MakeCollision(k.a, null));
                }
            }
            foreach (var k in order)
            {
                if (previous.TryGetValue(k, out var trig) && trig == k.trigger) continue;
                if (k.trigger)
                {
                    Send(k.a, "OnTriggerEnter2D", k.b);
                    Send(k.b, "OnTriggerEnter2D", k.a);
                }
                else
                {
                    var pa = new List<ContactPoint2D>();
                    var pb = new List<ContactPoint2D>();
                    Touching(k.a, k.b, pa);
                    Touching(k.b, k.a, pb);
                    Send(k.a, "OnCollisionEnter2D", MakeCollision(k.b, pa));
                    Send(k.b, "OnCollisionEnter2D", MakeCollision(k.a, pb));
                }
            }
        }

        static Collision2D MakeCollision(Collider2D other, List<ContactPoint2D> points)
        {
            // The Collision2D is given only the other collider and the contact points. Unity also
            // reports the relative velocity, the bodies involved and the receiving collider.
            return new Collision2D
            {
                m_Collider = other,
                m_Contacts = points == null ? new ContactPoint2D[0] : points.ToArray()
            };
        }

        /// <summary>Sends the message to the collider's object and to its body's object (once each).</summary>
        static void Send(Collider2D c, string message, object arg)
        {
            if (ReferenceEquals(c, null) || !Object.IsAlive(c)) return;
            var go = c.gameObject;
            var b = c.body;
            Deliver(go, message, arg);
            if (b != null && !ReferenceEquals(b.gameObject, go)) Deliver(b.gameObject, message, arg);
        }

        // Messages reach disabled MonoBehaviours too, as in Unity; not inactive or destroyed objects.
        static void Deliver(GameObject go, string message, object arg)
        {
            if (Object.IsAlive(go) && go.activeInHierarchy) Engine.SendMessage(go, message, arg);
        }

        // ---------------------------------------------------------------- queries

        public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results,
            float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            if (len < 1e-9f) return 0;
            var dir = new Vector2(direction.x / len, direction.y / len);
            var hits = new List<RaycastHit2D>();
            foreach (var c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (Ray(c.Shape(), origin, dir, out var t) && t <= distance)
                    hits.Add(new RaycastHit2D
                    {
                        m_Collider = c,
                        m_Distance = t,
                        m_Point = new Vector2(origin.x + dir.x * t, origin.y + dir.y * t)
                    });
            }
            hits.Sort((p, q) => p.m_Distance.CompareTo(q.m_Distance));
            var n = Math.Min(hits.Count, results.Length);
            for (var i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers)
        {
            var d = new Vector2(end.x - start.x, end.y - start.y);
            float len = (float)Math.Sqrt(d.x * d.x + d.y * d.y);
            if (len < 1e-9f)
            {
                // a point: the colliders containing it
                var n = 0;
                foreach (var c in LiveColliders())
                    if (n < results.Length && (layerMask & (1 << c.gameObject.layer)) != 0 && Ray(c.Shape(), start, new Vector2(1f, 0f), out var t) && t == 0f)
                        results[n++] = new RaycastHit2D { m_Collider = c, m_Point = start };
                return n;
            }
            return RaycastNonAlloc(start, d, results, len, layerMask);
        }

        /// <summary>Distance along the unit direction to where the ray enters the shape (0 when it starts inside).</summary>
        static bool Ray(Shape s, Vector2 o, Vector2 d, out float t)
        {
            t = 0f;
            if (s.circle)
            {
                float fx = o.x - s.c.x, fy = o.y - s.c.y;
                float cc = fx * fx + fy * fy - s.r * s.r;
                if (cc <= 0f) return true;
                float bb = fx * d.x + fy * d.y;
                float disc = bb * bb - cc;
                if (bb > 0f || disc < 0f) return false;
                t = -bb - (float)Math.Sqrt(disc);
                return true;
            }
            float tmin = 0f, tmax = float.PositiveInfinity;
            if (!Slab(o.x, d.x, s.c.x - s.h.x, s.c.x + s.h.x, ref tmin, ref tmax)) return false;
            if (!Slab(o.y, d.y, s.c.y - s.h.y, s.c.y + s.h.y, ref tmin, ref tmax)) return false;
            t = tmin;
            return true;
        }

        static bool Slab(float o, float d, float lo, float hi, ref float tmin, ref float tmax)
        {
            if (Math.Abs(d) < 1e-12f) return o >= lo && o <= hi;
            float t1 = (lo - o) / d, t2 = (hi - o) / d;
            if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
            if (t1 > tmin) tmin = t1;
            if (t2 < tmax) tmax = t2;
            return tmin <= tmax;
        }
    }
}
