// Stand-in for the XNA Framework (math): a four-component vector (colours and tints).
namespace Microsoft.Xna.Framework
{
    [System.ComponentModel.TypeConverter(typeof(VectorConverter))]
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public static Vector4 One { get { return new Vector4(1.0f, 1.0f, 1.0f, 1.0f); } }
    }
}
