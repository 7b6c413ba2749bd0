// Stand-in for the Unity engine API (2D physics), written for running the game's scripts outside Unity.
// Nothing is simulated: bodies keep the values they are given, collisions and triggers reach scripts only
// when the host sends OnCollisionEnter2D/OnTriggerEnter2D, and point, circle and ray queries are plain
// geometry against the shapes of the enabled colliders of active objects (transform, lossyScale, offset).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public sealed class Rigidbody2D : Component {
        [SerializeField] private float _mass = 1f;
        [SerializeField] private bool _isKinematic, _freezeRotation;
        [SerializeField] private Vector2 _centerOfMass;
        private Vector2 _velocity;
        private float _angularVelocity;

        public Vector2 velocity { get { return _velocity; } set { _velocity = value; } }
        public float angularVelocity { get { return _angularVelocity; } set { _angularVelocity = value; } }
        public bool isKinematic { get { return _isKinematic; } set { _isKinematic = value; } }
        public float mass { get { return _mass; } set { _mass = Mathf.Max(value, 1e-4f); } }
        public Vector2 centerOfMass { get { return _centerOfMass; } set { _centerOfMass = value; } }
        public bool freezeRotation { get { return _freezeRotation; } set { _freezeRotation = value; } }

        // A force acts for one physics step (Time.fixedDeltaTime); an impulse at once. Kinematic bodies
        // ignore both.
        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
        public void AddForce(Vector2 force, ForceMode2D mode) {
            if (_isKinematic) return;
            // Force mode changes the velocity at once by force / mass * Time.fixedDeltaTime, where
            // Unity stores the force and applies it in the next physics step; for example, a force
            // of (10, 0) on a mass of 2 with a step of 0.02 adds (0.1, 0) to velocity before the
            // call returns.
            _velocity += force / _mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        }
        public void AddTorque(float torque) { AddTorque(torque, ForceMode2D.Force); }
        public void AddTorque(float torque, ForceMode2D mode) {
            if (_isKinematic || _freezeRotation) return;
            // Treated as a unit-inertia body; angular velocity is in degrees per second.
            _angularVelocity += torque / _mass * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f) * Mathf.Rad2Deg;
        }
    }

    public abstract class Collider2D : Behaviour {
        [SerializeField] private bool _isTrigger;
        [SerializeField] private Vector2 _offset;

        public bool isTrigger { get { return _isTrigger; } set { _isTrigger = value; } }
        public Vector2 offset { get { return _offset; } set { _offset = value; } }
        public Rigidbody2D attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody2D>(); } }

        public bool OverlapPoint(Vector2 point) { return Shape().Contains(point); }

        internal override void OnActivated() { _awakeCalled = true; }

        internal Vector2 World(Vector2 local) {
            var p = transform.TransformPoint(new Vector3(local.x + _offset.x, local.y + _offset.y, 0f));
            return new Vector2(p.x, p.y);
        }
        internal abstract Shape2D Shape();
    }

    public sealed class BoxCollider2D : Collider2D {
        [SerializeField] private Vector2 _size = Vector2.one;
        public Vector2 size { get { return _size; } set { _size = value; } }
        internal override Shape2D Shape() {
            float x = _size.x / 2f, y = _size.y / 2f;
            return Shape2D.Polygon(new[] { World(new Vector2(-x, -y)), World(new Vector2(x, -y)), World(new Vector2(x, y)), World(new Vector2(-x, y)) });
        }
    }

    public sealed class CircleCollider2D : Collider2D {
        [SerializeField] private float _radius = 0.5f;
        public float radius { get { return _radius; } set { _radius = value; } }
        internal override Shape2D Shape() {
            var s = transform.lossyScale;
            return Shape2D.Circle(World(Vector2.zero), _radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }

    public sealed class PolygonCollider2D : Collider2D {
        [SerializeField] private Vector2[] _points = {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        public Vector2[] points { get { return (Vector2[])_points.Clone(); } set { _points = (Vector2[])value.Clone(); } }
        internal override Shape2D Shape() { return Shape2D.Polygon(_points.Select(World).ToArray()); }
    }

    public sealed class EdgeCollider2D : Collider2D {
        [SerializeField] private Vector2[] _points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };
        public Vector2[] points { get { return (Vector2[])_points.Clone(); } set { _points = (Vector2[])value.Clone(); } }
        internal override Shape2D Shape() { return Shape2D.Line(_points.Select(World).ToArray()); }
    }

    // A collider's shape in world space (x and y): a circle, a polygon or an open line (an edge).
    internal sealed class Shape2D {
        private Vector2 _center; private float _radius;
        private Vector2[] _poly;
        private bool _open;

        public static Shape2D Circle(Vector2 c, float r) { return new Shape2D { _center = c, _radius = r }; }
        public static Shape2D Polygon(Vector2[] p) { return new Shape2D { _poly = p }; }
        public static Shape2D Line(Vector2[] p) { return new Shape2D { _poly = p, _open = true }; }

        public bool Contains(Vector2 p) {
            if (_poly == null) return (p - _center).sqrMagnitude <= _radius * _radius;
            if (_open) return Edges().Any(e => SegmentDistance(p, e.a, e.b) < 1e-5f);
            bool inside = false;
            for (int i = 0, j = _poly.Length - 1; i < _poly.Length; j = i++) {
                Vector2 a = _poly[i], b = _poly[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
            }
            return inside || Edges().Any(e => SegmentDistance(p, e.a, e.b) < 1e-5f);
        }

        public bool Overlaps(Vector2 c, float r) {
            if (_poly == null) return (c - _center).magnitude <= r + _radius;
            return Contains(c) || Edges().Any(e => SegmentDistance(c, e.a, e.b) <= r);
        }

        // Distance along a unit direction at which the ray first meets the shape (0 when it starts inside).
        public bool Ray(Vector2 o, Vector2 d, float max, out float dist, out Vector2 normal) {
            dist = 0f; normal = -d;
            if (Contains(o)) return true;
            if (d == Vector2.zero) return false;
            dist = float.PositiveInfinity;
            if (_poly == null) {
                var m = o - _center;
                float b = Vector2.Dot(m, d), c = m.sqrMagnitude - _radius * _radius, disc = b * b - c;
                if (disc < 0f) return false;
                float t = -b - Mathf.Sqrt(disc);
                if (t < 0f || t > max) return false;
                dist = t; normal = (o + d * t - _center).normalized;
                return true;
            }
            foreach (var e in Edges()) {
                var s = e.b - e.a;
                float den = d.x * s.y - d.y * s.x;
                if (Mathf.Abs(den) < 1e-9f) continue;
                var w = e.a - o;
                float t = (w.x * s.y - w.y * s.x) / den, u = (w.x * d.y - w.y * d.x) / den;
                if (t < 0f || t > max || u < 0f || u > 1f || t >= dist) continue;
                dist = t;
                normal = new Vector2(s.y, -s.x).normalized;
                if (Vector2.Dot(normal, d) > 0f) normal = -normal;
            }
            return !float.IsPositiveInfinity(dist);
        }

        private IEnumerable<(Vector2 a, Vector2 b)> Edges() {
            int n = _open ? _poly.Length - 1 : _poly.Length;
            for (int i = 0; i < n; i++) yield return (_poly[i], _poly[(i + 1) % _poly.Length]);
        }
        private static float SegmentDistance(Vector2 p, Vector2 a, Vector2 b) {
            var ab = b - a;
            float t = ab.sqrMagnitude < 1e-12f ? 0f : Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude);
            return (p - (a + ab * t)).magnitude;
        }
    }

    public struct ContactPoint2D {
        public ContactPoint2D(Vector2 point, Vector2 normal) { this.point = point; this.normal = normal; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
    }

    /// <summary>Made by the host and sent with OnCollisionEnter2D/Stay2D/Exit2D, as the engine would.</summary>
    public class Collision2D {
        private GameObject _gameObject;

        /// <summary>
        /// The contacts array stays empty unless the host fills it, unlike Unity, which puts the
        /// engine's contact points in every Collision2D it sends.
        /// </summary>
        public Collision2D() { contacts = new ContactPoint2D[0]; }
        /// <param name="collider">The collider hit (the other one, seen from the script receiving it).</param>
        public Collision2D(Collider2D collider, Collider2D otherCollider = null) : this() {
            this.collider = collider; this.otherCollider = otherCollider;
        }

        public Collider2D collider { get; set; }
        public Collider2D otherCollider { get; set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public GameObject gameObject {
            get { return _gameObject ?? (rigidbody != null ? rigidbody.gameObject : collider != null ? collider.gameObject : null); }
            set { _gameObject = value; }
        }
        public Transform transform { get { return gameObject != null ? gameObject.transform : null; } }
        public ContactPoint2D[] contacts { get; set; }
    }

    public struct RaycastHit2D {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D {
        public const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly Vector2 DefaultGravity = new Vector2(0f, -9.81f);
        private static Vector2 _gravity = DefaultGravity;

        static Physics2D() { Engine.ResetStatics += () => _gravity = DefaultGravity; }

        public static Vector2 gravity { get { return _gravity; } set { _gravity = value; } }

        // Enabled colliders of active objects on the mask's layers, in creation order.
        private static IEnumerable<Collider2D> Colliders(int layerMask) {
            foreach (var go in Engine.AllGameObjects()) {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.Components.OfType<Collider2D>().ToList())
                    if (c.enabled && !Object.IsNull(c)) yield return c;
            }
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) {
            return Colliders(layerMask).FirstOrDefault(c => c.Shape().Contains(point));
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) { return OverlapCircleAll(point, radius, DefaultRaycastLayers); }
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) {
            return Colliders(layerMask).Where(c => c.Shape().Overlaps(point, radius)).ToArray();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
            return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) {
            return Raycast(origin, direction, distance, DefaultRaycastLayers);
        }
        /// <summary>
        /// Each query rebuilds every matching collider's shape from its current transform, so there
        /// is no cached broadphase to sync as there is in Unity; a transform moved in the same
        /// frame is seen at once.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
            var d = direction.normalized;
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in Colliders(layerMask)) {
                if (!c.Shape().Ray(origin, d, distance, out float t, out Vector2 n) || t >= best.distance) continue;
                best = new RaycastHit2D { collider = c, distance = t, point = origin + d * t, normal = n };
            }
            return best.collider != null ? best : default(RaycastHit2D);
        }
    }
}
