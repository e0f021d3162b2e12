/*
 * Turns an entity's attached editor elements into one Box2D body with physical fixtures.
 * _Initialize builds the body from the entity's position and the inherited physics settings, then
 * walks the attached elements. A polygon becomes a loop or several convex polygons, a circle a
 * loop or a circle shape, a spline a chain of edges sampled along a quadratic Bezier curve, and a
 * line a single edge. Elements whose type settings leave out physics are skipped. The inherited
 * initialization runs last, after the fixtures are created.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Box2D.XNA;
using System.ComponentModel;

using Ralrarex.Data;

namespace DraveTo
{
    [Component()]
    [Category("Physics")]
    public class PolygonPhysics : Physics
    {
        public PolygonPhysicsType PhysicsType { get; set; }
        public Box2D.XNA.BodyType Type { get; set; }
        public float Density { get; set; }

        public PolygonPhysics()
        {
            PhysicsType = PolygonPhysicsType.Normal;
            Type = Box2D.XNA.BodyType.Dynamic;
            Density = 1.0f;
        }

        public override void _Initialize(Microsoft.Xna.Framework.Content.ContentManager Content)
        {
            // When there are no attached elements or no physics module, no body is created and
            // base._Initialize is skipped as well.
            if (Me.AttachedElements == null)
                return;

            PhysicsModule module = Me.Sim.GetModule<PhysicsModule>();

            if (module == null)
                return;

            BodyDef _bodyDef = new BodyDef();
            _bodyDef.position = Me.Position;
            _bodyDef.type = this.Type;
            _bodyDef.bullet = IsBullet;
            _bodyDef.allowSleep = AllowSleep;
            _bodyDef.linearDamping = LinearDamping;

            _physicsBody = module.PhysicsSimulator.CreateBody(_bodyDef);
            _physicsBody.SetUserData(this);
            _physicsBody.Gravity = AffectedByGravity ? Gravity : Vector2.Zero;

            // One FixtureDef is shared by every fixture and only its shape changes per element, so
            // density, friction, sensor flag and collision group apply to all of them.
            FixtureDef _fixture = new FixtureDef();
            _fixture.density = Density;

            // Any PhysicsType other than Normal turns every fixture into a sensor.
            if (PhysicsType == PolygonPhysicsType.Normal)
                _fixture.isSensor = false;
            else
                _fixture.isSensor = true;

            // The cast narrows CollisionGroup to a 16-bit value, and values outside -32768..32767
            // wrap around.
            _fixture.filter.groupIndex = (short)CollisionGroup;
            _fixture.friction = Friction;

            // Each kind of shape has one instance that is reused for every element, and its fields
            // are overwritten before each use.
            PolygonShape _polygonShape = new PolygonShape();
            LoopShape _loopShape = new LoopShape();
            CircleShape _circleShape = new CircleShape();
            EdgeShape _edgeShape = new EdgeShape();

            foreach (EntityElement el in Me.AttachedElements)
            {
                _fixture.shape = null;

                // Each relevant element either sets up the _fixture.shape property for the
                // CreateFixture call below or creates its fixtures on the _physicsBody itself

                EditorPolygon poly = el as EditorPolygon;
                if (poly != null)
                {
                    // A continue here skips every later check for this element, including the
                    // shared CreateFixture at the end of the loop.
                    if (poly.Type != EditorPolygon.Types.Physics && poly.Type != EditorPolygon.Types.Both)
                        continue;

                    // A loop keeps the polygon's whole outline as a single chain. An open polygon
                    // is instead filled in from its convex pieces.
                    if (poly.IsLoop == true)
                    {
                        _loopShape._vertices = poly.GetRuntimePolygon().ToArray();
                        _loopShape._count = _loopShape._vertices.Length;

                        _fixture.shape = _loopShape;
                    }
                    else if (poly.IsLoop == false)
                    {
                        // Each convex piece gets its own fixture at once, so the shape is null
                        // again when the shared CreateFixture is reached. If there are no convex
                        // pieces, the polygon adds nothing.
                        if (poly.DecomposedRuntimePolygons != null)
                        {
                            // Convex polygons
                            foreach (RuntimePolygon p in poly.DecomposedRuntimePolygons)
                            {
                                _polygonShape.Set(p.ToArray(), p.Count);

                                _fixture.shape = _polygonShape;
                                PhysicsBody.CreateFixture(_fixture);
                                _fixture.shape = null;
                            }
                        }
                    }
                }

                Circle circle = el as Circle;
                if (circle != null)
                {
                    if (circle.Type != Circle.Types.Physics && circle.Type != Circle.Types.Both)
                        continue;
                    // A circle can be treated as a loop through its vertices instead of as a solid
                    // circle shape.
                    if (circle.TreatAsSegmentLoop == true)
                    {
                        _loopShape._vertices = circle.GetVerticies();
                        _loopShape._count = _loopShape._vertices.Length;
                        _fixture.shape = _loopShape;
                    }
                    else
                    {
                        // The circle's Position becomes the shape's centre relative to the body.
                        _circleShape._radius = circle.Radius;
                        _circleShape._p = circle.Position;
                        _fixture.shape = _circleShape;
                    }
                }

                Spline spline = el as Spline;
                if (spline != null)
                {
                    // Spline types are bit flags, so any value that includes the Physics bit
                    // qualifies.
                    if ((spline.Type & Spline.Types.Physics) != Spline.Types.Physics)
                        continue;

                    // Segments edges need Segments + 1 sample points, and only the first three
                    // control points are used, as a quadratic curve. With Segments = 4, t takes
                    // the values 0, 0.25, 0.5, 0.75 and 1.
                    Vector2[] p = new Vector2[spline.Segments + 1];

                    float delta = 1.0f / spline.Segments;
                    float t = 0.0f;
                    for (int n = 0; n <= spline.Segments; n++)
                    {
                        p[n] = Bezier.Point(spline[0].Position, spline[1].Position, spline[2].Position, t);
                        t += delta;
                    }

                    // Edge n joins p[n-1] to p[n], and the neighbouring points, where they exist,
                    // become Box2D ghost vertices so contacts pass smoothly over the joints. With
                    // Segments = 3, edge 1 has only vertex3 = p[2], edge 2 has p[0] and p[3], and
                    // edge 3 has only vertex0 = p[1].
                    for (int n = 1; n <= spline.Segments; n++)
                    {
                        if (n >= 2)
                        {
                            _edgeShape._vertex0 = p[n - 2];
                            _edgeShape._hasVertex0 = true;
                        }
                        else
                        {
                            _edgeShape._hasVertex0 = false;
                        }

                        if (n < spline.Segments)
                        {
                            _edgeShape._vertex3 = p[n + 1];
                            _edgeShape._hasVertex3 = true;
                        }
                        else
                        {
                            _edgeShape._hasVertex3 = false;
                        }

                        _edgeShape._vertex1 = p[n - 1];
                        _edgeShape._vertex2 = p[n];

                        _fixture.shape = _edgeShape;
                        _physicsBody.CreateFixture(_fixture);
                        // Clearing the shape stops the shared CreateFixture below from adding the
                        // last edge a second time.
                        _fixture.shape = null;
                    }
                }

                Line line = el as Line;
                if (line != null)
                {
                    if ((line.Type & Line.Types.Physics) != Line.Types.Physics)
                        continue;

                    // A line has no neighbours, so both ghost vertices are turned off. These flags
                    // may still be set from a spline handled earlier in the loop.
                    _edgeShape._hasVertex0 = false;
                    _edgeShape._hasVertex3 = false;
                    _edgeShape._vertex1 = line[0].Position;
                    _edgeShape._vertex2 = line[1].Position;

                    _fixture.shape = _edgeShape;
                }

                // Only loops, circles and lines reach this point with a shape. Polygons with
                // convex pieces and splines have already created their fixtures and left the shape
                // null.
                if (_fixture.shape != null)
                {
                    _physicsBody.CreateFixture(_fixture);
                }
            }

            base._Initialize(Content);
        }
    }
}
