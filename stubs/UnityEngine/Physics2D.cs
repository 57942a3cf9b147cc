// Stand-in for UnityEngine's 2D physics types (Rigidbody2D, colliders, collisions, contacts, ray hits,
// layer masks, joints as data). Plain axis-aligned boxes and circles, no rotation, no friction; the
// stepping and the queries are in Physics2DWorld.cs.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    [System.Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezeRotation = 4,
        FreezePosition = 3,
        FreezeAll = 7
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints2D constraints { get; set; }
        public RigidbodyType2D bodyType { get; set; }

        // Force mode: applied over the next step as force / mass * step.
        internal Vector2 force;

        public void AddForce(Vector2 force)
        {
            this.force = new Vector2(this.force.x + force.x, this.force.y + force.y);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The Rigidbody2D on this object or the nearest one up its parents; null for a static collider.</summary>
        internal Rigidbody2D body
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                {
                    var b = t.GetComponent<Rigidbody2D>();
                    if (b != null) return b;
                }
                return null;
            }
        }

        internal abstract Physics2D.Shape Shape();

        public Bounds bounds
        {
            get
            {
                var s = Shape();
                var z = transform.position.z;
                return new Bounds(new Vector3(s.c.x, s.c.y, z), new Vector3(s.h.x * 2f, s.h.y * 2f, 0f));
            }
        }

        public bool IsTouching(Collider2D collider)
        {
            // The test runs against the colliders' current positions at the moment of the call.
            // Unity instead answers from the state of the last physics step, so a collider moved
            // since that step can give a different result here.
            if (!Physics2D.Live(this) || !Physics2D.Live(collider)) return false;
            return Physics2D.Touching(this, collider, null);
        }

        public bool IsTouchingLayers(int layerMask = -1)
        {
            if (!Physics2D.Live(this)) return false;
            foreach (var other in Physics2D.LiveColliders())
                if ((layerMask & (1 << other.gameObject.layer)) != 0 && Physics2D.Touching(this, other, null))
                    return true;
            return false;
        }

        /// <summary>The contact points with the non-trigger colliders this one touches.</summary>
        public int GetContacts(ContactPoint2D[] contacts)
        {
            // The contacts are worked out at call time from the current shapes, unlike Unity,
            // which reports the contacts found in the last physics step. The result can be
            // truncated: it copies at most contacts.Length points and returns that count.
            if (!Physics2D.Live(this) || isTrigger) return 0;
            var points = new List<ContactPoint2D>();
            foreach (var other in Physics2D.LiveColliders())
                if (!other.isTrigger) Physics2D.Touching(this, other, points);
            var n = System.Math.Min(points.Count, contacts.Length);
            for (var i = 0; i < n; i++) contacts[i] = points[i];
            return n;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        // Kept as data: boxes stay square-cornered.
        public float edgeRadius { get; set; }

        internal override Physics2D.Shape Shape() { return Box(this, size); }

        internal static Physics2D.Shape Box(Collider2D c, Vector2 size)
        {
            var p = c.transform.position;
            var s = c.transform.lossyScale;
            return new Physics2D.Shape
            {
                c = new Vector2(p.x + c.offset.x * s.x, p.y + c.offset.y * s.y),
                h = new Vector2(System.Math.Abs(size.x * s.x) / 2f, System.Math.Abs(size.y * s.y) / 2f)
            };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Physics2D.Shape Shape()
        {
            var p = transform.position;
            var s = transform.lossyScale;
            var r = radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Abs(s.y));
            return new Physics2D.Shape
            {
                circle = true,
                r = r,
                c = new Vector2(p.x + offset.x * s.x, p.y + offset.y * s.y),
                h = new Vector2(r, r)
            };
        }
    }

    /// <summary>Joint as data only: it holds nothing and moves nothing.</summary>
    public class HingeJoint2D : Behaviour { }

    public struct ContactPoint2D
    {
        internal Vector2 m_Point;
        public Vector2 point { get { return m_Point; } }
    }

    public class Collision2D
    {
        internal Collider2D m_Collider;
        internal ContactPoint2D[] m_Contacts;

        /// <summary>The other side's Rigidbody2D object, or its collider's object when it has no body.</summary>
        public GameObject gameObject
        {
            get
            {
                var b = m_Collider.body;
                return b != null ? b.gameObject : m_Collider.gameObject;
            }
        }

        public Collider2D collider { get { return m_Collider; } }
        public ContactPoint2D[] contacts { get { return m_Contacts; } }

        public int GetContacts(ContactPoint2D[] contacts)
        {
            var n = System.Math.Min(m_Contacts.Length, contacts.Length);
            System.Array.Copy(m_Contacts, contacts, n);
            return n;
        }
    }

    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point;
        internal float m_Distance;

        public Collider2D collider { get { return m_Collider; } }
        public Vector2 point { get { return m_Point; } }
        public float distance { get { return m_Distance; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
    }

    public struct LayerMask
    {
        // The project's layers: Unity's built-ins, then the games' own from 8 up.
        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "Colliders", "Explodable", "Player", "Mob", "Magnetic Field", "Rope"
        };

        public static int NameToLayer(string layerName)
        {
            for (var i = 0; i < names.Length; i++)
                if (names[i] != null && names[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            var mask = 0;
            foreach (var n in layerNames)
            {
                var layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
