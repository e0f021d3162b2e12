/*
 * Drives the whole game through scripted frames and checks what the player, entities, scripts and
 * save file end up doing. Most tests start a Game on one shared content output built from the
 * sample episode folder; Play instead builds a fresh episode with extra maps, a floor and a spawn
 * point, and moves the game into Map0. Run feeds each step's keys to Game.Frame and appends the
 * player controller's current state name to the per-instance states list, so tests can assert on
 * the state history. Every Game a test starts uses the same per-test save path, and Dispose
 * deletes that file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Antioch;
using Antioch.Base;
using Box2D.XNA;
using DraveTo;
using DraveTo.Scripts;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Framework;
using Microsoft.Build.Logging;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Ralrarex.Data;
using Xunit;

// The game as Antioch/Program.cs starts it, on the sample episode (Antioch/Content) built once by
// the content-build host. Keys are scripted as "frames:keys" steps, e.g. "30:Left+Space".
public class GameTests : IDisposable
{
    /// <summary>
    /// Static and lazy, so the sample episode is built at most once per process, on the first
    /// Start, and every test calling Start reads the same output folder.
    /// </summary>
    static readonly Lazy<string> Built = new Lazy<string>(() => Build());

    // The sample episode with maps Map0, Map1, ... saved as the editor saves them and built with MapProcessor.
    static string Build(params MapElement[][] maps)
    {
        // The content folder is found two directory levels above the test binaries' base directory
        // and resolved to a full path.
        string source = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "Antioch", "Content"));
        // Each call gets a new folder named with a dash-free GUID, so builds from different tests
        // never share files.
        string dir = Path.Combine(Path.GetTempPath(), "antioch-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // Only the folder's top-level files are copied; subfolders are not walked.
        foreach (string file in Directory.GetFiles(source))
            File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
        string proj = Path.Combine(dir, "Antioch.contentproj"), text = File.ReadAllText(proj);
        for (int i = 0; i < maps.Length; i++)
        {
            EngineSimulationTests.SaveMap(Path.Combine(dir, "Map" + i + ".xml"), maps[i]);
            // Each map item goes in just before the last closing ItemGroup tag, for example i = 0
            // adds Map0.xml named Map0 with XmlImporter and MapProcessor. If the project has no
            // ItemGroup, LastIndexOf returns -1 and Insert throws.
            text = text.Insert(text.LastIndexOf("</ItemGroup>"), string.Format("<Compile Include='Map{0}.xml'><Name>Map{0}</Name><Importer>XmlImporter</Importer><Processor>MapProcessor</Processor></Compile>", i));
        }
        File.WriteAllText(proj, text);
        // A project read from an XmlReader has no path of its own, so FullPath is set next to let
        // relative item paths resolve inside the temp folder.
        var project = new Project(XmlReader.Create(proj));
        project.FullPath = proj;
        // The output goes to dir/out, which is what the method returns.
        project.SetProperty("OutputPath", Path.Combine(dir, "out"));
        // The logger drops all text, so a failed build shows only as this assertion failing.
        Assert.True(project.Build(new ConsoleLogger(LoggerVerbosity.Normal, s => { }, c => { }, () => { })));
        return Path.Combine(dir, "out");
    }

    /// <summary>
    /// Unique per test instance, so games started in one test never see another test's save.
    /// </summary>
    readonly string save = Path.Combine(Path.GetTempPath(), "antioch-save-" + Guid.NewGuid().ToString("N") + ".xml");
    /// <summary>
    /// Gets one entry per frame from Run; an entry is null when there is no player, no state
    /// machine or no current state.
    /// </summary>
    readonly List<string> states = new List<string>();

    public void Dispose()
    {
        if (File.Exists(save)) File.Delete(save);
    }

    /// <summary>
    /// All games a test starts share the save path, which lets a second Start resume what the first
    /// one saved.
    /// </summary>
    Game Start() { return new Game(Built.Value, "Antioch", save); }

    // Plays Map0 from its SpawnPlayer (0, 2.1), over a floor polygon from x -40 to 60 whose top is y 0.
    Game Play(params MapElement[][] maps)
    {
        // Centred at (10, -1) and 100 by 2, so it spans x 10 ± 50 and y -2 to 0.
        EntityRecord floor = EngineSimulationTests.Box(10, -1, w: 100, h: 2);
        // Assumes the box's first attached element is its polygon; the cast throws otherwise.
        var polygon = (EditorPolygon)floor.AttachedElements[0];
        polygon.Type = EditorPolygon.Types.Both; polygon.Texture = "portraits/guide";
        // Replaces maps[0] in the caller's array with a copy that also holds the floor and the
        // spawn point.
        maps[0] = maps[0].Concat(new MapElement[] { floor, new SpawnPlayer { TemplateName = "Player", EntityName = "Player", Name = "SpawnPlayer", Position = new Vector2(0, 2.1f) } }).ToArray();
        // Builds a new content output on every call instead of using the shared one.
        Game game = new Game(Build(maps), "Antioch", save);
        Run(game, "2:");
        // Only asks for the change; the frames a test runs afterwards let the load finish.
        game.GameState.BeginChangeMap("Map0", "SpawnPlayer");
        return game;
    }

    // Runs the steps; records the player's state each frame.
    void Run(Game game, string steps)
    {
        // Steps are separated by single spaces. An empty key list means idle frames, so "10:" is
        // ten frames with nothing held. A step without a colon, or an empty step from a double
        // space, throws on part[1].
        foreach (string step in steps.Split(' '))
        {
            string[] part = step.Split(':');
            // Key names must match Keys members exactly, or Enum.Parse throws; RemoveEmptyEntries
            // turns an empty key list into no keys.
            Keys[] keys = part[1].Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries).Select(k => (Keys)Enum.Parse(typeof(Keys), k)).ToArray();
            // The same keys are held on every frame of the step, so "1:Space" is a single-frame
            // press. A count of zero runs nothing.
            for (int i = int.Parse(part[0]); i > 0; i--)
            {
                game.Frame(keys);
                states.Add(State(game));
            }
        }
    }

    /// <summary>
    /// Reads the private Machine field of PlayerController and its non-public CurrentState property
    /// through reflection, and returns the state's type name, such as "HangFromLedge". If either
    /// member is renamed, GetField or GetProperty returns null and the next call throws.
    /// </summary>
    static string State(Game game)
    {
        if (game.GameState.Player == null) return null;
        object machine = typeof(PlayerController).GetField("Machine", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(game.GameState.Player.GetComponent<PlayerController>());
        object state = machine == null ? null : machine.GetType().GetProperty("CurrentState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(machine);
        return state == null ? null : state.GetType().Name;
    }

    static Vector2 Player(Game game) { return game.GameState.Player.Position; }
    /// <summary>
    /// First throws if no entity has that name.
    /// </summary>
    static EntityRecord Entity(Game game, string name) { return game.Sim.Entities.First(e => e.Name == name); }
    /// <summary>
    /// Returns the live dictionary, so removing a key here changes the game's own save state.
    /// </summary>
    static Dictionary<string, int> Variables(Game game) { return game.GameState.ActiveSaveState.Variables; }

    /// <summary>
    /// Idle steps of 5 frames let the conversation advance between the single-frame Space presses.
    /// </summary>
    const string Talk = "75:Right 5: 1:Space 5:";                           // to the guide's choice
    const string ToYard = "100:Left 1:Left+Space 30:Left 10: 1:Up 35: 100:Left"; // up the ledge, to the door

    /// <summary>
    /// Writes a save holding the map, the health and one variable set to 7. It must run before
    /// Start so the new game finds it as its previous save; any existing file is overwritten.
    /// </summary>
    void SaveGame(string map, int health, string variable)
    {
        var state = new SaveableState { MapName = map, PlayerHealth = health };
        state.Variables.Add(variable, 7);
        using (var writer = new StreamWriter(save)) new XmlSerializer(typeof(SaveableState)).Serialize(writer, state);
    }

    SaveableState Saved()
    {
        using (var reader = new StreamReader(save)) return (SaveableState)new XmlSerializer(typeof(SaveableState)).Deserialize(reader);
    }

    /// <summary>
    /// Console input and output are swapped for in-memory readers and writers and restored in
    /// finally, even if the entry point throws.
    /// </summary>
    [Fact]
    public void StartCommandRunsTheSampleEpisodeUntilItsInputEnds()
    {
        TextReader oldIn = Console.In;
        TextWriter oldOut = Console.Out;
        var output = new StringWriter();
        // 10 empty lines, then 30 "Right" lines; judging by the asserts, each line becomes one
        // frame.
        Console.SetIn(new StringReader(string.Join("\n", Enumerable.Repeat("", 10).Concat(Enumerable.Repeat("Right", 30))) + "\n"));
        Console.SetOut(output);
        try { Assert.Equal(0, typeof(Game).Assembly.EntryPoint.Invoke(null, new object[] { new[] { Built.Value, "Antioch" } })); }
        finally { Console.SetIn(oldIn); Console.SetOut(oldOut); }

        // Keeps only lines for MainMenu that end in 100; group 1 is the frame, group 2 x, group 3
        // y. The y pattern admits no minus sign.
        var frames = output.ToString().Split('\n').Select(l => Regex.Match(l, @"^(\d+) Running MainMenu (-?[\d.]+),([\d.]+) 100")).Where(m => m.Success).ToList();
        Assert.Equal(40, frames.Count);                                    // one line per input line, then it ends
        // Index 9 is the last of the 10 idle frames.
        Assert.Equal("2.0", frames[9].Groups[3].Value);                    // spawned, standing on the ground
        Assert.True(float.Parse(frames[39].Groups[2].Value) > 1);          // ran right
    }

    [Fact]
    public void PlayerRunsJumpsOntoTheLedgeHangsLooksAwayAndClimbs()
    {
        Game game = Start();
        // After 10 idle frames the player runs left for 70, jumps on the 71st and keeps holding
        // Left in the air until it catches the ledge.
        Run(game, "10: 70:Left 1:Left+Space 30:Left");
        Assert.Equal("HangFromLedge", states.Last());
        Assert.Equal(-18.9f, Player(game).X, 2);                           // hands (-1.1, 4) on the ledge (-20, 10)
        Assert.Equal(6, Player(game).Y, 2);
        Assert.Contains("Run", states); Assert.Contains("Fall", states);
        // Holding the direction away from the wall while hanging switches the state.
        Run(game, "10:Right");
        Assert.Equal("LookAwayFromLedge", states.Last());
        // Up starts the climb; the idle frames that follow let it finish before walking on.
        Run(game, "10: 1:Up 35: 30:Left 20:");
        Assert.Contains("ClimbOntoLedge", states);
        Assert.Equal("Stand", states.Last());
        Assert.Equal(12, Player(game).Y, 1);                               // standing on the block
    }

    [Fact]
    public void PushPullAndSlopeFollowTheStates()
    {
        Game game = Start();
        // After the two extra Space presses the player walks right to the barrel and holds Y to
        // grab it.
        Run(game, Talk + " 1:Space 5: 1:Space 20: 40:Right 10: 10:Y");
        Assert.Equal("Grab", states.Last());
        float barrel = Entity(game, "Barrel").Position.X;
        // Holding Y keeps the grab while Right pushes; Left in the next step pulls.
        Run(game, "15:Y+Right");
        Assert.Equal("Push", states.Last());
        Assert.True(Entity(game, "Barrel").Position.X > barrel + 0.5f);
        Run(game, "20:Y+Left");
        Assert.Equal("Pull", states.Last());
        Assert.True(Entity(game, "Barrel").Position.X < barrel + 1.2f);
        Run(game, "10: 20:Right 1:Right+Space 100:Right 1:Right+Space 15:Right 40:"); // over the barrel, onto the slope
        // Looks at the last 40 states, the final idle step. Distinct keeps first-seen order and
        // Skip(1) drops whatever state the window opened in, so the rest must be Land, then
        // SlopeSlide, then Stand.
        Assert.Equal(new[] { "Land", "SlopeSlide", "Stand" }, states.Skip(states.Count - 40).Distinct().Skip(1)); // steeper than pi/5
        Assert.True(Player(game).X < 25);                                  // slid off
    }

    [Fact]
    public void ConversationShowsLinesWaitsForAAndExitsThroughTheChosenOption()
    {
        Game game = Start();
        Run(game, "75:Right 5:");
        Assert.Equal(new[] { "Welcome to Antioch.", "The gate to the east leads on." }, game.Conversations.SpeechBuffer);
        Run(game, "5: 1:Space 5:");
        Assert.Equal(new[] { "Go on.", "Resume the saved game." }, game.Conversations.Options);
        // Down then Up returns to the first option before Space chooses it.
        Run(game, "1:Down 1: 1:Up 1: 1:Space 5:");                         // the stick moves the choice and back
        Assert.Equal(new[] { "Off you go, then." }, game.Conversations.SpeechBuffer);
        // No variable exists until the exit runs.
        Assert.Empty(Variables(game));
        Run(game, "1:Space 5:");                                           // exit "onward": toggle, test, set
        Assert.Equal(1, Variables(game)["met"]);
        Assert.Equal(1, Variables(game)["greeted"]);
        Run(game, "20:Right");
        Assert.Equal("Run", states.Last());                                // the player has the input again
    }

    [Fact]
    public void AConversationExitStartsAnotherAndACutsceneWaitHandsOnToTheNextWait()
    {
        Game game = Start();
        Run(game, "2:");
        // Two separate nodes for the same conversation, each with the outputs "onward" then
        // "resume", so output 0 is "onward".
        var first = new PlayConversation { Conversation = "guide", Sim = game.Sim }; var second = new PlayConversation { Conversation = "guide", Sim = game.Sim };
        foreach (var node in new[] { first, second }) { node.AddOutput("onward"); node.AddOutput("resume"); }
        EngineSimulationTests.W(first, 0, second);
        // Fires the first node directly, with no map script involved.
        first.FireTerminal(0, new ScriptPayload());
        Run(game, "1:Space 5: 1:Space 5: 1:Space 5:");                     // on, "Go on.", on: exit "onward" starts the second
        Assert.Equal("The gate to the east leads on.", game.Conversations.SpeechBuffer.Last());
        Run(game, "1:Space 5: 1:Space 5: 1:Space 5: 20:Right");
        Assert.Equal("Run", states.Last());

        var begin = new CutsceneBegin { Sim = game.Sim }; var wait = new CutsceneWait { Sim = game.Sim };
        var next = new CutsceneWait { Sim = game.Sim }; var end = new CutsceneEnd { Sim = game.Sim };
        EngineSimulationTests.W(begin, 0, wait); EngineSimulationTests.W(wait, 0, next); EngineSimulationTests.W(next, 0, end);
        begin.FireTerminal(0, new ScriptPayload());
        // One press gets past only the first wait.
        Run(game, "1:Space 5:");
        Assert.True(game.Sim.SupressPhysics);                              // the second wait holds
        Run(game, "1:Space 5: 20:Left");
        Assert.False(game.Sim.SupressPhysics);
        Assert.Equal("Run", states.Last());
    }

    [Fact]
    public void EnteringTheYardAutosavesAndTheNextStartResumesIt()
    {
        Game game = Start();
        Run(game, Talk + " 1:Space 5: 1:Space 20: " + ToYard);
        // The active map name only changes once the change has happened, and the player is then
        // standing at the Yard spawn.
        Assert.Equal("Yard", game.GameState.ActiveSaveState.MapName);      // ChangeMap, then SpawnPlayer there
        Assert.Equal(2, Player(game).Y, 1);
        SaveableState saved = Saved();
        Assert.Equal("Yard", saved.MapName);
        // The autosave carries the variable set in the conversation before the yard.
        Assert.Equal(1, saved.Variables["greeted"]);

        Game next = Start();
        // Started on the same save path, the new game sees the yard save as the previous game but
        // still starts in MainMenu.
        Assert.Equal("Yard", next.GameState.PreviousSavedGame.MapName);
        Run(next, Talk);
        Assert.Equal("MainMenu", next.GameState.ActiveSaveState.MapName);
        // Down selects the second option, "Resume the saved game."
        Run(next, "1:Down 1:Space 5:");                                     // "resume": CanContinue, ContinueGame
        Assert.Equal("Yard", next.GameState.ActiveSaveState.MapName);
        Assert.Equal(1, Variables(next)["greeted"]);
    }

    [Fact]
    public void SpikesHurtTheHealthThatTheSaveKeepsAndDeathReloadsTheChamber()
    {
        // A yard save with full health and a variable k = 7 that no script here touches.
        SaveGame("Yard", 100, "k");
        Game game = Start();
        Run(game, Talk + " 1:Down 1:Space 5:");
        Run(game, "70:Left 1:Space 1:Left+Space 99:Left");                 // past the cutscene, a jump into the spikes
        Assert.Contains("Flinch", states);                                 // OnHurt -> Hurt
        int health = game.GameState.Player.GetComponent<Health>().CurrentHealth;
        Assert.True(health < 100);
        // The save state's health follows the player's current health.
        Assert.Equal(health, game.GameState.ActiveSaveState.PlayerHealth);
        Run(game, "200:");                                                  // OnDeath -> GameOver -> reload
        // The reload puts the player back at x 0 with full health.
        Assert.Equal(0, Player(game).X, 1);
        Assert.Equal(100, game.GameState.Player.GetComponent<Health>().CurrentHealth);

        Run(game, "70:Left 1:Space 1:Left+Space 249:Left");                // through the spikes, out the door
        Assert.Equal("MainMenu", game.GameState.ActiveSaveState.MapName);
        health = game.GameState.Player.GetComponent<Health>().CurrentHealth;
        // The second pass still takes damage but survives to the door.
        Assert.InRange(health, 1, 99);
        SaveableState saved = Saved();
        Assert.Equal(health, saved.PlayerHealth);
        // The variable written by SaveGame survives the later autosave.
        Assert.Equal(7, saved.Variables["k"]);
    }

    [Fact]
    public void YardSignArmsTheCutsceneFreezesTheEnemyTurnsAndFiresAndThePistolHitsIt()
    {
        Game game = Start();
        Run(game, "2:");
        game.GameState.BeginChangeMap("Yard", "SpawnPlayer");
        Run(game, "10:");
        EntityRecord lobster = Entity(game, "Lobster");
        // Read before any input, so this is the facing the yard starts with.
        Assert.Equal(Facings.Right, lobster.Facing);

        // Kept to show later that the sign hands over a different weapon.
        Weapon pistol = game.GameState.Player.GetComponent<PlayerController>().SelectedWeapon;
        Run(game, "45:Left 5:");
        Assert.True(game.Sim.GetModule<ActionIconModule>().IconActive);    // on the sign
        ((EventBasedInput)typeof(Game).GetField("Input", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game)).BindKey((Keys)13, EventBasedInput.Buttons.Y);
        // Y is pressed through its own key binding, not through key 13.
        Run(game, "1:Y");                                                  // Used -> WeaponTest, though Enter (13), also Y, is idle
        Weapon given = game.GameState.Player.GetComponent<PlayerController>().SelectedWeapon;
        Assert.NotSame(pistol, given);
        Run(game, "1:");
        // A frame with no keys held leaves the weapon as it was.
        Assert.Same(given, game.GameState.Player.GetComponent<PlayerController>().SelectedWeapon); // letting go uses nothing

        Run(game, "30:Left");
        Assert.True(game.Sim.SupressPhysics);                              // CutsceneBegin, then CutsceneWait
        Vector2 frozen = Player(game);
        Run(game, "10:Left");
        // With physics suppressed the player does not move however long Left is held.
        Assert.Equal(frozen, Player(game));
        Run(game, "1:Space 10:Left");
        Assert.False(game.Sim.SupressPhysics);                             // A: CutsceneEnd
        Assert.True(Player(game).X < frozen.X);

        Run(game, "200:");
        // Read from the same record captured earlier, so it shows the live entity turning.
        Assert.Equal(Facings.Left, lobster.Facing);                        // turned within 8 of its RightEdge
        Assert.True(game.GameState.Player.GetComponent<Health>().CurrentHealth < 100);
        // Four single-frame X presses with three idle frames between them, then 60 frames for the
        // shots to land.
        Run(game, "10:Right 1:X 3: 1:X 3: 1:X 3: 1:X 60:");
        Assert.True(lobster.GetComponent<Health>().CurrentHealth < 3);
    }

    [Fact]
    public void AMapChangeAskedForWhileAMapImportsIsDropped()
    {
        Game game = Start();
        Run(game, "2:");
        game.GameState.BeginChangeMap("Yard", "SpawnPlayer");
        // Each pass takes the update lock, so the game cannot advance while the state is checked
        // and the request made. While the state is still Loading it asks for MainMenu; the loop
        // ends the first time the lock shows another state. If loading had already ended, no
        // request is made and the asserts hold all the same.
        for (bool loading = true; loading; )                               // a script asks for MainMenu under the update lock
        {
            game.GameState.UpdateLock.WaitOne();
            loading = game.GameState.State == GameStateModule.States.Loading;
            if (loading) game.GameState.BeginChangeMap("MainMenu", "SpawnPlayer");
            // ReleaseMutex must run on the thread that called WaitOne, and it does, since the loop
            // stays on this thread.
            game.GameState.UpdateLock.ReleaseMutex();
        }
        Run(game, "10:");
        Assert.Equal("Yard", game.GameState.ActiveSaveState.MapName);
        // Exactly one Lobster shows the yard was imported once, with nothing from MainMenu on top.
        Assert.Equal(1, game.Sim.Entities.Count(e => e.Name == "Lobster"));
    }

    [Fact]
    public void SaveStateIfComparesAndCreatesMissingVariables()
    {
        Game game = Start();
        Run(game, "2:");
        // Each case is a condition, a value to compare v against, and whether the Then output
        // should fire. With v set to 5: Greater 5 is false, LessThan 6 is true, LessThanEqual 4 is
        // false.
        var cases = new[] {
            Tuple.Create(SaveState_If._Condition.Equal, 5, true), Tuple.Create(SaveState_If._Condition.Greater, 5, false), Tuple.Create(SaveState_If._Condition.GreaterEqual, 5, true),
            Tuple.Create(SaveState_If._Condition.LessThan, 6, true), Tuple.Create(SaveState_If._Condition.LessThanEqual, 4, false), Tuple.Create(SaveState_If._Condition.NotEqual, 5, false) };
        foreach (var c in cases)
        {
            SaveState_If._Condition condition = c.Item1; int value = c.Item2; bool then = c.Item3;
            var test = new SaveState_If { Variable = "v", Condition = condition, Value = value, Sim = game.Sim };
            var set = new SaveState_SetVariable { Variable = "v", Value = 5, Sim = game.Sim };
            var mark = new SaveState_ToggleBoolean { Variable = "then", Sim = game.Sim };
            // Resets v to 5 before each case, since it lives in the shared variables.
            set.FireTerminal(0, new ScriptPayload());
            // Output 0 of the comparison feeds the toggle, so "then" only appears if the condition
            // held.
            test.OutputTerminals[0].Target = mark.InputTerminals[0];
            // Cleared so a key left by an earlier case cannot pass for this one.
            Variables(game).Remove("then");
            test.FireTerminal(0, new ScriptPayload());
            Assert.Equal(then, Variables(game).ContainsKey("then"));
        }
        // Fired with the default condition and value on a variable that does not exist, which must
        // create it as 0.
        new SaveState_If { Variable = "missing", Sim = game.Sim }.FireTerminal(0, new ScriptPayload());
        Assert.Equal(0, Variables(game)["missing"]);
    }

    [Fact]
    public void BulletsHurtOnlyTheirTargetsAndStopAtTheWorld()
    {
        Game game = Start();
        Run(game, "2:");
        game.GameState.BeginChangeMap("Yard", "SpawnPlayer");
        Run(game, "2:");
        var bullets = game.Sim.GetModule<BulletModule>();
        Health lobster = Entity(game, "Lobster").GetComponent<Health>();
        Vector2 at = Entity(game, "Lobster").Position;
        // Starts 10 units left of the lobster heading in +X, with 80 as the third argument; it is
        // aimed at the player, not at enemies.
        bullets.FireBullet(at - new Vector2(10, 0), Vector2.UnitX, 80, BulletModule.BulletTarget.Player);
        Run(game, "20:");
        // The lobster's health here is 3, unchanged.
        Assert.Equal(3, lobster.CurrentHealth);                             // a bullet for the player passes the enemy
        bullets.FireBullet(at - new Vector2(10, 0), Vector2.UnitX, 80, BulletModule.BulletTarget.Enemy);
        Run(game, "20:");
        Assert.Equal(2, lobster.CurrentHealth);
        // With Vulnerable off, the next hit must leave health at 2.
        lobster.Vulnerable = false;
        bullets.FireBullet(at - new Vector2(10, 0), Vector2.UnitX, 80, BulletModule.BulletTarget.Enemy);
        Run(game, "20:");
        Assert.Equal(2, lobster.CurrentHealth);
        // Reads the private bullet list by reflection: every bullet fired has ended by now.
        Assert.Empty((System.Collections.IList)typeof(BulletModule).GetField("ActiveBullets", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bullets));
    }

    [Fact]
    public void PolygonFloorOfABuiltMapHoldsThePlayer()
    {
        Game game = Play(new MapElement[0]);
        Run(game, "90:");
        // Spawned at y 2.1, the player settles on the floor's top at y 0 with its position at y 2.
        Assert.Equal(2, Player(game).Y, 1);
    }

    [Fact]
    public void GravityFieldsOverrideTheMapGravityWhileABodyIsInThem()
    {
        // Each dynamic box sits inside a 10 by 10 sensor centred 2 above it, so the sensors span y
        // 0 to 10.
        EntityRecord up = EngineSimulationTests.Box(0, 3, BodyType.Dynamic), across = EngineSimulationTests.Box(20, 3, BodyType.Dynamic),
            field = EngineSimulationTests.Box(0, 5, kind: PolygonPhysicsType.Sensor, w: 10, h: 10), round = EngineSimulationTests.Box(20, 5, kind: PolygonPhysicsType.Sensor, w: 10, h: 10);
        up.Name = "Up"; across.Name = "Across";
        // One sensor points gravity up; the other pulls toward (24, 3), 4 units right of the box
        // at x 20.
        var set = new SetGravity { Gravity = new Vector2(0, 1), GravityForce = 160 }; var pull = new CircularGravity { Position = new Vector2(24, 3), GravityForce = 160 };
        EngineSimulationTests.W(field.GetComponent<Physics>(), 0, set); EngineSimulationTests.W(round.GetComponent<Physics>(), 0, pull);
        Game game = Play(new MapElement[] { up, across, field, round, set, pull });
        Run(game, "10:");
        Assert.True(Entity(game, "Up").Position.Y > 5);                    // rises
        Assert.InRange(Entity(game, "Across").Position.X, 22, 24);         // pulled toward the node
        Run(game, "50:");
        Assert.True(Entity(game, "Up").Position.Y < 12);                   // above the field, the map's gravity brought it back
    }

    [Fact]
    public void ShotTemplatedWallIsRecycledAndImportedAgainSolidAtTheNodesPlace()
    {
        // Placed in Map1, the wall is offset by the import's (-10, 0) and appears at (-10, 3),
        // spanning x -10.5 to -9.5. The gate sensor sits at x -25.
        EntityRecord wall = EngineSimulationTests.Box(0, 3, w: 1, h: 6), world = new EntityRecord(), gate = EngineSimulationTests.Box(-25, 2, kind: PolygonPhysicsType.Sensor);
        // One hit point, so a single shot kills the wall.
        var health = new Health { MaxHealth = 1, CurrentHealth = 1 }; var recycle = new Recycle(); var once = new Once();
        var import = new TemplatedImport { TemplateName = "Map1", Position = new Vector2(-10, 0) };
        wall.Name = "Wall"; wall.AttachedElements.Add(health);
        EngineSimulationTests.W(health, 0, recycle);                      // OnDeath -> Recycle
        EngineSimulationTests.W(world, 0, import); EngineSimulationTests.W(gate.GetComponent<Physics>(), 0, once); EngineSimulationTests.W(once, 0, import);
        Game game = Play(new MapElement[] { world, import, gate, once }, new MapElement[] { wall, recycle });
        Run(game, "10: 60:Left");
        // The player stops at -8.5, one unit right of the wall's face at -9.5.
        Assert.Equal(-8.5f, Player(game).X, 1);                            // against the wall
        // X fires; running left then crosses where the wall stood and on into the gate sensor at x
        // -25.
        Run(game, "1:X 20: 80:Left");                                      // shot, recycled: gone; the gate imports it again
        Assert.True(Player(game).X < -25);
        Run(game, "10: 80:Right");
        // Imported again, the wall is back at its offset position.
        Assert.Equal(new Vector2(-10, 3), Entity(game, "Wall").Position);
        // The player stops one unit left of the wall's other face at -10.5.
        Assert.Equal(-11.5f, Player(game).X, 1);                           // against it from the other side
    }

    [Fact]
    public void UseActionIsOnlyArmedWhereThePlayerStands()
    {
        Game game = Start();
        Run(game, "2:");
        game.GameState.BeginChangeMap("Yard", "SpawnPlayer");
        // Walks to the sign, then 60 frames back right, ending more than 2 units past it.
        Run(game, "10: 45:Left 5: 60:Right 20:");                          // at the sign, then 12 past it
        Assert.True(Player(game).X > 2);
        Run(game, "1:Y 1:");
        // Pressing Y away from the sign does not set the variable.
        Assert.False(Variables(game).ContainsKey("pistol"));
    }
}
