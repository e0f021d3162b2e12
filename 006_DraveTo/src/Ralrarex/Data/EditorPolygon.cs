/*
 * A polygon made of a list of vertices, edited in the editor and drawn or used for physics at
 * runtime. Translate, rotate and scale each capture the vertex positions when the operation
 * begins, then rebuild every position from that snapshot on each update. Any change to the
 * geometry clears the cached convex decomposition, which UpdateDecomposedCache rebuilds on demand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Drawing.Design;
using System.ComponentModel;
using Ralrarex.Math;
using DraveTo;
namespace Ralrarex.Data
{
	public class EditorPolygon : EntityElement, EditorDrawable, TexturedObject, Translatable, Rotatable, Scalable, ReferenceTarget, Tintable, AlignableTexture, HasVerticies
	{
		/// <summary>
		/// The values act as bit flags, with Both combining Physics and Draw.
		/// </summary>
		public enum Types
		{
			Physics = 0x1,
			Draw = 0x2,
			Both = 0x3
		}

		public List<Vertex> Data;

		public Types Type { get; set; }
		public float LineWidth { get; set; }
		public bool IsLoop { get; set; }

		public Vector4 Color { get; set; }

		[ContentSerializer(Optional = true)]
		public bool DrawLine { get; set; }
		[ContentSerializerIgnore]
		public int ReferenceID { get; set; }

		[ContentSerializer(Optional = true)]
		public TextureAlignment Alignment { get; set; }

		public Vector2 GetCenter()
		{
			// The mean of the vertex positions. An empty polygon divides zero by zero and gives
			// NaN.
			Vector2 Sum = new Vector2(0, 0);
			foreach (Vertex V in Data)
				Sum += V.Position;
			return Sum / Data.Count;
		}

		Vector2 ReferenceTarget.GetWorldPosition()
		{
			// With no owner the reference sits at the origin; otherwise the centre is offset by
			// the owner's position.
			if (Owner == null)
				return new Vector2(0, 0);
			return Owner.Position + GetCenter();
		}

		[ContentSerializer(Optional = true)]
		public List<RuntimePolygon> DecomposedRuntimePolygons;
		[ContentSerializerIgnore]
		public EntityRecord Owner { get; private set; }

		public void SetOwner(EntityRecord E)
		{
			Owner = E;
		}
		/// <summary>
		/// Vertices and cached decomposed polygons are copied into new objects, so editing the copy
		/// leaves the source unchanged. Owner and ReferenceID are not copied.
		/// </summary>
		public EditorPolygon(EditorPolygon p)
		{
			this.Data = new List<Vertex>();
			foreach (Vertex V in p.Data)
				this.Data.Add(new Vertex(V.Position));
			this.Type = p.Type;
			this.LineWidth = p.LineWidth;
			this.Texture = p.Texture;
			this.Alignment = p.Alignment;
			this.IsLoop = p.IsLoop;
			this.Color = p.Color;
			this.DrawLine = p.DrawLine;
			if (p.DecomposedRuntimePolygons != null)
			{
				this.DecomposedRuntimePolygons = new List<RuntimePolygon>();
				foreach (RuntimePolygon X in p.DecomposedRuntimePolygons)
					this.DecomposedRuntimePolygons.Add(new RuntimePolygon(X));
			}
			else DecomposedRuntimePolygons = null;
		}

		public EditorPolygon()
		{
			Data = new List<Vertex>();
			Type = Types.Both;
			LineWidth = 0.2f;
			Alignment = new TextureAlignment();
			Alignment.Scale = new Vector2(1, 1);
			IsLoop = false;
			Color = Vector4.One;
			DrawLine = true;
			DecomposedRuntimePolygons = null;
		}

		public void UpdateDecomposedCache()
		{
			// The new list is replaced by the one DecomposeConvex returns through its out
			// parameter.
			RuntimePolygon P = GetRuntimePolygon();
			DecomposedRuntimePolygons = new List<RuntimePolygon>();
			RuntimePolygon.DecomposeConvex(P, out DecomposedRuntimePolygons, 8);
		}

		public void ClearDecomposedCache()
		{
			DecomposedRuntimePolygons = null;
		}

		[Editor(typeof(TextureEditor), typeof(UITypeEditor))]
		public string Texture { get; set; }

		public RuntimePolygon GetRuntimePolygon()
		{
			RuntimePolygon P = new RuntimePolygon();
			foreach (Vertex V in Data)
				P.Add(V.Position);
			return P;
		}

		public int Count { get { return Data.Count; } }
		public Vertex this[int _index]
		{
			get { return Data[_index]; }
			set { Data[_index] = value; }
		}

		public void Add(Vertex v)
		{
			Data.Add(v);
		}
		public void Add(Vector2 v)
		{
			Data.Add(new Vertex(v));
		}
		public void RemoveAt(int index)
		{
			Data.RemoveAt(index);
		}
		public void Clear()
		{
			Data.Clear();
		}
		public void Insert(int index, Vertex v)
		{
			Data.Insert(index, v);
		}
		public void Reverse()
		{
			Data.Reverse();
		}

		//Tests if point is inside by doing angle sums.
		public bool PointInside(Vector2 point)
		{
			// Each edge adds the angle it subtends at the point. The last vertex pairs with the
			// first, so the ring is closed even when IsLoop is false.
			double Sum = 0;
			for (int i = 0; i < Count; i++)
			{
				Vector2 A = this[i].Position - point;
				Vector2 B = this[i == Count - 1 ? 0 : i + 1].Position - point;
				Sum += Ralrarex.Math.Vector.AngleBetweenVectors(A, B);
			}
			// A total smaller in magnitude than π minus Utility.Epsilon counts as outside. An
			// empty polygon sums to zero and so is never inside.
			if (System.Math.Abs(Sum) < System.Math.PI - Utility.Epsilon)
				return false;
			else
				return true;
		}

		public DraveTo.Selection.Types SelectionType()
		{
			return DraveTo.Selection.Types.EntityElement;
		}

		public EntityElement Clone()
		{
			return new EditorPolygon(this);
		}

		public void Initialize(EntityRecord Self, Microsoft.Xna.Framework.Content.ContentManager Content)
		{

		}

		public void Destroy()
		{

		}

		public void RemoveLast()
		{
			RemoveAt(Count - 1);
		}

		object Translatable.PrepareToTranslate()
		{
			List<Vector2> List = new List<Vector2>();
			foreach (Vertex v in Data)
				List.Add(v.Position);
			return List;
		}

		void Translatable.ApplyTranslation(object Tag, Vector2 MouseDelta)
		{
			// Positions are rebuilt from the starting snapshot plus the total mouse delta, so
			// repeated calls do not accumulate.
			List<Vector2> InitialPositions = Tag as List<Vector2>;
			for (int i = 0; i < Data.Count; i++)
				Data[i].Position = InitialPositions[i] + MouseDelta;
			ClearDecomposedCache();
		}

		void Translatable.Snap(Snapper Snapper)
		{
			foreach (Vertex v in Data)
				v.Position = Snapper.SnapPosition(v.Position);
			ClearDecomposedCache();
		}

		object Rotatable.PrepareToRotate()
		{
			List<Vector2> List = new List<Vector2>();
			foreach (Vertex v in Data)
				List.Add(v.Position);
			return List;
		}

		void Rotatable.ApplyRotation(object Tag, float Rotation)
		{
			List<Vector2> InitialPositions = Tag as List<Vector2>;

			// Rotation is about the centroid of the starting positions, so the shape turns in
			// place.
			Vector2 Center = new Vector2(0, 0);
			foreach (Vector2 V in InitialPositions) Center += V;
			Center /= InitialPositions.Count;

			Matrix RotationMatrix = Matrix.CreateRotationZ(Rotation);
			for (int i = 0; i < InitialPositions.Count; i++)
				Data[i].Position = Center + Vector2.Transform(InitialPositions[i] - Center, RotationMatrix);
			ClearDecomposedCache();
		}

		void Rotatable.Snap(Snapper Snapper)
		{
			(this as Translatable).Snap(Snapper);
		}

		public void Draw(int ID, EditorDrawData Context, SelectionType Selected)
		{
			Context.Renderer.Color = EditorDrawData.DrawColor(Selected);
			Texture2D Tex = Context.GetTexture(Texture);
			// The texture is dropped when textured drawing is off or the polygon has any selection
			// state, so the selection colour shows.
			if (!Context.DrawTexturedPolygons || Selected != Ralrarex.Data.SelectionType.NotSelected) Tex = null;
			Context.Renderer.DrawEditorPolygon(this, Tex, Context.DrawDecomposedPolygons);

			// Vertex points are drawn only for a full selection, not for other non-default states.
			if (Selected == Ralrarex.Data.SelectionType.Selected)
				DrawPoints(Context);
		}

		public void DrawPoints(EditorDrawData Context)
		{
			foreach (Vertex V in Data)
				Context.Renderer.DrawPoint(V.Position);
		}

		/// <summary>
		/// Only the texture name is stored; the texture object is ignored.
		/// </summary>
		public void SetTexture(string texture, Texture2D _tex)
		{
			Texture = texture;
		}

		object Scalable.PrepareToScale()
		{
			List<Vector2> List = new List<Vector2>();
			foreach (Vertex v in Data)
				List.Add(v.Position);
			return List;
		}

		void Scalable.ApplyScale(object Tag, float Delta)
		{
			List<Vector2> InitialPositions = Tag as List<Vector2>;

			Vector2 Center = new Vector2(0, 0);
			foreach (Vector2 V in InitialPositions) Center += V;
			Center /= InitialPositions.Count;

			float MinY = InitialPositions[0].Y, MaxY = InitialPositions[0].Y;
			foreach (Vector2 V in InitialPositions)
			{
				if (V.Y > MaxY) MaxY = V.Y;
				if (V.Y < MinY) MinY = V.Y;
			}
			// Delta changes the bounding-box height, and both axes scale by the same factor. E.g.
			// height 4 and Delta 2 give a factor of 6/4 = 1.5. All vertices at one Y use the width
			// instead, and vertices that all coincide stay as they are.
			float Height = MaxY - MinY;
			if (Height == 0)
				Height = InitialPositions.Max(V => V.X) - InitialPositions.Min(V => V.X);
			float NewHeight = Height + Delta;

			Matrix ScaleMatrix = Matrix.CreateScale(Height == 0 ? 1 : NewHeight / Height);
			for (int i = 0; i < InitialPositions.Count; i++)
				Data[i].Position = Center + Vector2.Transform(InitialPositions[i] - Center, ScaleMatrix);
			ClearDecomposedCache();
		}

		void Scalable.Snap(Snapper Snapper)
		{
			(this as Translatable).Snap(Snapper);
		}

		public void SetTint(Vector4 Tint)
		{
			Color = Tint;
		}

		public Vector4 GetTint()
		{
			return Color;
		}
	}
}
