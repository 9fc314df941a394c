// Stand-in for the Unity engine's math, random, colour and ray casting (UnityEngine.dll), not Unity
// itself; System.Numerics does the vector and rotation math.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }

        internal N.Vector3 Numerics
        {
            get { return new N.Vector3(x, y, z); }
        }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.Numerics + b.Numerics); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.Numerics - b.Numerics); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.Numerics); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.Numerics * d); }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return N.Vector3.Distance(a.Numerics, b.Numerics);
        }

        /* fromThat without its part along excludeThis. */
        public static Vector3 Exclude(Vector3 excludeThis, Vector3 fromThat)
        {
            N.Vector3 along = N.Vector3.Normalize(excludeThis.Numerics);
            return new Vector3(fromThat.Numerics - along * N.Vector3.Dot(fromThat.Numerics, along));
        }

        public override string ToString()
        {
            return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }

    public struct Quaternion
    {
        private N.Quaternion q;

        private Quaternion(N.Quaternion q)
        {
            this.q = q;
        }

        public static Quaternion identity { get { return new Quaternion(N.Quaternion.Identity); } }

        /* Unity's order: about z, then x, then y. */
        public static Quaternion Euler(float x, float y, float z)
        {
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
        }

        public Vector3 eulerAngles
        {
            get
            {
                float x = MathF.Asin(Math.Clamp(2 * (q.W * q.X - q.Y * q.Z), -1, 1));
                float y = MathF.Atan2(2 * (q.X * q.Z + q.W * q.Y), 1 - 2 * (q.X * q.X + q.Y * q.Y));
                float z = MathF.Atan2(2 * (q.X * q.Y + q.W * q.Z), 1 - 2 * (q.X * q.X + q.Z * q.Z));
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
        }

        private static float Degrees(float radians)
        {
            float degrees = radians / Mathf.Deg2Rad % 360;
            return degrees < -0.0001f ? degrees + 360 : Math.Max(degrees, 0);
        }

        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(N.Quaternion.Inverse(rotation.q));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return new Quaternion(N.Quaternion.Normalize(N.Quaternion.Lerp(a.q, b.q, Math.Clamp(t, 0, 1))));
        }

        /* The rotation whose z axis points along forward and whose y axis leans to upwards. */
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            if (forward.Numerics.LengthSquared() < 1e-10f)
            {
                return identity;
            }
            N.Vector3 z = N.Vector3.Normalize(forward.Numerics);
            N.Vector3 x = N.Vector3.Normalize(N.Vector3.Cross(upwards.Numerics, z));
            N.Vector3 y = N.Vector3.Cross(z, x);
            N.Matrix4x4 m = new N.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(m));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.q * b.q);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            return new Vector3(N.Vector3.Transform(point.Numerics, rotation.q));
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = MathF.PI / 180;

        public static int CeilToInt(float f)
        {
            return (int)Math.Ceiling(f);
        }
    }

    /* Unity 4's random: seed fixes the rolls. */
    public static class Random
    {
        private static System.Random rolls = new System.Random();
        private static int current;

        public static int seed
        {
            get { return current; }
            set
            {
                current = value;
                rolls = new System.Random(value);
            }
        }

        /* Both ends included. */
        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so this stub never returns max, unlike Unity, whose float
            // Range can return max.
            return min + (float)rolls.NextDouble() * (max - min);
        }

        /* The top excluded. */
        public static int Range(int min, int max)
        {
            return min < max ? rolls.Next(min, max) : min;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color yellow { get { return new Color(1, 0.92f, 0.016f, 1); } }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = new Vector3(N.Vector3.Normalize(direction.Numerics));
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        /* Nearest hit along the ray, within maxDistance, on enabled box colliders of active objects
         * whose layer is in layerMask; a box the ray starts inside is skipped.
         */
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            foreach (GameObject o in Engine.objects)
            {
                // Only the first BoxCollider on each object is tested, and no other collider
                // shape, unlike Unity, which tests every collider the object has.
                BoxCollider box = o.GetComponent<BoxCollider>();
                float distance;
                Vector3 normal;
                if (o.activeSelf && (layerMask & (1 << o.layer)) != 0 && box != null && box.enabled &&
                    box.Cast(ray, out distance, out normal) && distance <= maxDistance && distance < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, normal = normal, distance = distance, collider = box };
                }
            }
            return hitInfo.collider != null;
        }
    }
}
