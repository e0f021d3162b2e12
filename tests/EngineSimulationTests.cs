/*
 * Builds maps in code from entity records, components, joints and script nodes, then serializes
 * them with the XNA IntermediateSerializer into a temporary folder per test. Each test starts a
 * Simulation over that folder, imports the map and steps Update at 1/60 s, asserting on the
 * imported copies. Import creates new objects, so L finds the live element at the same index as
 * the original in src, and the save order must not change. W and R wire output and reference
 * terminals before saving, Fire pushes a payload into a live node's input, and Sink counts what
 * arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;
using Box2D.XNA;
using ContentManifestExtensions;
using DraveTo;
using DraveTo.Scripts;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Framework;
using Microsoft.Build.Logging;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using Microsoft.Xna.Framework.Graphics;
using Ralrarex.Animation;
using Ralrarex.Data;
using Ralrarex.Renderer;
using Ralrarex.Math;
using Xunit;
using Filter = DraveTo.Scripts.Filter;
using Timer = DraveTo.Scripts.Timer;

// Counts what reaches it.
public class Sink : ScriptNode
{
    public int N;
    public ScriptPayload Last;
    /// <summary>
    /// AddInput gives the node input 0, which is the terminal W wires to.
    /// </summary>
    public Sink() { AddInput("In"); }
    public override void FireTerminal(int InputID, ScriptPayload Payload) { N++; Last = Payload; }
}

// Maps built in code and saved as the editor saves them, run in a Simulation started as the game's
// loading thread starts one.
public class EngineSimulationTests : IDisposable
{
    /// <summary>
    /// Fixed bytes written wherever a test needs a texture file to exist on disk.
    /// </summary>
    static readonly byte[] Png = { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 4, 0, 0, 0, 2 };
    readonly string dir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The elements in saved order, which L uses to look up live copies by index.
    /// </summary>
    MapElement[] src;
    /// <summary>
    /// Filled by ImportMap through its out parameter.
    /// </summary>
    MapData live;
    Simulation sim;

    public EngineSimulationTests() { Directory.CreateDirectory(dir); }
    string P(string name) { return Path.Combine(dir, name); }
    public void Dispose() { Directory.Delete(dir, true); }

    /// <summary>
    /// Writes the asset as XNA intermediate XML, whatever the file's extension.
    /// </summary>
    static void Save<T>(string file, T asset) { using (var w = XmlWriter.Create(file)) IntermediateSerializer.Serialize(w, asset, null); }

    internal static void SaveMap(string file, params MapElement[] elements)
    {
        // PreProcess runs before serialization, as it does on an editor save.
        var map = new MapData(); map.Elements.AddRange(elements); map.PreProcess();
        Save(file, map);
    }

    /// <summary>
    /// Shared start-up: an 800 × 600 view at zoom 8 and the actor module added, then the simulation
    /// is ended and begun again.
    /// </summary>
    static Simulation Start(string root, string episode = "")
    {
        var s = new Simulation(null, new Settings { ContentDirectory = root, Episode = episode });
        s.CameraModule.Init(new Vector2(800, 600), 8);
        s.AddModule(new ActorModule());
        s.EndSimulation(); s.BeginSimulation();
        return s;
    }

    // Base map "m", then one Update.
    void Run(params MapElement[] elements)
    {
        // Assigning src inside the call keeps L's indices in step with the saved order.
        SaveMap(P("m.xnb"), src = elements);
        sim = Start(dir);
        Assert.True(Import("m"));
        // One Update after import, so each test begins with the map's entities already in the
        // simulation.
        Step();
    }

    bool Import(string map) { return sim.ImportMap(out live, map, Vector2.Zero, true, sim.DefaultElementHandler); }
    void Step(int n = 1) { for (int i = 0; i < n; i++) sim.Update(1 / 60f); }
    /// <summary>
    /// Array.IndexOf finds the original in src, and the live element at that index is returned with
    /// as, so a type mismatch yields null.
    /// </summary>
    T L<T>(T original) where T : class { return live.Elements[Array.IndexOf(src, original)] as T; }
    void Fire(ScriptNode n, int input = 0, EntityRecord sender = null)
    {
        // With no sender the payload is empty; otherwise it carries the live copy of the sender.
        L(n).InputTerminals[input].Fire(sender == null ? new ScriptPayload() : ScriptPayload.CreatePayload(L(sender)), -1);
    }
    /// <summary>
    /// Always targets input 0 of the receiving node.
    /// </summary>
    internal static void W(ScriptNode from, int output, ScriptNode to) { from.OutputTerminals[output].Target = to.InputTerminals[0]; }
    static T R<T>(T node, params ReferenceTarget[] targets) where T : ScriptNode
    {
        // Targets fill the reference terminals in order, the first into terminal 0.
        for (int i = 0; i < targets.Length; i++) node.ReferenceTerminals[i].Target = targets[i];
        return node;
    }
    static Sink[] Sinks(int n) { return Enumerable.Range(0, n).Select(i => new Sink()).ToArray(); }

    static EntityRecord E(float x, float y, params EntityElement[] parts)
    {
        var e = new EntityRecord { Position = new Vector2(x, y) };
        e.AttachedElements.AddRange(parts);
        return e;
    }

    /// <summary>
    /// A w × h physics polygon centred on the entity, with corners at ±w/2, ±h/2. The default 2 × 2
    /// box spans −1..1 each way.
    /// </summary>
    internal static EntityRecord Box(float x, float y, BodyType type = BodyType.Static, PolygonPhysicsType kind = PolygonPhysicsType.Normal, float w = 2, float h = 2)
    {
        var poly = new EditorPolygon { Type = EditorPolygon.Types.Physics };
        foreach (var v in new[] { new Vector2(-w, -h), new Vector2(w, -h), new Vector2(w, h), new Vector2(-w, h) }) poly.Add(v / 2);
        return E(x, y, poly, new PolygonPhysics { Type = type, PhysicsType = kind });
    }

    [Fact]
    public void EpisodeFromContentBuildImportsRunsAndDraws()
    {
        string proj = P("Demo.contentproj");
        File.WriteAllText(P("Demo.manifest"), "");
        File.WriteAllBytes(P("crate.png"), Png);
        Save(P("Demo.xml"), new Episode { Name = "Demo", StartMap = "Start" });
        EntityRecord wheel = E(0, 12, new PolygonPhysics()), crate = E(3, 10, new Chunk { Texture = "crate" }, new PolygonPhysics());
        var hinge = new Ralrarex.Data.Dynamics.RevoluteJoint();
        hinge.Anchors[0].Target = crate; hinge.Anchors[1].Target = wheel; hinge.Anchors[1].Position = wheel.Position;
        var hide = R(new Hide(), wheel);
        W(crate, 0, hide);
        SaveMap(P("Start.xml"), wheel, crate, hinge, hide);
        // Each item string is split on spaces into file, asset name, importer and processor for
        // its Compile element.
        File.WriteAllText(proj, "<Project xmlns='http://schemas.microsoft.com/developer/msbuild/2003'><PropertyGroup><OutputPath>out</OutputPath>"
            + "<ContentRootDirectory>Demo</ContentRootDirectory></PropertyGroup><ItemGroup><Reference Include='DraveTo' /><Reference Include='ContentManifestExtensions' />"
            + string.Concat(new[] { "Demo.manifest Manifest ManifestImporter ManifestProcessor", "Demo.xml Demo XmlImporter PassThroughProcessor",
                "Start.xml Start XmlImporter MapProcessor", "crate.png crate TextureImporter TextureProcessor" }.Select(i => string.Format(
                "<Compile Include='{0}'><Name>{1}</Name><Importer>{2}</Importer><Processor>{3}</Processor></Compile>", i.Split(' ')))) + "</ItemGroup></Project>");
        var project = new Project(XmlReader.Create(proj));
        project.FullPath = proj;
        // The logger writes build output to the console and ignores colour calls.
        Assert.True(project.Build(new ConsoleLogger(LoggerVerbosity.Normal, Console.Write, c => { }, () => { })));

        sim = Start(P("out"), "Demo");      // out/Demo/Demo.xnb, out/Demo/Manifest.xnb
        Assert.Contains(sim.LoadedEpisode.Manifest.Entries, e => e.Name == "Start" && e.Type == ContentType.Map);
        Assert.True(Import(sim.LoadedEpisode.StartMap));
        Step();
        // Only the wheel and the crate become entities, not the hinge or the Hide node.
        // Entities[0] is the wheel and Entities[1] the crate.
        Assert.Equal(2, sim.Entities.Count);
        Assert.True(sim.Entities[0].Hidden);                // the crate's OnSpawned -> Hide the wheel
        // The hinge, the third saved element, gets a physics joint.
        Assert.NotNull(Dynamic.GetJoint(live.Elements[2] as Dynamic));
        Step(10);
        Assert.True(sim.Entities[1].Position.Y < 10);       // the crate falls

        // An unknown texture name yields null rather than an exception.
        Assert.Null(sim.EpisodeContent.GetTexture("missing"));
        var rc = new RenderContext(new GraphicsDevice()) { Renderer = new Renderer(new GraphicsDevice(), sim.EpisodeContent) };
        rc.Renderer.BeginScene(sim.CameraModule.Camera);
        sim.Draw(rc);
        rc.Renderer.EndScene();
        Assert.Equal(Matrix.Identity, rc.TopMatrix);    // pushes and pops paired
    }

    [Fact]
    public void FlowNodesRelayOnceThrottleToggleFilterAndSwitch()
    {
        var e = E(0, 0);
        var relay = new Relay(); var once = new Once(); var every = new OnlyOnceEvery(); var delay = new Delay();
        var toggle = new Toggle(); var filter = R(new Filter(), e);
        var s = Sinks(6);
        var off = R(new Disable(), s[5]); var on = R(new Enable(), s[5]);
        W(relay, 0, once); W(relay, 1, every); W(relay, 2, delay); W(relay, 3, toggle);
        W(once, 0, s[0]); W(every, 0, s[1]); W(delay, 0, s[2]); W(toggle, 0, s[3]); W(toggle, 1, s[4]); W(filter, 0, s[5]);
        Run(new ScriptNode[] { e, relay, once, every, delay, toggle, filter, off, on }.Concat(s).ToArray());

        Fire(relay); Fire(relay);               // throttles: one per Ticks + 1
        Step(2); Fire(relay); Fire(relay);
        Fire(toggle, 1); Fire(relay);           // off: IfOff
        Fire(filter, 0, e); Fire(filter);       // only from the referenced entity
        Fire(off); Fire(filter, 0, e);          // a disabled node gets nothing
        Fire(on); Fire(filter, 0, e);
        // The relay fires five times. Once passes 1. OnlyOnceEvery passes the first fire of each
        // pair, for 2. Delay delivers only the two fires made before Step(2), since no Update
        // follows the rest, for 2. Toggle sends four fires to IfOn, then after input 1 sends the
        // fifth to IfOff, for 4 and 1. Filter passes the first payload from e, drops the
        // senderless one and the one that arrives while the sink is disabled, then passes the
        // last, for 2.
        Assert.Equal(new[] { 1, 2, 2, 4, 1, 2 }, s.Select(x => L(x).N));
    }

    [Fact]
    public void VisibilityTextureAndCameraNodes()
    {
        // Only texture u is written to disk; a and t are not.
        File.WriteAllBytes(P("u.xnb"), Png);
        var chunk = new Chunk { Texture = "a" };
        EntityRecord e = E(0, 0, chunk), cam = E(20, 30);
        // The camera is expected to end at the negated angle, −0.5, and at an offset equal to the
        // negated position.
        cam.Angle = 0.5f;
        Hide hide = R(new Hide(), e); Show show = R(new Show(), e); var flip = R(new ToggleVisibility(), e);
        var set = R(new ChangeTexture { Texture = "t" }, chunk);
        var within = R(new ChangeTextureWithinEntity { Texture = "t", ChangeTo = "u" }, e);
        var focus = R(new Antioch.Base.SetCamera(), cam); var zoom = new Antioch.Base.ZoomCamera { Zoom = 4 };
        Run(e, cam, hide, show, flip, set, within, focus, zoom);

        Fire(hide); Assert.True(L(e).Hidden);
        Fire(flip); Assert.False(L(e).Hidden);
        Fire(flip); Fire(show); Assert.False(L(e).Hidden);
        Fire(set); Assert.Equal("t", L(e).GetComponent<Chunk>().Texture);
        Fire(within); Assert.Equal("u", L(e).GetComponent<Chunk>().Texture);
        Fire(focus); Fire(zoom); Step(100);     // the camera eases to its focus
        var camera = sim.CameraModule.Camera;
        Assert.Equal(-30, camera.offset.Y, 1);
        // Compared through Angle.Delta rather than directly, so angle wrap-around does not affect
        // the check.
        Assert.Equal(0, Angle.Delta(camera.rotation, -0.5f), 2);
        Assert.Equal(4, camera.zoom, 2);
    }

    [Fact]
    public void PhysicsNodesMovePushAndSetGravity()
    {
        EntityRecord e = Box(0, 0, BodyType.Dynamic), walker = E(0, 0);
        // R(a, b) links waypoint a to b, which gives the walker its path of a, then b.
        var a = new Waypoint { Position = new Vector2(1, 0) }; var b = new Waypoint { Position = new Vector2(1, 5) }; R(a, b);
        var tele = R(new TeleportEntity(), e, b); var move = R(new MoveEntity { Speed = 120 }, walker, a);
        var s = Sinks(2); W(move, 0, s[0]); W(move, 1, s[1]);
        var push = R(new Push { Direction = new Vector2(4, 0) }, e);
        var set = new SetGravity { Gravity = new Vector2(2, 0), GravityForce = 10 };
        var pull = new CircularGravity { Position = new Vector2(1, 9), GravityForce = 5 };
        Run(e, walker, a, b, tele, move, s[0], s[1], push, set, pull);
        Body body = L(e).GetComponent<Physics>().PhysicsBody;

        Fire(tele); Assert.Equal(b.Position, body.Position);
        Fire(push); Assert.True(body.GetLinearVelocity().X > 0);
        // The direction is scaled to the force: (2, 0) normalised times 10 is (10, 0).
        Fire(set, 0, e); Assert.Equal(new Vector2(10, 0), body.Gravity);
        // After the teleport the body sits at b (1, 5). Its pull toward (1, 9) is (0, 4), which
        // normalised times 5 is (0, 5).
        Fire(pull, 0, e); Assert.Equal(new Vector2(0, 5), body.Gravity);
        Fire(move); Step(10);                   // to a, then b
        Assert.Equal(b.Position, L(walker).Position);
        // Outputs 0 and 1 of MoveEntity each fire exactly once over the whole path.
        Assert.Equal(new[] { 1, 1 }, s.Select(x => L(x).N));
    }

    [Fact]
    public void ImportTemplatedImportAndRecycle()
    {
        SaveMap(P("part.xnb"), E(1, 1));
        SaveMap(P("nodes.xnb"), new Relay());
        var import = new Import { MapName = "part", Position = new Vector2(5, 5) };
        var spawn = new TemplatedImport { TemplateName = "part" }; var recycle = new Recycle();
        TemplatedImport none = new TemplatedImport { TemplateName = "nodes" }, missing = new TemplatedImport { TemplateName = "nowhere" };
        Run(import, spawn, recycle, none, missing);

        Fire(none); Fire(missing);              // no entity to copy: nothing
        Fire(import); Fire(spawn); Fire(spawn); Step();
        // Import offsets the part's entity from (1, 1) by (5, 5) to (6, 6), while TemplatedImport
        // keeps (1, 1) both times.
        Assert.Equal(new[] { new Vector2(6, 6), new Vector2(1, 1), new Vector2(1, 1) }, sim.Entities.Select(x => x.Position));
        EntityRecord copy = sim.Entities[1];
        // Fired directly with the copy as sender, because the copy is not a saved element that L
        // could find.
        L(recycle).InputTerminals[0].Fire(ScriptPayload.CreatePayload(copy), -1); Step();
        Assert.Equal(2, sim.Entities.Count);
        Fire(spawn); Step();                    // the pooled copy comes back
        // Recycling pools the copy instead of discarding it: the next spawn returns the same
        // object, appended at index 2.
        Assert.Same(copy, sim.Entities[2]);
    }

    [Fact]
    public void FirstMapRunsBeforeAnyEndRayCastsPassRejectedFixturesAndMotorsStayOff()
    {
        EntityRecord far = Box(3, 0), near = Box(-3, 0, kind: PolygonPhysicsType.Sensor);
        var slide = new Ralrarex.Data.Dynamics.PrismaticJoint();
        slide.Anchors[0].Target = far; slide.Anchors[1].Target = near;
        SaveMap(P("m.xnb"), src = new MapElement[] { far, near, slide });
        // Built by hand rather than with Start, so there is no actor module and no EndSimulation
        // before BeginSimulation.
        sim = new Simulation(null, new Settings { ContentDirectory = dir });     // begun, never ended
        sim.CameraModule.Init(new Vector2(800, 600), 8);
        sim.BeginSimulation();
        Assert.True(Import("m"));
        Step();

        // The filter accepts only far's fixtures. far spans x 2..4, so the ray from x −10 first
        // meets it at x 2.
        var ray = sim.GetModule<PhysicsModule>().RayCast(new Vector2(-10, 0), new Vector2(10, 0), p => p.Me == L(far));
        Assert.Equal(new Vector2(2, 0), ray.Point);     // through the nearer sensor
        // After import, the prismatic joint's definition has its motor disabled.
        Assert.False(((PrismaticJointDef)L(slide).GetJointDef()).enableMotor);
    }

    [Fact]
    public void PolygonContactsReachOnContactOutputs()
    {
        // The box lands; the sensors at x = 1.2 overlap it, the one at 0 its centre.
        EntityRecord ground = Box(0, 0, w: 20), box = Box(0, 2, BodyType.Dynamic),
            side = Box(1.2f, 2.5f, kind: PolygonPhysicsType.Sensor, w: 1, h: 1),
            edge = Box(1.2f, 2.5f, kind: PolygonPhysicsType.CenterSensor, w: 1, h: 1),
            centre = Box(0, 2.5f, kind: PolygonPhysicsType.CenterSensor, w: 1);
        // The ground spans y −1..1, and the box spans x −1..1, y 1..3 with its centre at (0, 2).
        // side and edge span x 0.7..1.7, y 2..3, so they overlap the box but not its centre.
        // centre spans x −0.5..0.5, y 1.5..3.5 and holds the box's centre.
        var s = Sinks(4);
        W(box.GetComponent<Physics>(), 0, s[0]); W(side.GetComponent<Physics>(), 0, s[1]);
        W(edge.GetComponent<Physics>(), 0, s[2]); W(centre.GetComponent<Physics>(), 0, s[3]);
        Run(new MapElement[] { ground, box, side, edge, centre }.Concat(s).ToArray());
        Step(20);

        // The cap at 20 turns the check into "at least once in each of the 20 steps".
        Assert.Equal(new[] { 20, 20, 0, 20 }, s.Select(x => Math.Min(L(x).N, 20)));     // every step
        // The box's contact output names the ground as sender, and the centre sensor names the
        // box.
        Assert.Equal(L(ground), L(s[0]).Last.SenderRef);
        Assert.Equal(L(box), L(s[3]).Last.SenderRef);
    }

    [Fact]
    public void ActorStandsRunsAnimatesAndIsCrushed()
    {
        File.WriteAllBytes(P("t.xnb"), Png);
        Save(P("anim.xnb"), new AnimationSetData { Animations = new Dictionary<string, AnimationData> {
            { "Run", new AnimationData { Rate = 60, Frames = new List<string> { "t", "t" } } } } });
        var physics = new ActorPhysics { Dimensions = new Vector2(1, 2) };
        // The 1 × 2 actor starts at y 3 above a 20-wide ground whose top is at y 1; the 1 × 1 load
        // waits at x 5.
        EntityRecord actor = E(0, 3, physics, new ActorController(), new AnimatedSprite { Animation = "anim" }), load = Box(5, 2, BodyType.Dynamic, w: 1, h: 1);
        var crushed = new Sink(); W(physics, 1, crushed);
        Run(actor, Box(0, 0, w: 20), load, crushed);
        var p = L(actor).GetComponent<ActorPhysics>(); var c = L(actor).GetComponent<ActorController>();
        // Nothing has landed after the single Update in Run.
        Assert.False(p.IsOnGround);

        Step(30);
        Assert.True(p.IsOnGround); Assert.Equal(0, p.TimeSinceOnGround); Assert.Equal(new Vector2(0, 1), p.GroundNormal);
        Assert.Equal(ActorController.State.Stand, c.currentState);
        // The input is set again before each Update. After two updates with input 1 the controller
        // is running and facing right.
        c.XInputThisUpdate = 1; Step(); c.XInputThisUpdate = 1; Step();
        Assert.Equal(ActorController.State.Run, c.currentState); Assert.Equal(Facings.Right, L(actor).Facing);
        // The animation player is a private field, so it is read by reflection.
        var player = (AnimationPlayer)typeof(AnimatedSprite).GetField("AnimationPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(L(actor).GetComponent<AnimatedSprite>());
        Assert.Equal(1, player.GetFrame());     // "Run" advanced by the animation module
        Assert.Equal(0, L(crushed).N);

        // Placing the load 1.5 above the actor's body centre rests it on the actor's head; output
        // 1 of ActorPhysics reports the crush.
        L(load).GetComponent<Physics>().PhysicsBody.Position = p.PhysicsBody.Position + new Vector2(0, 1.5f);
        Step(5);                                // a load on its head crushes it
        Assert.True(L(crushed).N > 0);
    }

    [Fact]
    public void DelaysCountTicksAcrossThreadsAndSkipMissingNodes()
    {
        // With Ticks 2, nothing reaches the sink on the first two Updates after the fire, and it
        // arrives on the third.
        var timer = new Timer { Ticks = 2 }; var sink = new Sink(); W(timer, 0, sink);
        Run(timer, sink);
        var scripts = sim.GetModule<ScriptModule>();
        Fire(timer);
        Step(2); Assert.Equal(0, L(sink).N);
        Step(); Assert.Equal(1, L(sink).N);
        // Queues a delay-0 fire from another thread; the module delivers it on the next Update on
        // the test thread.
        var t = new Thread(() => scripts.FireTerminal(L(sink).InputTerminals[0], new ScriptPayload(), 0));
        t.Start(); t.Join();
        // A terminal whose node is null is skipped rather than breaking the Update, as the count
        // of 2 shows.
        scripts.FireTerminal(new InputTerminal { Me = null }, new ScriptPayload(), 0);
        Step(); Assert.Equal(2, L(sink).N);     // delay 0: the next Update
    }

    [Fact]
    public void MissingMapAndEpisodeFailAsTheCodeSays()
    {
        sim = Start(dir);
        // An unknown map makes ImportMap return false.
        Assert.False(Import("nowhere"));
        // Naming an episode whose content is not in the folder makes Start throw
        // EpisodeNotFoundException.
        Assert.Throws<EpisodeNotFoundException>(() => Start(dir, "Demo"));
    }
}
