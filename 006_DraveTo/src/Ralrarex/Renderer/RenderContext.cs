/*
 * Draws editor and map primitives by forwarding each call to a Renderer, together with the top of
 * a transform stack: lines, points, boxes, grids, circles, element lines, splines and polygons.
 * The constructor seeds the stack with the identity matrix and creates only SolidTexture.
 * Renderer, Map and the other textures are public fields that must be assigned before the draw
 * calls that use them. Sprites, points, lines and grids use the current Color; element lines and
 * splines use a white tint, and edge normals are drawn in green. Nested transforms are pushed,
 * used by the draws in between and popped again, as DrawCircle does with its translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Data;
using Microsoft.Xna.Framework.Content;
using Ralrarex.Math;

namespace Ralrarex.Renderer
{
    /// <summary>
    /// Wraps a renderer that assumes game coordinates.
    /// </summary>
    public class RenderContext
    {
        public MapData Map;

        public bool Normals { get; set; }

        public Texture2D LineTexture;
        public Texture2D PointTexture;
        public Texture2D SolidPointTexture;
        public Texture2D SolidTexture;

        public Vector4 Color { get; set; }

        public Renderer Renderer;

        /// <summary>
        /// The bottom entry is the identity pushed by the constructor, and PopMatrix and
        /// CleanMatrixStack never remove it, so Peek always has a matrix.
        /// </summary>
        private Stack<Matrix> MatrixStack = new Stack<Matrix>();

        public RenderContext(GraphicsDevice Device)
        {
            MatrixStack.Push(Matrix.Identity);

            SolidTexture = new Texture2D(Device, 16, 16);
            // Fills all 16 x 16 = 256 pixels with white, so anything drawn with this texture takes
            // exactly the tint colour.
            SolidTexture.SetData(Enumerable.Repeat(Microsoft.Xna.Framework.Color.White, 256).ToArray<Color>());
        }

        public void PushMatrix(Matrix M)
        {
            // The new entry is M multiplied by the current top, so under XNA's row-vector
            // convention M applies first and the enclosing transform after it.
            MatrixStack.Push(M * MatrixStack.Peek());
        }

        public void PushCleanMatrix(Matrix M)
        {
            // Replaces the effective transform outright instead of composing with the entry below;
            // popping it restores the previous top.
            MatrixStack.Push(M);
        }

        public void PopMatrix()
        {
            // Throws rather than removing the identity base, so an extra pop cannot empty the
            // stack.
            if (MatrixStack.Count <= 1)
                throw new InvalidOperationException();
            MatrixStack.Pop();
        }

        public Matrix TopMatrix
        {
            get { return MatrixStack.Peek(); }
        }

        public void DrawSprite(Texture2D Sprite,
            Vector2 Position, Vector2 Size, float Angle, bool Flip, bool Add)
        {
            Renderer.DrawSprite(MatrixStack.Peek(), Sprite, Color, Position, Size, Angle, Flip, Add);
        }

        public void DrawOrientedSprite(Texture2D Sprite, Vector2 Position, Vector2 Orientation)
        {
            Renderer.DrawOrientedSprite(MatrixStack.Peek(), Sprite, Color, Position, Orientation);
        }

        public void DrawSpriteOutline(Vector2 Position, Vector2 Size, float Angle)
        {
            Renderer.DrawSpriteOutline(MatrixStack.Peek(), LineTexture, Color, Position, Size, Angle, 0.2f);
        }

        public Vector2 ElementPosition(int Element)
        {
            // Out-of-range indices, negative ones included, yield the origin instead of throwing.
            if (Element < 0 || Element >= Map.Elements.Count)
                return Vector2.Zero;
            else
                return Map.Elements[Element].GetPosition();
        }

        public void DrawLine(Vector2 Start, Vector2 End, float Width)
        {
            Renderer.DrawLine(MatrixStack.Peek(), LineTexture, Start, End, Color, Width);
        }

        public void DrawPoint(Vector2 where)
        {
            Renderer.DrawSprite(MatrixStack.Peek(),
                PointTexture, Color,
                where, new Vector2(1, 1), 0, false, false);
        }

        public void DrawElementLine(Line Line, Texture2D Texture)
        {
            // Round end caps are drawn only in the untextured case, as solid discs at both end
            // points sized at half the line width; a supplied texture is drawn without caps.
            if (Texture == null)
            {
                Texture = LineTexture;

                if (Line.RoundEnds)
                {
                    Renderer.DrawSprite(MatrixStack.Peek(), SolidPointTexture,
                        Vector4.One,
                        Line[0].Position, new Vector2(Line.Width * .5f, Line.Width * .5f),
                        0, false, false);
                    Renderer.DrawSprite(MatrixStack.Peek(), SolidPointTexture,
                        Vector4.One,
                        Line[1].Position, new Vector2(Line.Width * .5f, Line.Width * .5f),
                        0, false, false);
                }
            }

            // Line.Decomposed is used as it is, so the caller must have built it beforehand.
            Renderer.DrawElementLine(MatrixStack.Peek(), Texture,
                Vector4.One,
                Line.Decomposed);
        }

        public void DrawSpline(Spline Spline, Texture2D Texture)
        {
            if (Texture == null)
            {
                Texture = LineTexture;
            }

            // The spline's Decomposed strip must already be built, which Spline.Draw ensures
            // before calling here.
            Renderer.DrawSpline(MatrixStack.Peek(), Texture,
                Vector4.One,
                Spline.Decomposed, Spline.Segments);
        }

        public void DrawEditorPolygon(EditorPolygon Polygon, Texture2D Texture, bool DrawDecomposed)
        {
            // Texture
            if (Texture != null)
            {
                // The decomposed polygons are built the first time they are needed, for either the
                // fill or the debug outlines.
                if (Polygon.DecomposedRuntimePolygons == null)
                    Polygon.UpdateDecomposedCache();

                foreach (var DecomposedPolygon in Polygon.DecomposedRuntimePolygons)
                    Renderer.TexturedRuntimePolygon(MatrixStack.Peek(), DecomposedPolygon, Texture, Polygon.Alignment);
            }

            if (DrawDecomposed)
            {
                if (Polygon.DecomposedRuntimePolygons == null)
                    Polygon.UpdateDecomposedCache();

                foreach (var DecomposedPolygon in Polygon.DecomposedRuntimePolygons)
                    DrawDecomposedPolygon(DecomposedPolygon, null);
            }

            // Outline

            float LineWidth = Polygon.LineWidth >= 0.1f ? Polygon.LineWidth : 0.1f;

            // Corner discs use the raw LineWidth, while the edges below use it clamped to at least
            // 0.1.
            for (int i = 0; i < Polygon.Count; ++i)
            {
                DrawSprite(SolidPointTexture, Polygon[i].Position,
                   new Vector2(Polygon.LineWidth * .5f, Polygon.LineWidth * .5f),
                    0, false, false);
            }

            for (int i = 0; i < Polygon.Count; ++i)
            {
                Vector2 Left = Polygon[i].Position;
                // Edge i runs from the previous vertex to vertex i, and vertex 0 pairs with the
                // last vertex, so the loop closes the outline.
                Vector2 Right = Polygon[i == 0 ? Polygon.Count - 1 : i - 1].Position;

                DrawLine(Right, Left, LineWidth);

                // draw edge normal
                {
                    // Here edge normals are always drawn, in green from each edge's midpoint,
                    // unlike DrawDecomposedPolygon, which draws them only when Normals is set.
                    Vector2 Normal = Vector.EdgeNormal(
                        Right, Left);

                    Vector2 origin = (Right + Left) * .5f;

                    Renderer.DrawLine(MatrixStack.Peek(), LineTexture, origin, origin + Normal, Microsoft.Xna.Framework.Color.Green.ToVector4(), 0.2f);
                }
            }
        }

        public void DrawRuntimePolygon(EditorPolygon Polygon, Texture2D Texture, bool DrawDecomposed)
        {
            // Texture
            if (Texture != null)
            {
                if (Polygon.DecomposedRuntimePolygons == null)
                    Polygon.UpdateDecomposedCache();

                foreach (var DecomposedPolygon in Polygon.DecomposedRuntimePolygons)
                    Renderer.TexturedRuntimePolygon(MatrixStack.Peek(), DecomposedPolygon, Texture, Polygon.Alignment);
            }

            // Outline
            if (Polygon.DrawLine)
            {
                // This outline appears only when the polygon's DrawLine is set; it uses LineWidth
                // unclamped and draws no normals.
                for (int i = 0; i < Polygon.Count; ++i)
                {
                    DrawSprite(SolidPointTexture, Polygon[i].Position,
                        new Vector2(Polygon.LineWidth * .5f, Polygon.LineWidth * .5f),
                        0, false, false);
                }

                for (int i = 0; i < Polygon.Count; ++i)
                {
                    Vector2 Left = Polygon[i].Position;
                    Vector2 Right = Polygon[i == 0 ? Polygon.Count - 1 : i - 1].Position;

                    DrawLine(Right, Left, Polygon.LineWidth);
                }
            }
        }

        public void DrawDecomposedPolygon(RuntimePolygon Polygon, Texture2D Texture)
        {
            for (int i = 0; i < Polygon.Count; ++i)
            {
                Vector2 Left = Polygon[i];
                Vector2 Right = Polygon[i == 0 ? Polygon.Count - 1 : i - 1];

                // Uses fixed widths of 0.1 for both the edges and the corner dots.
                DrawLine(Right, Left, 0.1f);

                if (Normals)
                {
                    // draw edge normal
                    Vector2 Normal = Vector.EdgeNormal(
                        Right, Left);
                    Vector2 origin = (Right + Left) * .5f;

                    Renderer.DrawLine(MatrixStack.Peek(), LineTexture, origin, origin + Normal, Microsoft.Xna.Framework.Color.Green.ToVector4(), 0.2f);
                }
            }

            for (int i = 0; i < Polygon.Count; ++i)
            {
                DrawSprite(SolidPointTexture,
                    Polygon[i], new Vector2(0.1f, 0.1f), 0, false, false);
            }
        }



        public void DrawOBB(OBB OBB, float LineWidth)
        {
            // Corners are joined in the order GetPoints returns them, closing from the fourth back
            // to the first.
            Vector2[] Points = OBB.GetPoints();

            DrawLine(Points[0], Points[1], LineWidth);
            DrawLine(Points[1], Points[2], LineWidth);
            DrawLine(Points[2], Points[3], LineWidth);
            DrawLine(Points[3], Points[0], LineWidth);
        }

        public void DrawBox(Vector2 Min, Vector2 Max, float LineWidth)
        {
            // Corners go Min, (Max.X, Min.Y), Max, (Min.X, Max.Y), so Min (0,0) and Max (2,1)
            // outline the rectangle from the origin to (2,1).
            Vector2 A = Min, B = new Vector2(Max.X, Min.Y), C = Max, D = new Vector2(Min.X, Max.Y);
            DrawLine(A, B, LineWidth);
            DrawLine(B, C, LineWidth);
            DrawLine(C, D, LineWidth);
            DrawLine(D, A, LineWidth);
        }

        public void CleanMatrixStack()
        {
            // Pops back to the identity base, discarding any pushes that were never popped.
            while (MatrixStack.Count > 1)
                MatrixStack.Pop();
        }

        public void DrawGrid(Vector2 Origin, Vector2 XAxis, Vector2 YAxis, Vector2 Extents, float LineWidth)
        {
            // The grid is centred on Origin, with Start half the extents back along each axis.
            // Lines are one axis vector apart, and (int)Extents + 1 lines run in each direction.
            // Extents (4, 2) with unit axes at the origin give three lines along XAxis at y = -1,
            // 0, 1 and five along YAxis at x = -2 to 2. Fractional extents are truncated for the
            // count.
            Vector2 Start = Origin - XAxis * Extents.X / 2 - YAxis * Extents.Y / 2;

            int HorizontalStepCount = (int)Extents.X + 1;
            int VerticalStepCount = (int)Extents.Y + 1;

            Vector2 VerticalStart = Start;
            Vector2 VerticalEnd = Start + XAxis * Extents.X;

            for (int i = 0; i < VerticalStepCount; i++)
            {
                Renderer.DrawLine(MatrixStack.Peek(), SolidTexture, VerticalStart, VerticalEnd, Color, LineWidth);

                VerticalStart += YAxis;
                VerticalEnd += YAxis;
            }

            Vector2 HorizontalStart = Start;
            Vector2 HorizontalEnd = Start + YAxis * Extents.Y;

            for (int i = 0; i < HorizontalStepCount; i++)
            {
                Renderer.DrawLine(MatrixStack.Peek(), SolidTexture, HorizontalStart, HorizontalEnd, Color, LineWidth);

                HorizontalStart += XAxis;
                HorizontalEnd += XAxis;
            }
        }



        public void DrawCircle(Vector2 Position, float Radius, int Segments, float LineWidth)
        {
            // Points start at (0, Radius) and are rotated by 360 / Segments degrees per step, each
            // chord joining two consecutive points; 4 segments with radius 1 give the corners
            // (0,1), (-1,0), (0,-1), (1,0). These points are local and are placed at Position by
            // the pushed translation, which PopMatrix removes afterwards.
            Vector2 A = new Vector2(0, Radius);
            Matrix M = Matrix.CreateRotationZ(MathHelper.ToRadians(360.0f / Segments));
            Vector2 B = Vector2.Transform(A, M);

            PushMatrix(Matrix.CreateTranslation(Position.X, Position.Y, 0));

            for (int i = 0; i < Segments; i++)
            {
                DrawLine(A, B, LineWidth);

                A = B;
                B = Vector2.Transform(B, M);
            }

            PopMatrix();
        }

        public void DrawCircle(Circle Circle)
        {
            DrawCircle(Circle.Position, Circle.Radius, Circle.Segments, Circle.LineWidth);
        }
    }
}
