/*
 * Models a quadratic Bezier strip defined by three control vertices and turns it into a textured
 * triangle-strip vertex array for drawing. Decomposed is a lazily built cache. The setters for
 * width, segments, texture scale and mapping style, the indexer setter and each editor transform
 * set it to null. Draw or Initialize then rebuild it through UpdateDecomposedCache. The translate,
 * rotate and scale implementations share one pattern: the Prepare method snapshots the three
 * positions, and the Apply method recomputes them from that snapshot, so repeated calls during a
 * drag do not pile up. Bounds and hit testing use an axis-aligned box around the control points,
 * widened by the strip width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Ralrarex.Math;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.ComponentModel;
using DraveTo;

namespace Ralrarex.Data
{
    public class Spline : EntityElement, EditorDrawable, TexturedObject, Translatable, Rotatable, Scalable, ReferenceTarget, HasVerticies
    {
        public enum TextureMappingStyle
        {
            Horizontal,
            HorizontalFlipped,
            Vertical,
            VerticalFlipped
        };

        public enum Types
        {
            /// <summary>
            /// Flag values: Both is Physics and Draw combined (0x1 | 0x2).
            /// </summary>
            Physics = 0x1,
            Draw = 0x2,
            Both = 0x3
        }

        private TextureMappingStyle _mappingStyle;

        [ContentSerializer(Optional = true)]
        public TextureMappingStyle MappingStyle
        {
            get { return _mappingStyle; }
            set { _mappingStyle = value; ClearDecomposedCache(); }
        }

        [ContentSerializer(Optional = true)]
        public Types Type { get; set; }

        /// <summary>
        /// Holds two vertices for each sample along the curve, laid out in side-by-side pairs for a
        /// strip; null means the strip must be rebuilt before drawing.
        /// </summary>
        [ContentSerializerIgnore]
        public VertexPositionTexture[] Decomposed;

        [ContentSerializerIgnore]
        public int ReferenceID { get; set; }

        private float _width = 1;
        public float Width
        {
            get { return _width; }
            set { _width = value; ClearDecomposedCache(); }
        }

        private int _segments = 10;
        public int Segments
        {
            get { return _segments; }
            set { _segments = value; ClearDecomposedCache(); }
        }

        private Vector2 _textureScale = Vector2.One;

        [ContentSerializer(Optional = true)]
        public Vector2 TextureScale
        {
            get { return _textureScale; }
            set { _textureScale = value; ClearDecomposedCache(); }
        }

        /// <summary>
        /// Reports the middle control vertex offset by the owning entity's position, or zero while
        /// no owner has been set through SetOwner.
        /// </summary>
        Vector2 ReferenceTarget.GetWorldPosition()
        {
            if (Owner == null)
                return Vector2.Zero;
            else
                return Owner.Position + Data[1].Position;
        }

        [ContentSerializerIgnore]
        public EntityRecord Owner { get; private set; }
        public void SetOwner(EntityRecord E)
        {
            Owner = E;
        }

        public Vertex[] Data = new Vertex[3];

        /// <summary>
        /// Each vertex is recreated from its position, so the copy shares no Vertex objects with
        /// the source. The cache starts empty, so the copy builds its own strip.
        /// </summary>
        public Spline(Spline p)
        {
            for (int i = 0; i < 3; i++)
                Data[i] = new Vertex(p.Data[i].Position);
            Texture = p.Texture;
            Width = p.Width;
            Segments = p.Segments;
            TextureScale = p.TextureScale;
            _mappingStyle = p._mappingStyle;
            Type = p.Type;
            Decomposed = null;
        }

        public Spline()
        {
            for (int i = 0; i < 3; i++)
                Data[i] = new Vertex();
            Width = 1;
            Segments = 10;
            TextureScale = Vector2.One;
            Type = Types.Both;
            Decomposed = null;
        }


        public void UpdateDecomposedCache()
        {
            // Segments is clamped to 64, which caps the array at 130 vertices. Assigning through
            // the property clears the cache, which does no harm because the array is reallocated
            // just below.
            if (Segments > 64)
                Segments = 64;

            float Step = 1.0f / Segments;
            float t = 0;
            // There is one pair for each of the Segments + 1 samples from t = 0 to t = 1, so 10
            // segments give 22 vertices.
            int Vertices = (Segments + 1) * 2; // equal to number of verticies around entire perimiter

            Decomposed = new VertexPositionTexture[Vertices];

            for (int i = 0; i <= Segments; i++, t += Step)
            {
                Vector2 P = Bezier.Point(this[0].Position, this[1].Position, this[2].Position, t);

                Vector2 N = Bezier.Tangent(this[0].Position, this[1].Position, this[2].Position, t);

                // this is how to find the vector normal.
                N = Vector.Perpendicular(N);


                // The even vertex sits half the width along the perpendicular and the odd vertex
                // half the width against it, which gives the strip its thickness.
                Decomposed[i * 2].Position = new Vector3(P + N * Width / 2, 0);
                Decomposed[i * 2 + 1].Position = new Vector3(P - N * Width / 2, 0);

                // Along the curve the coordinate follows t, and across it the two sides get 0 and
                // 1; the result is multiplied by TextureScale. Horizontal at t = 0.3 with a scale
                // of (2, 1) yields (0.6, 0) and (0.6, 1). The flipped styles use 1 - t instead of
                // t.
                switch (MappingStyle)
                {
                    case TextureMappingStyle.Horizontal:
                        Decomposed[i * 2].TextureCoordinate = new Vector2(t, 0) * TextureScale;
                        Decomposed[i * 2 + 1].TextureCoordinate = new Vector2(t, 1) * TextureScale;
                        break;
                    case TextureMappingStyle.HorizontalFlipped:
                        Decomposed[i * 2].TextureCoordinate = new Vector2(1.0f - t, 0) * TextureScale;
                        Decomposed[i * 2 + 1].TextureCoordinate = new Vector2(1.0f - t, 1) * TextureScale;
                        break;
                    case TextureMappingStyle.Vertical:
                        Decomposed[i * 2].TextureCoordinate = new Vector2(0, t) * TextureScale;
                        Decomposed[i * 2 + 1].TextureCoordinate = new Vector2(1, t) * TextureScale;
                        break;
                    case TextureMappingStyle.VerticalFlipped:
                        Decomposed[i * 2].TextureCoordinate = new Vector2(0, 1.0f - t) * TextureScale;
                        Decomposed[i * 2 + 1].TextureCoordinate = new Vector2(1, 1.0f - t) * TextureScale;
                        break;
                }
            }
        }

        public void ClearDecomposedCache()
        {
            Decomposed = null;
        }



        [Editor(typeof(TextureEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Texture { get; set; }

        public int Count { get { return 3; } }
        public Vertex this[Int32 _index]
        {
            // Replacing a vertex through the indexer clears the cache, but changing Position on
            // the returned Vertex does not, which is why the transform methods below clear the
            // cache themselves.
            get { return Data[_index]; }
            set { Data[_index] = value; ClearDecomposedCache(); }
        }

        public AABB GetAABB()
        {
            // The strip width, at least 1, is added to the box, half on each side. Because a
            // Bezier curve stays inside the hull of its control points, the box of the three
            // points covers the centre line. For example, points (0,0), (4,2), (8,0) with width
            // 0.5 give X -0.5, Y -0.5, width 9 and height 3.
            float Width = System.Math.Max(this.Width, 1);

            Vector2 Min = this[0].Position;
            Vector2 Max = this[0].Position;

            for (int i = 1; i < 3; ++i)
            {
                if (this[i].Position.Y > Max.Y)
                    Max.Y = this[i].Position.Y;
                if (this[i].Position.Y < Min.Y)
                    Min.Y = this[i].Position.Y;

                if (this[i].Position.X > Max.X)
                    Max.X = this[i].Position.X;
                if (this[i].Position.X < Min.X)
                    Min.X = this[i].Position.X;
            }

            AABB Output = new AABB(Min.X, Min.Y, Max.X - Min.X, Max.Y - Min.Y);

            Output.X -= Width / 2;
            Output.Width += Width;
            Output.Y -= Width / 2;
            Output.Height += Width;

            return Output;
        }



        /// <summary>
        /// Hit testing uses only the bounding box, so a point inside the box but away from the
        /// curve still counts as inside.
        /// </summary>
        public bool PointInside(Vector2 point)
        {
            AABB AABB = GetAABB();

            return AABB.Inside(ref AABB, ref point);
        }

        public Selection.Types SelectionType() { return Selection.Types.EntityElement; }

        public EntityElement Clone()
        {
            return new Spline(this);
        }

        public void Initialize(EntityRecord Self, ContentManager Content)
        {
            // Fills the cache at initialization, ahead of any drawing.
            this.UpdateDecomposedCache();
        }

        public void Destroy() { }

        object Translatable.PrepareToTranslate()
        {
            List<Vector2> Tag = new List<Vector2>();
            foreach (var v in Data)
                Tag.Add(v.Position);
            return Tag;
        }

        void Translatable.ApplyTranslation(object Tag, Vector2 MouseDelta)
        {
            List<Vector2> InitialPositions = Tag as List<Vector2>;

            // Positions come from the snapshot plus the total mouse delta, not from the current
            // positions, so each call replaces the offset of the previous call.
            for (int i = 0; i < Count; i++)
                Data[i].Position = InitialPositions[i] + MouseDelta;

            ClearDecomposedCache();
        }


        /// <summary>
        /// Vertices are moved in place, so the cached strip is cleared for the next Draw.
        /// </summary>
        void Translatable.Snap(Snapper Snapper)
        {
            foreach (Vertex v in Data)
                v.Position = Snapper.SnapPosition(v.Position);
            ClearDecomposedCache();
        }


        object Rotatable.PrepareToRotate()
        {
            List<Vector2> Tag = new List<Vector2>();
            foreach (var v in Data)
                Tag.Add(v.Position);
            return Tag;
        }

        void Rotatable.ApplyRotation(object Tag, float Rotation)
        {
            List<Vector2> InitialPositions = Tag as List<Vector2>;

            // Rotation is about the mean of the three snapshot positions, not about the middle
            // vertex used as the world position.
            Vector2 Average = Vector2.Zero;
            foreach (var V in InitialPositions)
                Average += V;
            Average /= InitialPositions.Count;

            Matrix M = Matrix.CreateRotationZ(Rotation);


            for (int i = 0; i < InitialPositions.Count; ++i)
                Data[i].Position = Average + Vector2.Transform(InitialPositions[i] - Average, M);

            ClearDecomposedCache();
        }

        void Rotatable.Snap(Snapper Snapper)
        {
            (this as Translatable).Snap(Snapper);
        }

        public void Draw(int ID, EditorDrawData Context, SelectionType Selected)
        {
            // Rebuilds the strip if an edit has cleared it.
            if (Decomposed == null)
                UpdateDecomposedCache();

            Context.Renderer.Color = EditorDrawData.DrawColor(Selected);

            Texture2D tex = null;
            
            // Only unselected splines get their texture. Selected and working-set splines pass
            // null, which RenderContext.DrawSpline replaces with its line texture.
            if (Selected == Ralrarex.Data.SelectionType.NotSelected)
                tex = Context.GetTexture(Texture);
            Context.Renderer.DrawSpline(this, tex);

            // Control points appear only in the fully selected state, while the bounding box is
            // shown for both the working set and the selection.
            if (Selected == Ralrarex.Data.SelectionType.Selected)
                DrawPoints(Context);

            if (Selected == Ralrarex.Data.SelectionType.WorkingSet || Selected == Ralrarex.Data.SelectionType.Selected)
            {
                AABB aabb = GetAABB();
                Context.Renderer.DrawBox(aabb.Min, aabb.Max, 0.2f);
            }
        }

        public void DrawPoints(EditorDrawData Context)
        {
            foreach (Vertex v in Data)
                Context.Renderer.DrawPoint(v.Position);
        }

        /// <summary>
        /// Only the name is stored; the Texture2D argument is not kept, and Draw looks the texture
        /// up by name through the draw context.
        /// </summary>
        public void SetTexture(string texture, Texture2D _tex) { Texture = texture; }

        object Scalable.PrepareToScale()
        {
            List<Vector2> Tag = new List<Vector2>();
            foreach (var v in Data)
                Tag.Add(v.Position);
            return Tag;
        }

        /// <summary>
        /// The scale factor is (span + Delta) / span, with span taken from the Y extent of the
        /// points, or the X extent when all points share the same Y. For example, Y from 0 to 10
        /// with Delta 5 scales by 1.5 about the mean. Points that all coincide stay as they are.
        /// </summary>
        void Scalable.ApplyScale(object Tag, float Delta)
        {
            List<Vector2> InitialPositions = Tag as List<Vector2>;
            Vector2 Average = Vector2.Zero;
            foreach (var V in InitialPositions)
                Average += V;
            Average /= InitialPositions.Count;

            float SelectionMin = InitialPositions[0].Y;
            float SelectionMax = InitialPositions[0].Y;

            foreach (Vector2 Pos in InitialPositions)
            {
                if (Pos.Y > SelectionMax)
                    SelectionMax = Pos.Y;
                if (Pos.Y < SelectionMin)
                    SelectionMin = Pos.Y;
            }

            float Height = SelectionMax - SelectionMin;
            if (Height == 0)
                Height = InitialPositions.Max(P => P.X) - InitialPositions.Min(P => P.X);
            // A negative Delta larger than the span makes the factor negative, which mirrors the
            // points through the mean: a span of 10 with Delta -15 scales by -0.5.
            float NewHeight = Height + Delta;

            Matrix M = Matrix.CreateScale(Height == 0 ? 1 : NewHeight / Height);

            for (int i = 0; i < InitialPositions.Count; ++i)
                Data[i].Position = Average + Vector2.Transform(InitialPositions[i] - Average, M);

            ClearDecomposedCache();
        }

        void Scalable.Snap(Snapper Snapper)
        {
            (this as Translatable).Snap(Snapper);
        }
    }
}
