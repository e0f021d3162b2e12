/*
 * A straight editor line between two vertices, with a width, a texture and a texture mapping. Its
 * Type flags decide whether it is drawn, used as a physics edge, or both. Draw geometry is cached
 * in Decomposed as a four-vertex quad. The width, texture scale and mapping style setters, the
 * indexer and the editor move operations clear that cache, and Draw or Initialize rebuild it. The
 * editor interfaces work as prepare-then-apply pairs: each Prepare method snapshots the endpoint
 * positions, and each Apply method recomputes the positions from that snapshot, so repeated
 * applications do not add up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Ralrarex.Math;
using DraveTo;
using Microsoft.Xna.Framework.Content;

namespace Ralrarex.Data
{
    public class Line : EntityElement, EditorDrawable, TexturedObject,
        Translatable, Rotatable, Scalable, ReferenceTarget, HasVerticies
    {
        /// <summary>
        /// Backing fields for TextureScale and Width. Their setters also drop the cached quad.
        /// </summary>
        private Vector2 _textureScale = Vector2.One;
        private float _width = 1.0f;

        /// <summary>
        /// Holds the two endpoints. Count is fixed at 2, and the indexer reads and writes this
        /// array.
        /// </summary>
        public Vertex[] Data = new Vertex[2];


        public enum TextureMappingStyle
        {
            Horizontal, HorizontalFlipped, Vertical, VerticalFlipped
        }

        private TextureMappingStyle _mappingStyle;
        [ContentSerializer(Optional=true)]
        public TextureMappingStyle MappingStyle
        {
            get { return _mappingStyle; }
            set { _mappingStyle = value; ClearDecomposedCache(); }
        }


        public enum Types
        {
            /// <summary>
            /// Bit flags. Both has both bits set, so any check for the Physics or Draw bit accepts
            /// it.
            /// </summary>
            Physics = 1 << 0,
            Draw = 1 << 1,
            Both = Physics | Draw
        }

        [ContentSerializer(Optional = true)]
        public Types Type { get; set; }

        [ContentSerializerIgnore()]
        public int ReferenceID { get; set; }

        public float Width 
        { 
            get { return _width; } 
            set { _width = value; ClearDecomposedCache(); } 
        }

        [ContentSerializer(Optional = true)]
        public Vector2 TextureScale 
        { 
            get { return _textureScale; }
            set { _textureScale = value; ClearDecomposedCache(); }
        }

        [ContentSerializer(Optional = true)]
        public bool RoundEnds { get; set; }

        /// <summary>
        /// This VertexPositionTexture array is cached after the call of UpdateDecomposedCache.
        /// This array is only valid if the position, mapping style, width, or texture scale of the line is not updated.
        /// It can be rebuilt by calling UpdateDecomposedCache a second time; setting these properties clears it.
        /// </summary>
        [ContentSerializerIgnore()]
        public VertexPositionTexture[] Decomposed;


        /// <summary>
        /// Returns the second endpoint shifted by the owner's position, which treats endpoint
        /// positions as relative to the entity. With no owner it returns zero.
        /// </summary>
        Vector2 ReferenceTarget.GetWorldPosition()
        {
            if (Owner == null)
                return Vector2.Zero;
            return Owner.Position + Data[1].Position;
        }

        /// <summary>
        /// Owner is not serialized and is set only through SetOwner.
        /// </summary>
        [ContentSerializerIgnore]
        public EntityRecord Owner { get; private set; }

        public void SetOwner(EntityRecord E)
        {
            Owner = E;
        }

        /// <summary>
        /// Copy constructor. It builds new Vertex objects from the source positions, so moving the
        /// copy's endpoints leaves the source line unchanged.
        /// </summary>
        public Line(Line p)
        {
            for (int i = 0; i < 2; i++)
            {
                Data[i] = new Vertex(p.Data[i].Position);
            }

            Texture = p.Texture;
            Width = p.Width;
            TextureScale = p.TextureScale;
            _mappingStyle = p._mappingStyle;
            Type = p.Type;
            RoundEnds = p.RoundEnds;

            // The copy starts with no cached quad, which is built on the first Draw or Initialize.
            Decomposed = null;
        }

        /// <summary>
        /// Defaults: endpoints from Vertex's parameterless constructor, width 1, unit texture
        /// scale, used for both drawing and physics, with round ends.
        /// </summary>
        public Line()
        {
            for (int i = 0; i < 2; i++)
                Data[i] = new Vertex();

            Width = 1.0f;
            TextureScale = Vector2.One;
            Type = Types.Both;
            RoundEnds = true;

            Decomposed = null;
        }

        /// <summary>
        /// Builds the quad. Entries 0 and 1 sit at endpoint 0 and entries 2 and 3 at endpoint 1,
        /// each moved half the width to either side along the unit perpendicular. With endpoints
        /// (0,0) and (10,0) and Width 2, each corner lies 1 unit from its endpoint.
        /// </summary>
        public void UpdateDecomposedCache()
        {
            Decomposed = new VertexPositionTexture[4];

            Vector2 direction = Math.Vector.Perpendicular(this[1].Position - this[0].Position);
            direction.Normalize();

            for (int i = 0; i <= 1; i++)
            {
                Vector2 v = this[i].Position;
                Decomposed[i * 2].Position = new Vector3(v + direction * Width / 2.0f, 0.0f);
                Decomposed[i * 2 + 1].Position = new Vector3(v - direction * Width / 2.0f, 0.0f);
                // Horizontal runs u from 0 at endpoint 0 to TextureScale.X at endpoint 1, with v
                // across the width. The Flipped styles reverse the along-line coordinate, and the
                // Vertical styles swap which coordinate runs along the line.
                switch (MappingStyle)
                {
                    case TextureMappingStyle.Horizontal:
                        Decomposed[i * 2].TextureCoordinate = new Vector2(i, 0) * TextureScale;
                        Decomposed[i * 2 + 1].TextureCoordinate = new Vector2(i, 1) * TextureScale;
                        break;
                    case TextureMappingStyle.HorizontalFlipped:
                        Decomposed[i * 2].TextureCoordinate = new Vector2(1 - i, 0) * TextureScale;
                        Decomposed[i * 2 + 1].TextureCoordinate = new Vector2(1 - i, 1) * TextureScale;
                        break;
                    case TextureMappingStyle.Vertical:
                        Decomposed[i * 2].TextureCoordinate = new Vector2(0, i) * TextureScale;
                        Decomposed[i * 2 + 1].TextureCoordinate = new Vector2(1, i) * TextureScale;
                        break;
                    case TextureMappingStyle.VerticalFlipped:
                        Decomposed[i * 2].TextureCoordinate = new Vector2(0, 1 - i) * TextureScale;
                        Decomposed[i * 2 + 1].TextureCoordinate = new Vector2(1, 1 - i) * TextureScale;
                        break;
                }
            }
        }

        public void ClearDecomposedCache()
        {
            Decomposed = null;
        }

        [System.ComponentModel.Editor(typeof(TextureEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Texture { get; set; }

        public int Count { get { return 2; } }

        /// <summary>
        /// Writing through the indexer clears the cache, but changing the Position of a returned
        /// vertex does not. Code that does that clears the cache itself, as the editor methods
        /// below do.
        /// </summary>
        public Vertex this[int _index]
        {
            get { return Data[_index]; }
            set { Data[_index] = value; ClearDecomposedCache(); }
        }

        /// <summary>
        /// A box around both endpoints, grown by the width (at least 1), split evenly over both
        /// sides. Endpoints (0,0) and (4,2) with Width 3 give a box starting at (-1.5,-1.5) that is
        /// 7 wide and 5 high.
        /// </summary>
        public AABB GetAABB()
        {
            float wide = System.Math.Max(Width, 1.0f);
            Vector2 _min = this[0].Position;
            Vector2 _max = this[0].Position;
            for (int i = 1; i < 2; i++)
            {
                if (this[i].Position.Y > _max.Y)
                    _max.Y = this[i].Position.Y;
                if (this[i].Position.Y < _min.Y)
                    _min.Y = this[i].Position.Y;
                if (this[i].Position.X > _max.X)
                    _max.X = this[i].Position.X;
                if (this[i].Position.X < _min.X)
                    _min.X = this[i].Position.X;
            }
            AABB aabb = new AABB(_min.X, _min.Y,
                _max.X - _min.X, _max.Y - _min.Y);
            aabb.X -= wide / 2.0f;
            aabb.Width += wide;
            aabb.Y -= wide / 2.0f;
            aabb.Height += wide;
            return aabb;
        }

        /// <summary>
        /// Hit testing uses the padded axis-aligned box, so for a diagonal line, points well away
        /// from the line still count as inside.
        /// </summary>
        public bool PointInside(Vector2 point)
        {
            AABB aabb = GetAABB();
            return AABB.Inside(ref aabb, ref point);
        }

        public Selection.Types SelectionType()
        {
            return Selection.Types.EntityElement;
        }

        public EntityElement Clone()
        {
            return new Line(this);
        }

        /// <summary>
        /// Only builds the draw cache; the owner and content manager are not used here.
        /// </summary>
        public void Initialize(EntityRecord Self, ContentManager Content)
        {
            UpdateDecomposedCache();
        }

        public void Destroy()
        {

        }

        #region Translatable Members

        /// <summary>
        /// The returned list becomes the Tag later passed to ApplyTranslation, so positions are
        /// always measured from where the drag started.
        /// </summary>
        object Translatable.PrepareToTranslate()
        {
            List<Vector2> points = new List<Vector2>();
            foreach (Vertex v in Data)
            {
                points.Add(v.Position);
            }

            return points;
        }

        /// <summary>
        /// MouseDelta is the total offset since PrepareToTranslate, and each call replaces the
        /// positions rather than adding to them.
        /// </summary>
        void Translatable.ApplyTranslation(object Tag, Vector2 MouseDelta)
        {
            List<Vector2> points = Tag as List<Vector2>;
            for (int i = 0; i < Count; i++)
            {
                Data[i].Position = points[i] + MouseDelta;
            }

            ClearDecomposedCache();
        }

        /// <summary>
        /// Vertex must be a reference type for this foreach assignment to compile, so the stored
        /// endpoints are changed in place; the quad is then rebuilt by the next Draw.
        /// </summary>
        void Translatable.Snap(Snapper Snapper)
        {
            foreach (Vertex v in Data)
            {
                v.Position = Snapper.SnapPosition(v.Position);
            }

            ClearDecomposedCache();
        }

        #endregion

        #region Rotatable Members

        object Rotatable.PrepareToRotate()
        {
            List<Vector2> points = new List<Vector2>();
            foreach (Vertex v in Data)
            {
                points.Add(v.Position);
            }

            return points;
        }

        /// <summary>
        /// Rotates the snapshot about its midpoint by Rotation radians around Z. A line from (0,0)
        /// to (2,0) rotated by pi/2 ends at (1,-1) and (1,1).
        /// </summary>
        void Rotatable.ApplyRotation(object Tag, float Rotation)
        {
            List<Vector2> points = Tag as List<Vector2>;

            Vector2 middle = Vector2.Zero;
            foreach (Vector2 v in points)
                middle += v;
            middle /= points.Count;

            Matrix rot = Matrix.CreateRotationZ(Rotation);

            for (int i = 0; i < points.Count; i++)
            {
                Data[i].Position = middle + Vector2.Transform(points[i] - middle, rot);
            }

            ClearDecomposedCache();
        }

        /// <summary>
        /// Rotation snapping and scale snapping both reuse the translation snap on the two
        /// endpoints.
        /// </summary>
        void Rotatable.Snap(Snapper Snapper)
        {
            ((Translatable)this).Snap(Snapper);
        }

        #endregion

        #region EditorDrawable Members

        /// <summary>
        /// Rebuilds the quad here if an edit cleared it. An unselected line is drawn textured, a
        /// selected line shows its endpoints and bounding box instead, and a line in the working
        /// set shows only the box.
        /// </summary>
        public void Draw(int ID, EditorDrawData Context, SelectionType Selected)
        {
            if (Decomposed == null)
                UpdateDecomposedCache();

            Context.Renderer.Color = EditorDrawData.DrawColor(Selected);
            if (Selected == Ralrarex.Data.SelectionType.NotSelected)
                Context.Renderer.DrawElementLine(this, Context.GetTexture(Texture));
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
            {
                Context.Renderer.DrawPoint(v.Position);
            }
        }

        #endregion

        #region TexturedObject Members


        /// <summary>
        /// Only the name is stored. The texture object passed in is ignored, and Draw looks the
        /// texture up by name.
        /// </summary>
        public void SetTexture(string texture, Texture2D _tex)
        {
            Texture = texture;
        }

        #endregion

        #region Scalable Members

        object Scalable.PrepareToScale()
        {
            List<Vector2> points = new List<Vector2>();
            foreach (Vertex v in Data)
            {
                points.Add(v.Position);
            }

            return points;
        }

        /// <summary>
        /// The scale factor comes from the vertical extent of the snapshot (the horizontal one for a
        /// level line) and is applied equally on both axes about the midpoint. Endpoints at y = 0
        /// and y = 4 with Delta 2 give a factor of 6 / 4 = 1.5.
        /// </summary>
        void Scalable.ApplyScale(object Tag, float Delta)
        {
            List<Vector2> points = Tag as List<Vector2>;

            Vector2 middle = Vector2.Zero;
            foreach (Vector2 v in points)
                middle += v;
            middle /= points.Count;

            float minY = points[0].Y;
            float maxY = points[0].Y;
            foreach (Vector2 p in points)
            {
                if (p.Y > maxY)
                    maxY = p.Y;
                if (p.Y < minY)
                    minY = p.Y;
            }

            float height = maxY - minY;
            if (height == 0)
                height = System.Math.Abs(points[1].X - points[0].X);
            float newHeight = height + Delta;
            // If both endpoints coincide, height is 0 and the factor stays 1. A Delta below
            // -height gives a negative factor, which mirrors the line through its midpoint.
            Matrix scale = Matrix.CreateScale(height == 0 ? 1 : newHeight / height);

            for (int i = 0; i < points.Count; i++)
            {
                Data[i].Position = middle + Vector2.Transform(points[i] - middle, scale);
            }

            ClearDecomposedCache();
        }

        void Scalable.Snap(Snapper Snapper)
        {
            ((Translatable)this).Snap(Snapper);
        }

        #endregion
    }
}
