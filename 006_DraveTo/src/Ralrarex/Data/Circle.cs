/*
 * An entity element whose Type flags say whether it serves physics, drawing or both, given as a
 * position, a radius and a segment count. The editor draws it in the selection color, hit-tests it
 * by radius, moves it, and scales it by changing Radius from the tag taken when scaling began.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Renderer;

namespace Ralrarex.Data
{
	public class Circle : EntityElement, EditorDrawable, Translatable, Scalable, ReferenceTarget
	{
		/// <summary>
		/// Both is the two flags combined: 0x01 | 0x02 = 0x03.
		/// </summary>
		public enum Types
		{
			Physics = 0x01,
			Draw = 0x02,
			Both = 0x03,
		}

		public Types Type { get; set; }
		public float LineWidth { get; set; }
		public Vector4 Color { get; set; }
		public int Segments { get; set; }
		public float Radius { get; set; }
		public Vector2 Position { get; set; }

		[ContentSerializer(Optional = true)]
		public bool TreatAsSegmentLoop { get; set; }

		/// <summary>
		/// Copies the shape and style fields only. Owner and ReferenceID are left unset, which is
		/// how Clone gets a copy with no owner.
		/// </summary>
		public Circle(Circle c)
		{
			Type = c.Type;
			LineWidth = c.LineWidth;
			Color = c.Color;
			Segments = c.Segments;
			Radius = c.Radius;
			Position = c.Position;
			TreatAsSegmentLoop = c.TreatAsSegmentLoop;
		}

		public Circle()
		{
			Type = Types.Both;
			LineWidth = 0.2f;
			Color = Vector4.One;
			Segments = 16;
			Radius = 8.0f;
			TreatAsSegmentLoop = false;
		}

		/// <summary>
		/// Returns Segments points, starting at offset (0, Radius) from Position and turning by 360
		/// / Segments degrees at each step. With Segments 4 and Radius 8 at the origin, this gives
		/// about (0, 8), (-8, 0), (0, -8) and (8, 0). Segments 0 returns an empty array.
		/// </summary>
		public Vector2[] GetVerticies()
		{
			var Points = new Vector2[Segments];
			var Vertex = new Vector2(0, Radius);		

			var SegmentRotation = Matrix.CreateRotationZ(MathHelper.ToRadians(360.0f / Segments));

			for (int i = 0; i < Segments; i++)
			{
				Points[i] = Vertex + Position;
				Vertex = Vector2.Transform(Vertex, SegmentRotation);
			}

			return Points;
		}

		[ContentSerializerIgnore]
		public int ReferenceID { get; set; }

		public Vector2 GetWorldPosition()
		{
			if (Owner == null)
				return Position;

			return Owner.Position + Position;
		}

		[ContentSerializerIgnore]
		public EntityRecord Owner { get; private set; }
		public void SetOwner(EntityRecord E)
		{
			Owner = E;
		}

		public bool PointInside(Vector2 Point)
		{
			// Points exactly on the edge count as inside.
			if ((Position - Point).Length() <= Radius)
				return true;

			return false;
		}

		public DraveTo.Selection.Types SelectionType()
		{
			return DraveTo.Selection.Types.EntityElement;
		}

		public EntityElement Clone() { return new Circle(this); }

		public void Initialize(EntityRecord Owner, ContentManager Content)
		{
		}

		public void Destroy()
		{
		}

		public void ApplyTextureOffset(int Offset)
		{}

		public void MarkUsedTextures(int[] TextureReferenceCounts)
		{}

		public void RemapTextures(List<string> OldTextures, List<string> NewTextures)
		{}

		public void Draw(int ID, EditorDrawData Context, SelectionType Selected)
		{
			Context.Renderer.Color = EditorDrawData.DrawColor(Selected);
			Context.Renderer.DrawCircle(this);
		}

		object Translatable.PrepareToTranslate()
		{
			return Position;
		}

		void Translatable.ApplyTranslation(object Tag, Vector2 MouseDelta)
		{
			var Point = (Vector2)Tag;
			Position = Point + MouseDelta;
		}

		void Translatable.Snap(Snapper Snapper)
		{
			Position = Snapper.SnapPosition(Position);
		}

		object Scalable.PrepareToScale()
		{
			return Radius;
		}

		void Scalable.ApplyScale(object Tag, float Delta)
		{
			Radius = (float)Tag + Delta;
		}

		void Scalable.Snap(Snapper Snapper)
		{
			Radius = Snapper.SnapScale(Radius);
		}
	}
}
