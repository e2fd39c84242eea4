// Stand-in for UnityEngine's value types, physics 2D, art/sound components and Mathf/Random (no Unity here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 one => new Vector2(1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public float sqrMagnitude => x * x + y * y;
        public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static bool operator ==(Vector2 a, Vector2 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public override bool Equals(object o) => o is Vector2 v && x == v.x && y == v.y;
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({x:F1}, {y:F1})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            if (m <= maxDelta || m == 0f) return target;
            return current + d / m * maxDelta;
        }
        // Angle in degrees (0..180) between two directions.
        public static float Angle(Vector3 from, Vector3 to)
        {
            float den = (float)Math.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (den < 1e-15f) return 0f;
            return (float)(Math.Acos(Mathf.Clamp(Dot(from, to) / den, -1f, 1f)) * 180.0 / Math.PI);
        }
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && x == v.x && y == v.y && z == v.z;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
        public override string ToString() => $"({x:F1}, {y:F1}, {z:F1})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Unity order: rotate about Z, then X, then Y (degrees).
        public static Quaternion Euler(float ex, float ey, float ez) =>
            AngleAxis(ey, Vector3.up) * AngleAxis(ex, Vector3.right) * AngleAxis(ez, Vector3.forward);
        public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            double h = angle * Mathf.Deg2Rad / 2;
            float s = (float)Math.Sin(h);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
        }

        public Vector3 eulerAngles
        {
            get
            {
                // Inverse of Euler above (ZXY), angles in 0..360.
                float sx = 2f * (w * x - y * z);
                float ex = Math.Abs(sx) >= 1f ? Math.Sign(sx) * 90f : (float)(Math.Asin(sx) * Mathf.Rad2Deg);
                float ey = (float)(Math.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y)) * Mathf.Rad2Deg);
                float ez = (float)(Math.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z)) * Mathf.Rad2Deg);
                return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
            }
            set { this = Euler(value); }
        }

        static float Wrap(float a) { a %= 360f; if (a < 0) a += 360f; return a >= 360f ? 0f : a + 0f; }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public override string ToString() => $"({x:F3}, {y:F3}, {z:F3}, {w:F3})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
        public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
        public static Color operator *(Color c, float d) => new Color(c.r * d, c.g * d, c.b * d, c.a * d);
        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180);
        public const float Rad2Deg = (float)(180 / Math.PI);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int i) => Math.Abs(i);
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
        public static float Clamp01(float v) => Clamp(v, 0f, 1f);
        public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        // Float range includes max, int range excludes max (as Unity).
        public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
        [Obsolete("Use Random.Range")] public static float RandomRange(float min, float max) => Range(min, max);
        [Obsolete("Use Random.Range")] public static int RandomRange(int min, int max) => Range(min, max);
        public static Vector2 insideUnitCircle
        {
            get { while (true) { var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }
        public static Vector3 insideUnitSphere
        {
            get { while (true) { var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); if (v.sqrMagnitude <= 1f) return v; } }
        }
    }

    public struct LayerMask
    {
        // The layers src names, at fixed indices (0..7 are Unity's built-ins).
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Wall" };
        public int value;
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }
}

