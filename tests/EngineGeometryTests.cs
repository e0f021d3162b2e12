/*
 * Exercises the geometry objects directly, without a simulation. Each test builds shapes from
 * coordinate helpers, calls UpdateDecomposedCache where a cache is checked, and probes them with
 * PointInside, camera projection or sorting. Polygon and Area feed AssertConvexCover, which checks
 * that a decomposition is valid and neither loses nor adds area. Each test builds its own objects,
 * so no state is shared between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraveTo;
using DraveTo.Renderer;
using Microsoft.Xna.Framework;
using Ralrarex.Data;
using Xunit;

// The engine's geometry: polygon decomposition as the editor runs it when it saves a map,
// line and spline quads and boxes, the camera, and the editor's selection hit tests.
public class EngineGeometryTests
{
    /// <summary>
    /// Takes x, y pairs in order, so the argument count must be even.
    /// </summary>
    static EditorPolygon Polygon(params float[] xy)
    {
        var p = new EditorPolygon();
        for (int i = 0; i < xy.Length; i += 2) p.Add(new Vector2(xy[i], xy[i + 1]));
        return p;
    }

    /// <summary>
    /// Shoelace formula, positive for counter-clockwise outlines and negative for clockwise ones.
    /// The unit square (0,0), (1,0), (1,1), (0,1) gives terms 0 + 1 + 1 + 0 = 2, so its area is 1.
    /// </summary>
    static float Area(IList<Vector2> p)
    {
        return Enumerable.Range(0, p.Count).Sum(i => p[i].X * p[(i + 1) % p.Count].Y - p[i].Y * p[(i + 1) % p.Count].X) / 2;
    }

    // Every piece convex and counter-clockwise (each corner turns left), at most 8 points,
    // the pieces together as large as the whole.
    static void AssertConvexCover(List<RuntimePolygon> pieces, float area)
    {
        foreach (var p in pieces)
        {
            Assert.InRange(p.Count, 3, 8);
            for (int i = 0; i < p.Count; i++)
            {
                Vector2 a = p[i], b = p[(i + 1) % p.Count], c = p[(i + 2) % p.Count];
                // Cross product of the edges a→b and b→c. Only a strictly positive value is a left
                // turn, so a collinear corner also fails.
                Assert.True((b.X - a.X) * (c.Y - b.Y) - (b.Y - a.Y) * (c.X - b.X) > 0);
            }
        }
        // Compared to three decimal places to absorb floating-point error.
        Assert.Equal(area, pieces.Sum(p => Area(p)), 3);
    }

    [Fact]
    public void ClockwiseOutlineOfManyPointsIsCutIntoCounterClockwisePiecesOfAtMostEight()
    {
        var circle = new EditorPolygon();
        // The angles −iπ/10 decrease, so the 20 points at radius 5 run clockwise.
        for (int i = 0; i < 20; i++)
            circle.Add(new Vector2((float)Math.Cos(-i * Math.PI / 10), (float)Math.Sin(-i * Math.PI / 10)) * 5);
        circle.UpdateDecomposedCache();
        // When cutting along diagonals, the pieces' (points − 2) values sum to 20 − 2 = 18. Each
        // is at most 8 − 2 = 6, so there must be at least 3 pieces.
        Assert.True(circle.DecomposedRuntimePolygons.Count >= 3);
        // The clockwise outline has negative area, hence the sign flip to compare it with the
        // counter-clockwise pieces.
        AssertConvexCover(circle.DecomposedRuntimePolygons, -Area(circle.GetRuntimePolygon()));
    }

    [Fact]
    public void PointsOnAStraightRunAreDropped()
    {
        // Six points: (1, 0) lies midway along the bottom edge and (2, 2) is repeated, which
        // leaves four corners.
        var square = Polygon(0, 0, 1, 0, 2, 0, 2, 2, 2, 2, 0, 2);
        square.UpdateDecomposedCache();
        Assert.Equal(4, square.DecomposedRuntimePolygons.Single().Count);
    }

    [Fact]
    public void LineQuadAndBoxFollowTheLine()
    {
        var line = new Line { Width = 2 };
        line[1].Position = new Vector2(10, 0);
        line.UpdateDecomposedCache();
        // The quad sits half the width (1) on either side of the segment from the origin to (10,
        // 0).
        Assert.Equal(new Vector3(new Vector2(0, -1), 0), line.Decomposed[0].Position);
        Assert.Equal(new Vector3(new Vector2(10, 1), 0), line.Decomposed[3].Position);

        line.Width = 0.5f; // the box grows by at least 1
        Assert.True(line.PointInside(new Vector2(10.4f, -0.4f)));
        Assert.False(line.PointInside(new Vector2(5, 0.6f)));
    }

    [Fact]
    public void SplineStripWidensTheCurveAndItsBoxCoversTheControlPoints()
    {
        var spline = new Spline { Width = 4 };
        spline[1].Position = new Vector2(5, 5);
        spline[2].Position = new Vector2(10, 0);
        spline.UpdateDecomposedCache();
        Assert.Equal(22, spline.Decomposed.Length);
        Vector3 side = spline.Decomposed[0].Position;
        // The strip's first vertex lies half of Width 4 away from the start point at the origin.
        Assert.Equal(2, new Vector2(side.X, side.Y).Length(), 3);

        // The control points span x 0..10 and y 0..5. Widened by the half-width 2 that becomes
        // −2..12 by −2..7, so (−1.9, 6.9) is inside and x 12.1 is outside.
        Assert.True(spline.PointInside(new Vector2(-1.9f, 6.9f)));
        Assert.False(spline.PointInside(new Vector2(12.1f, 0)));
    }

    class Grid : Snapper
    {
        /// <summary>
        /// Snaps positions to a step of 1 and leaves scale and rotation untouched.
        /// </summary>
        public Vector2 SnapPosition(Vector2 V) { return SnapHelper.Snap(V, 1f); }
        public float SnapScale(float s) { return s; }
        public float SnapRotation(float r) { return r; }
    }

    [Fact]
    public void LevelLinesAndSplinesScaleByTheirLengthAndASnappedLineRebuildsItsQuad()
    {
        var line = new Line();
        line[1].Position = new Vector2(10, 0);
        ((Scalable)line).ApplyScale(((Scalable)line).PrepareToScale(), 10);
        // With amount 10, the end point moves from (10, 0) to (15, 0); the spline's last point
        // moves the same way.
        Assert.Equal(new Vector2(15, 0), line[1].Position);

        var spline = new Spline();
        spline[1].Position = new Vector2(5, 0);
        spline[2].Position = new Vector2(10, 0);
        ((Scalable)spline).ApplyScale(((Scalable)spline).PrepareToScale(), 10);
        Assert.Equal(new Vector2(15, 0), spline[2].Position);

        // The grid snaps 10.4 to 10, so the cached quad no longer matches the points.
        line[1].Position = new Vector2(10.4f, 0);
        line.UpdateDecomposedCache();
        ((Translatable)line).Snap(new Grid());
        Assert.Null(line.Decomposed);           // Draw builds it again from the snapped points
    }

    [Fact]
    public void SelectionsSortByTopThenMiddleIndex()
    {
        // The sorted order is (1, 0), (200, 0), (200, 1): TopIndex comes first and MiddleIndex
        // breaks the tie.
        var list = new List<Selection> { new Selection(Selection.Types.EntityElement, 200, 1, 0),
            new Selection(Selection.Types.EntityElement, 1, 0, 0), new Selection(Selection.Types.EntityElement, 200, 0, 0) };
        list.Sort();
        Assert.Equal(new[] { 1, 200, 200 }, list.Select(x => x.TopIndex));
        Assert.Equal(0, list[1].MiddleIndex);
    }

    [Fact]
    public void CameraCentresTheNegatedOffsetAndUnProjectInvertsProject()
    {
        var camera = new Camera(new Vector2(800, 600)) { zoom = 8, offset = new Vector2(-10, -5) };
        Assert.Equal(new Vector2(400, 300), camera.Project(new Vector2(10, 5)));
        // Zoom 8 means eight pixels per world unit, and y grows downward on screen: 300 − 8 = 292.
        Assert.Equal(new Vector2(400, 292), camera.Project(new Vector2(10, 6))); // world up, screen up

        camera.rotation = 0.3f;
        Vector2 back = camera.UnProject(camera.Project(new Vector2(12, 7)));
        Assert.Equal(12, back.X, 3);
        Assert.Equal(7, back.Y, 3);
    }

    [Fact]
    public void SelectionHitTests()
    {
        // A 4 × 2 box turned a quarter turn reaches 1 along x and 2 along y. So (0, 1.5) is
        // inside, and (1.5, 0), which would be inside the unturned box, is outside.
        Assert.True(Chunk.PointInside(Vector2.Zero, new Vector2(4, 2), MathHelper.PiOver2, new Vector2(0, 1.5f)));
        Assert.False(Chunk.PointInside(Vector2.Zero, new Vector2(4, 2), MathHelper.PiOver2, new Vector2(1.5f, 0)));

        var l = Polygon(0, 0, 2, 0, 2, 1, 1, 1, 1, 2, 0, 2);
        Assert.True(l.PointInside(new Vector2(0.5f, 1.5f)));
        // (1.5, 1.5) falls in the notch cut out of the 2 × 2 square.
        Assert.False(l.PointInside(new Vector2(1.5f, 1.5f)));

        var circle = new Circle { Position = new Vector2(1, 1), Radius = 2 };
        Assert.True(circle.PointInside(new Vector2(3, 1)));
        // (3, 1) lies exactly at radius 2 and counts as inside; (3, 1.1) is √4.01 away and does
        // not.
        Assert.False(circle.PointInside(new Vector2(3, 1.1f)));
    }
}
