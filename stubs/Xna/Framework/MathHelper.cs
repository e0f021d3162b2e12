// Stand-in for the XNA Framework (math): angle constants and conversion.
namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float PiOver2 = (float)(System.Math.PI / 2.0);
        public const float PiOver4 = (float)(System.Math.PI / 4.0);
        public const float TwoPi = (float)(System.Math.PI * 2.0);

        public static float ToRadians(float degrees)
        {
            return (float)(degrees * System.Math.PI / 180.0);
        }
    }
}
