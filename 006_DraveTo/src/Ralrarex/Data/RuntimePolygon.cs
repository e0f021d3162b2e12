using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Ralrarex.Math;

namespace Ralrarex.Data
{
	/// <summary>
	/// A polygon's points as the runtime keeps them; DecomposeConvex cuts it into convex pieces.
	/// </summary>
	public class RuntimePolygon : List<Vector2>, EntityElement
	{
		public string Texture { get; set; }
		public Vector2 TextureScale { get; set; }
		public EditorPolygon.Types Type { get; set; }
		public float LineWidth { get; set; }
		public bool Decomposed { get; set; }
		public bool IsLoop { get; set; }
		public bool DrawLine { get; set; }

		public RuntimePolygon()
		{
		}

		public RuntimePolygon(RuntimePolygon P)
			: base(P)
		{
			Texture = P.Texture;
			TextureScale = P.TextureScale;
			Type = P.Type;
			LineWidth = P.LineWidth;
			Decomposed = P.Decomposed;
			IsLoop = P.IsLoop;
			DrawLine = P.DrawLine;
		}

		/// <summary>
		/// Cuts Input into counter-clockwise convex pieces of at most MaxVertices points: ears are
		/// clipped off into triangles, then neighbouring pieces are joined across their shared
		/// edge while the join stays convex and small enough. Points where the outline runs
		/// straight on, or doubles back, add no area and are dropped.
		/// </summary>
		public static void DecomposeConvex(RuntimePolygon Input, out List<RuntimePolygon> Pieces, int MaxVertices)
		{
			List<Vector2> P = new List<Vector2>(Input);
			float Area = 0;
			for (int i = 0; i < P.Count; i++)
				Area += Cross(Vector2.Zero, P[i], P[(i + 1) % P.Count]);
			if (Area < 0)
				P.Reverse();

			List<List<int>> Parts = new List<List<int>>();
			List<int> Left = Enumerable.Range(0, P.Count).ToList();
			while (Left.Count > 3)
			{
				int Cut = -1;
				for (int i = 0; i < Left.Count && Cut < 0; i++)
					if (System.Math.Abs(Turn(P, Corner(Left, i))) < Utility.Epsilon)
						Cut = i;
				for (int i = 0; i < Left.Count && Cut < 0; i++)
				{
					List<int> Ear = Corner(Left, i);
					if (Turn(P, Ear) > 0 && !Left.Any(Q => !Ear.Contains(Q) && InTriangle(P[Ear[0]], P[Ear[1]], P[Ear[2]], P[Q])))
					{
						Parts.Add(Ear);
						Cut = i;
					}
				}
				if (Cut < 0)
					break;
				Left.RemoveAt(Cut);
			}
			if (Left.Count == 3 && Turn(P, Left) >= Utility.Epsilon)
				Parts.Add(Left);

			for (int i = 0; i < Parts.Count; i++)
			{
				for (int j = i + 1; j < Parts.Count; j++)
				{
					List<int> Joined = Join(P, Parts[i], Parts[j], MaxVertices);
					if (Joined != null)
					{
						Parts[i] = Joined;
						Parts.RemoveAt(j);
						j = i;
					}
				}
			}

			Pieces = new List<RuntimePolygon>();
			foreach (List<int> Part in Parts)
			{
				RuntimePolygon Piece = new RuntimePolygon();
				foreach (int Index in Part)
					Piece.Add(P[Index]);
				Pieces.Add(Piece);
			}
		}

		/// <summary>
		/// The two pieces joined across the edge they share, or null if they share none or the
		/// result would be concave or have more than MaxVertices points.
		/// </summary>
		private static List<int> Join(List<Vector2> P, List<int> X, List<int> Y, int MaxVertices)
		{
			if (X.Count + Y.Count - 2 > MaxVertices)
				return null;
			for (int k = 0; k < X.Count; k++)
			{
				int m = Y.IndexOf(X[(k + 1) % X.Count]);
				if (m < 0 || Y[(m + 1) % Y.Count] != X[k])
					continue;
				List<int> Joined = new List<int>();
				for (int n = 1; n <= X.Count; n++)
					Joined.Add(X[(k + n) % X.Count]);
				for (int n = 2; n < Y.Count; n++)
					Joined.Add(Y[(m + n) % Y.Count]);
				for (int n = 0; n < Joined.Count; n++)
					if (Turn(P, Corner(Joined, n)) < Utility.Epsilon)
						return null;
				return Joined;
			}
			return null;
		}

		private static float Cross(Vector2 A, Vector2 B, Vector2 C)
		{
			return (B.X - A.X) * (C.Y - A.Y) - (B.Y - A.Y) * (C.X - A.X);
		}

		/// <summary>
		/// The point before Loop[i], Loop[i] and the point after it.
		/// </summary>
		private static List<int> Corner(List<int> Loop, int i)
		{
			return new List<int> { Loop[(i + Loop.Count - 1) % Loop.Count], Loop[i], Loop[(i + 1) % Loop.Count] };
		}

		/// <summary>
		/// Sine of the turn at the middle point of a corner: positive to the left, 0 where a side
		/// has no length.
		/// </summary>
		private static float Turn(List<Vector2> P, List<int> Corner)
		{
			Vector2 A = P[Corner[0]], B = P[Corner[1]], C = P[Corner[2]];
			float Lengths = (B - A).Length() * (C - B).Length();
			return Lengths == 0 ? 0 : Cross(A, B, C) / Lengths;
		}

		/// <summary>
		/// Q inside or on the counter-clockwise triangle ABC, not at one of its corners.
		/// </summary>
		private static bool InTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 Q)
		{
			if (Q.Equals(A) || Q.Equals(B) || Q.Equals(C))
				return false;
			return Cross(A, B, Q) >= 0 && Cross(B, C, Q) >= 0 && Cross(C, A, Q) >= 0;
		}

		public bool PointInside(Vector2 Point)
		{
			double Sum = 0;
			for (int i = 0; i < Count; i++)
				Sum += Vector.AngleBetweenVectors(this[i] - Point, this[(i + 1) % Count] - Point);
			return System.Math.Abs(Sum) >= System.Math.PI - Utility.Epsilon;
		}

		public DraveTo.Selection.Types SelectionType()
		{
			return DraveTo.Selection.Types.EntityElement;
		}

		public EntityElement Clone()
		{
			return new RuntimePolygon(this);
		}

		public void SetOwner(EntityRecord Owner)
		{
		}

		public void Initialize(EntityRecord Owner, ContentManager Content)
		{
		}

		public void Destroy()
		{
		}
	}
}
