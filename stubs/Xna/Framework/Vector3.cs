// Stand-in for the XNA Framework (math): a three-component vector.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// A three-float vector with only the Vector2-plus-Z constructor, Normalize, and the add,
    /// subtract and scale operators.
    /// </summary>
    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(Vector2 value, float z)
        {
            X = value.X;
            Y = value.Y;
            Z = z;
        }

        public void Normalize()
        {
            float inverse = 1.0f / (float)Math.Sqrt(X * X + Y * Y + Z * Z);
            X *= inverse;
            Y *= inverse;
            Z *= inverse;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            Vector3 result;
            result.X = a.X + b.X;
            result.Y = a.Y + b.Y;
            result.Z = a.Z + b.Z;
            return result;
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            Vector3 result;
            result.X = a.X - b.X;
            result.Y = a.Y - b.Y;
            result.Z = a.Z - b.Z;
            return result;
        }

        public static Vector3 operator *(float scale, Vector3 value)
        {
            Vector3 result;
            result.X = value.X * scale;
            result.Y = value.Y * scale;
            result.Z = value.Z * scale;
            return result;
        }
    }
}
