/*
 * A textured, tinted quad attached to an entity, which the editor draws, hit-tests, moves, rotates
 * and scales. Its size is Scale tall and Scale times AspectRatio wide, and assigning a texture
 * resets AspectRatio from that texture's shape. Each Prepare call returns the current value as a
 * tag, and the matching Apply call rebuilds the value from that tag plus the total change, so
 * repeated drag steps do not compound.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Renderer;
using DraveTo;
using Ralrarex.Math;
using System.Drawing.Design;

namespace Ralrarex.Data
{
    /// <summary>
    /// Utility object to help with the creation and management of texture boxes.
    /// </summary>
    public class Chunk : EntityElement, EditorDrawable, TexturedObject, Tintable, Translatable, Rotatable, Scalable, ReferenceTarget
    {
        public Vector2 Position;
        public float Angle;

		public float Scale { get; set; }

		public float AspectRatio { get; set; }

		[Editor(typeof(TextureEditor), typeof(UITypeEditor))]
		public string Texture { get; set; }

		public string Effect { get; set; }

		[ContentSerializer(Optional = true)]
		public Vector4 Tint { get; set; }

		public enum _BlendMode { Blend, Add };

		[ContentSerializer(Optional = true)]
		public _BlendMode BlendMode { get; set; }

		[ContentSerializer(Optional = true)]
		public bool Flip { get; set; }

        /// <summary>
        /// The defaults give a square quad at unit scale, with a Vector4.One tint, normal blending
        /// and no flip.
        /// </summary>
        public Chunk()
        {
            BlendMode = _BlendMode.Blend;
            Tint = Vector4.One;
            AspectRatio = 1.0f;
            Scale = 1.0f;
            Flip = false;
        }

		/// <summary>
		/// Copies only the visual and placement fields. Owner and ReferenceID stay as they are, so
		/// a Clone starts with no owner.
		/// </summary>
		public void CopyFrom(Chunk B)
		{
			Position = B.Position;
			Angle = B.Angle;
			Scale = B.Scale;
			Texture = B.Texture;
			Effect = B.Effect;
			BlendMode = B.BlendMode;
			Tint = B.Tint;
			AspectRatio = B.AspectRatio;
			Flip = B.Flip;
		}

        public EntityElement Clone()
        {
			var chunk = new Chunk();
			chunk.CopyFrom(this);
            return chunk;
        }

        /// <summary>
        /// Builds the rectangle's corners by scaling a unit square centered on the origin, rotating
        /// it by Angle and moving it to Position. It then sums the angles between successive corner
        /// vectors as seen from Point, and counts the point as inside when the absolute sum is at
        /// least π minus Utility.Epsilon. For Scale (3, 2), Angle 0 and Position (10, 0), the
        /// corners are (8.5, -1), (11.5, -1), (11.5, 1) and (8.5, 1).
        /// </summary>
        public static bool PointInside(Vector2 Position, Vector2 Scale, float Angle, Vector2 Point)
        {
            Vector2[] Points = new Vector2[4];

            Points[0] = new Vector2(-0.5f, -0.5f);
            Points[1] = new Vector2(0.5f, -0.5f);
            Points[2] = new Vector2(0.5f, 0.5f);
            Points[3] = new Vector2(-0.5f, 0.5f);

            Matrix M = Matrix.CreateScale(Scale.X, Scale.Y, 1) * Matrix.CreateRotationZ(Angle) * Matrix.CreateTranslation(Position.X, Position.Y, 0);

            for (int i = 0; i < 4; i++)
            {
                Points[i] = Vector2.Transform(Points[i], M);
            }

            //Compute points to Point
            double AngleSum = 0;

            for (int i = 0; i < 4; i++)
            {
                Vector2 Pt0 = Points[i] - Point;
                // Wraps from the last corner back to the first, so all four edges are covered.
                Vector2 Pt1 = Points[(i == 3) ? 0 : i + 1] - Point;

                AngleSum += Vector.AngleBetweenVectors(Pt0, Pt1);
            }

            if (System.Math.Abs(AngleSum) < System.Math.PI - Utility.Epsilon)
                return false;

            return true;
        }

        public bool PointInside(Vector2 Point)
        {
            // Width is Scale times AspectRatio and height is Scale, matching Draw.
            return PointInside(Position, new Vector2(Scale * AspectRatio, Scale), Angle, Point);
        }

        public Selection.Types SelectionType()
        {
            return Selection.Types.EntityElement;
        }

		[ContentSerializerIgnore]
		public EntityRecord Owner { get; private set; }

		public void SetOwner(EntityRecord E)
		{
			Owner = E;
		}

		public void Initialize(EntityRecord Self, ContentManager Content)
		{

		}

		public void Destroy()
		{

		}

		public void Draw(int ID, EditorDrawData Context, SelectionType Selected)
		{

			// The textured sprite is drawn only when the chunk is unselected. A selected chunk
			// shows just its outline, and only if outlines are enabled.
			if (Selected == Ralrarex.Data.SelectionType.NotSelected)
			{
				Context.Renderer.Color = Tint;
				var texture = Context.GetTexture(Texture);
				if (texture != null)
				{
					Context.Renderer.DrawSprite(texture, Position, new Vector2(Scale * AspectRatio, Scale), Angle, Flip, BlendMode == _BlendMode.Add);
				}
			}			

			if (Context.DrawSpriteOutlines)
			{
				Context.Renderer.Color = EditorDrawData.DrawColor(Selected);
				Context.Renderer.DrawSpriteOutline(Position, new Vector2(Scale * AspectRatio, Scale), Angle);
			}
		}

		public void SetTexture(string ID, Texture2D Texture)
		{
			this.Texture = ID;
			if (Texture != null)
			{
				// A 256 by 128 texture gives AspectRatio 2. A null texture still sets the ID but
				// leaves the old ratio.
				AspectRatio = ((float)Texture.Width / Texture.Height);
			}
		}

		public void SetTint(Vector4 Tint)
		{
			this.Tint = Tint;
		}

		public Vector4 GetTint()
		{
			return this.Tint;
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

		object Rotatable.PrepareToRotate()
		{
			return Angle;
		}

		void Rotatable.ApplyRotation(object Tag, float Rotation)
		{
			var Radians = (float)Tag;
			Angle = Radians + Rotation;
		}

		void Rotatable.Snap(Snapper Snapper)
		{
			Angle = Snapper.SnapRotation(Angle);
		}

		object Scalable.PrepareToScale()
		{
			return Scale;
		}

		void Scalable.ApplyScale(object Tag, float Delta)
		{
			// The scale change is added, not multiplied: a start of 1.0 and a Delta of 0.5 give
			// 1.5.
			Scale = (float)Tag + Delta;
		}

		void Scalable.Snap(Snapper Snapper)
		{
			Scale = Snapper.SnapScale(Scale);
		}

		[ContentSerializerIgnore]
		public int ReferenceID { get; set; }

		public Vector2 GetWorldPosition()
		{
			if (Owner == null)
				return Position;

			// Position is relative to the owning entity; without an owner it is returned as is.
			return Owner.Position + Position;
		}
    }
}
