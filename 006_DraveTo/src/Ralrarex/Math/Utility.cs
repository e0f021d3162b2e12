/*
 * Holds the shared tolerance and a test of whether a float lies within it.
 */
using System;

namespace Ralrarex.Math
{
	public static class Utility
	{
		public const float Epsilon = 0.0001f;

		public static bool AlmostZero(this float F)
		{
			return System.Math.Abs(F) < Epsilon;
		}
	}
}