// ---- 2D physics ----
namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }
    [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }
    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public float mass { get; set; } = 1f;
        public RigidbodyType2D bodyType { get; set; }
        public bool isKinematic { get => bodyType == RigidbodyType2D.Kinematic; set => bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get; set; } = true;
        public RigidbodyConstraints2D constraints { get; set; }
        Vector2 force;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        // Degrees about Z, as the object's Z rotation.
        public float rotation
        {
            get => transform.eulerAngles.z;
            set { var e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
        }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }

        // Linear part as AddForce; the lever arm spins the body (unit inertia per mass).
        public void AddForceAtPosition(Vector2 f, Vector2 point, ForceMode2D mode = ForceMode2D.Force)
        {
            AddForce(f, mode);
            Vector2 arm = point - position;
            float torque = arm.x * f.y - arm.y * f.x;
            angularVelocity += torque / mass * Mathf.Rad2Deg * (mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime);
        }


        // One fixed step: gravity, pending force, constraints, then move by velocity.
        internal void Step(float dt)
        {
            if (!simulated || !gameObject.activeInHierarchy || bodyType != RigidbodyType2D.Dynamic) { force = Vector2.zero; return; }
            Vector2 v = velocity + Physics2D.gravity * gravityScale * dt + force / mass * dt;
            force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) angularVelocity = 0;
            velocity = v;
            position = position + v * dt;
            if (angularVelocity != 0) rotation = rotation + angularVelocity * dt;
        }
    }

    public class PhysicsMaterial2D : Object
    {
        public float bounciness;
        public float friction = 0.4f;
        public PhysicsMaterial2D() { }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public PhysicsMaterial2D sharedMaterial;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        // Ray in world space; returns hit distance along the unit direction, or -1.
        internal virtual float Cast(Vector2 origin, Vector2 dir, out Vector2 normal) { normal = Vector2.zero; return -1f; }

        internal Vector2 WorldScale()
        {
            Vector2 s = Vector2.one;
            for (Transform t = transform; t != null; t = t.parent) { s.x *= t.localScale.x; s.y *= t.localScale.y; }
            return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override float Cast(Vector2 origin, Vector2 dir, out Vector2 normal)
        {
            normal = Vector2.zero;
            Vector2 s = WorldScale();
            Quaternion rot = Quaternion.Euler(0, 0, transform.eulerAngles.z), inv = Quaternion.Inverse(rot);
            Vector2 center = (Vector2)transform.position + (Vector2)(rot * new Vector3(offset.x * s.x, offset.y * s.y));
            Vector2 o = inv * (Vector3)(origin - center), d = inv * (Vector3)dir;
            float hx = size.x * s.x / 2, hy = size.y * s.y / 2;
            if (Mathf.Abs(o.x) <= hx && Mathf.Abs(o.y) <= hy) return 0f;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            if (!Slab(o.x, d.x, hx, new Vector2(1, 0), ref tmin, ref tmax, ref n)) return -1f;
            if (!Slab(o.y, d.y, hy, new Vector2(0, 1), ref tmin, ref tmax, ref n)) return -1f;
            if (tmin < 0 || tmin > tmax) return -1f;
            normal = rot * (Vector3)n;
            return tmin;
        }

        static bool Slab(float o, float d, float h, Vector2 axis, ref float tmin, ref float tmax, ref Vector2 n)
        {
            if (Mathf.Abs(d) < 1e-8f) return Mathf.Abs(o) <= h;
            float t1 = (-h - o) / d, t2 = (h - o) / d;
            Vector2 n1 = -axis;
            if (t1 > t2) { float x = t1; t1 = t2; t2 = x; n1 = axis; }
            if (t1 > tmin) { tmin = t1; n = n1; }
            if (t2 < tmax) tmax = t2;
            return true;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Cast(Vector2 origin, Vector2 dir, out Vector2 normal)
        {
            normal = Vector2.zero;
            Vector2 s = WorldScale();
            Quaternion rot = Quaternion.Euler(0, 0, transform.eulerAngles.z);
            Vector2 center = (Vector2)transform.position + (Vector2)(rot * new Vector3(offset.x * s.x, offset.y * s.y));
            float r = radius * Mathf.Max(s.x, s.y);
            Vector2 m = origin - center;
            float c = m.sqrMagnitude - r * r;
            if (c <= 0) return 0f;
            float b = Vector2.Dot(m, dir), disc = b * b - c;
            if (b > 0 || disc < 0) return -1f;
            float t = -b - Mathf.Sqrt(disc);
            normal = (origin + dir * t - center).normalized;
            return t;
        }
    }

    // Shape is not tested by Raycast; kept for enabled/isTrigger.
    public class PolygonCollider2D : Collider2D
    {
    }

    // Joints are not simulated; the joint only keeps its enabled flag.
    public class HingeJoint2D : Behaviour
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody2D rigidbody => collider != null ? collider.attachedRigidbody : null;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    // What the host hands to OnCollisionEnter2D/Exit2D: the other object's collider.
    public class Collision2D
    {
        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Collision2D(Collider2D other, Collider2D self = null) { collider = other; otherCollider = self; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        public const int DefaultRaycastLayers = ~(1 << 2);

        // Called by the engine loop once per fixed step.
        public static void Simulate(float dt)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>()) rb.Step(dt);
        }

        // Nearest box or circle collider of an active object on the mask; colliders the origin is inside hit at distance 0.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero) return best;
            float bestT = distance;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float t = c.Cast(origin, dir, out Vector2 n);
                if (t < 0 || t > bestT) continue;
                if (best.collider != null && t == bestT) continue;
                bestT = t;
                best = new RaycastHit2D { collider = c, point = origin + dir * t, normal = n, distance = t };
            }
            return best;
        }
    }
}

// ---- art, sound, lights ----
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool isPlaying { get; private set; }
        // Every clip given to PlayOneShot, in order (for runs and tests).
        public List<AudioClip> oneShots = new List<AudioClip>();

        public void Play() { isPlaying = clip != null; }
        public void PlayDelayed(float delay) { Play(); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { oneShots.Add(c); }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
        public static float volume = 1f;
    }

    public class Sprite : Object
    {
        public Sprite() { }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        // Every SetTrigger name in order, and the last one; Play's state name.
        public List<string> triggers = new List<string>();
        public string lastTrigger;
        public string currentState;
        List<string> names = new List<string>();
        List<object> values = new List<object>();

        object Get(string name) { int i = names.IndexOf(name); return i < 0 ? null : values[i]; }
        void Set(string name, object v) { int i = names.IndexOf(name); if (i < 0) { names.Add(name); values.Add(v); } else values[i] = v; }

        public void SetTrigger(string name) { triggers.Add(name); lastTrigger = name; }
        public void SetBool(string name, bool value) => Set(name, value);
        public bool GetBool(string name) => Get(name) is bool b && b;
        public void SetInteger(string name, int value) => Set(name, value);
        public int GetInteger(string name) => Get(name) is int i ? i : 0;
        public void SetFloat(string name, float value) => Set(name, value);
        public float GetFloat(string name) => Get(name) is float f ? f : 0f;
        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { currentState = stateName; }
    }

    public class ParticleSystem : Component
    {
        // A non-looping system counts as playing for `duration` seconds of game time after Play.
        public float duration = 1f;
        public bool loop;
        bool playing;
        float startTime;

        public bool isPlaying => playing && (loop || Time.time - startTime < duration);
        public void Play(bool withChildren = true) { playing = true; startTime = Time.time; }
        public void Stop(bool withChildren = true) { playing = false; }
        public void Pause(bool withChildren = true) { playing = false; }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public class Canvas : Behaviour
    {
    }

    // The per-graphic alpha that UI CrossFadeAlpha drives (separate from color.a, as in Unity); kept on the Graphic.
    public class CanvasRenderer
    {
        readonly UI.Graphic graphic;
        internal CanvasRenderer(UI.Graphic g) { graphic = g; }
        public float GetAlpha() => graphic.fadeAlpha;
        public void SetAlpha(float a) { graphic.fadeAlpha = a; }
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
        public static Color ambientEquatorColor = new Color(0.114f, 0.125f, 0.133f, 1f);
        public static Color ambientGroundColor = new Color(0.047f, 0.043f, 0.035f, 1f);
    }
}
