// Stand-in for the XNA Framework (graphics): a vertex with a position and a texture coordinate.
namespace Microsoft.Xna.Framework.Graphics
{
    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
    }
}
