/*
 * Wraps radian angles into [0, 2π) and gives the signed shortest turn from A to B; Delta wraps
 * only once, so its inputs should be normalized first.
 */
using System;

namespace Ralrarex.Math
{
    public class Angle
    {
        public static float PI2
        {
            get { return (float)(2 * System.Math.PI); }
        }

        public static float PI
        {
            get { return (float)(System.Math.PI); }
        }

        public static float Normalize(float A)
        {
            // Floor makes negative angles wrap upward: -1 gives Turns -1 and a result of about
            // 5.28.
            float Turns = (float)System.Math.Floor(A / PI2);
            float Out = Turns * PI2;
            return A - Out;
        }

        public static float Delta(float A, float B)
        {
            if (B > A)
            {
                float C = B - A;
                if (C > PI)
                {
                    // A forward turn of more than half a circle becomes a backward one: A 0.5 and
                    // B 6.0 give about -0.78.
                    C = -(A + (PI2 - B));
                }
                return C;
            }
            else
            {
                float C = -(A - B);
                if (C < -PI)
                {
                    C = B + (PI2 - A);
                }
                return C;
            }
        }
    }
}
