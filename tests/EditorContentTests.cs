/*
 * Runs a real EditorState inside a DockingWindow through texture building and loading, map
 * reopening, the texture cache and the Build panel, then checks the results in the editor's logs,
 * its texture list and the files written. xUnit makes a new instance for each test, so the
 * constructor gives every test its own temporary root holding two image headers and an empty saved
 * map. Dispose puts the environment variable back and deletes that root. Build writes a one-item
 * content project for an episode and clicks the Build button through reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using DraveTo;
using Ralrarex.Data;
using Ralrarex.MapEditor;
using Ralrarex.MapEditor.Operations;
using Xunit;

// The editor's content jobs as 007 Program.cs joins them: textures built from the map's folder by
// ContentBuilder, loaded and found by name; the Build panel's episode build and game start.
// Application data (config, build output, cache) lies in a temporary folder.
[Collection("Editor")]
public class EditorContentTests : IDisposable
{
    /// <summary>
    /// Unique to each test instance, so no two tests share files; Dispose deletes it.
    /// </summary>
    readonly string root = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Kept for Dispose; it is null when the variable was unset, and setting null removes the
    /// variable again.
    /// </summary>
    readonly string oldAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
    readonly string map;
    readonly EditorState es;
    readonly DockingWindow window = new DockingWindow();

    public EditorContentTests()
    {
        // Set before EditorState is created, so the editor's application data lies under root from
        // the start.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(root, "appdata"));
        Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory); // default_contentproj.xml
        map = Path.Combine(root, "map");
        Directory.CreateDirectory(Path.Combine(map, "tiles"));
        // Headers only: the content build copies the bytes, the loader reads the size from them.
        File.WriteAllBytes(Path.Combine(map, "wide.png"), new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13,
            (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 40, 0, 0, 0, 20 });
        // Ten bytes: the GIF89a signature, then the little-endian screen width 10 and height 30,
        // which the tests read back as the texture size; the PNG above ends with the big-endian
        // width 40 and height 20 of its IHDR chunk.
        File.WriteAllBytes(Path.Combine(map, "tiles", "tall.gif"), new byte[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8', (byte)'9', (byte)'a', 10, 0, 30, 0 });
        es = new EditorState();
        window.SetEditorState(es);
        es.NewMap();
        // Saving gives the map a folder; textures are named by their path relative to it, and a
        // file outside it is refused, as the menu test shows.
        es.SaveMapAs(Path.Combine(map, "a.map"));
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldAppData);
        Directory.Delete(root, true);
    }

    string Output { get { return window.DockingControl.OutputControl.Log.Text; } }

    void LoadBoth()
    {
        es.LoadTextures(new[] { Path.Combine(map, "wide.png"), Path.Combine(map, "tiles", "tall.gif") });
    }

    [Fact]
    public void LoadedTexturesAreFoundByNameAndANewChunkTakesTheirRatio()
    {
        LoadBoth();

        // One build of all the textures, then one load per texture under its name: the relative
        // path with '/' and no extension, which is why asking for "wide.png" finds nothing.
        Assert.Contains("Building Textures... Done.\r\nLoading wide... Success \r\nLoading tiles/tall... Success \r\n", Output);
        Assert.Equal(new[] { "wide.png", "tiles/tall.gif" }, es.Textures);
        Assert.Equal(30, es.GetTexture("tiles/tall").Height);
        Assert.Equal(40, es.Content.GetTexture("wide").Width); // the map view's polygons load by name
        Assert.Null(es.GetTexture("wide.png"));

        es.PerformOperation(new NewMapElement(typeof(EntityRecord), Vector2.Zero));
        es.SelectedTexture = "wide";
        es.PerformOperation(new NewChunk(new Selection(Selection.Types.MapElement, 0, 0, 0), Vector2.Zero));
        Chunk chunk = (Chunk)((EntityRecord)es.Map.Elements[0]).AttachedElements.Last();
        Assert.Equal("wide", chunk.Texture);
        // Taken from the selected texture: 40 wide over 20 high gives 2.
        Assert.Equal(2f, chunk.AspectRatio);

        // The file changes and is loaded again: its new build is shown.
        byte[] wider = File.ReadAllBytes(Path.Combine(map, "wide.png"));
        // Bytes 16 to 19 hold the big-endian PNG width, so setting the last of them turns 40 into
        // 80.
        wider[19] = 80;
        File.WriteAllBytes(Path.Combine(map, "wide.png"), wider);
        es.LoadTextures(new[] { Path.Combine(map, "wide.png") });
        // Both the editor's table and the map view's content manager must show the rebuilt
        // texture, not the first build.
        Assert.Equal(Tuple.Create(80, 80), Tuple.Create(es.GetTexture("wide").Width, es.Content.GetTexture("wide").Width));
    }

    [Fact]
    public void OpenMapRebuildsTheTexturesItsElementsName()
    {
        es.PerformOperation(new NewMapElement(typeof(EntityRecord), Vector2.Zero));
        EntityRecord entity = (EntityRecord)es.Map.Elements[0];
        entity.AttachedElements.Add(new Chunk { Texture = "tiles/tall" });
        entity.AttachedElements.Add(new Chunk { Texture = "gone" });
        es.SaveMap();
        es.NewMap();

        es.OpenMap(Path.Combine(map, "a.map"));

        // A name with no matching file is kept with a wildcard extension and gets no texture.
        Assert.Equal(new[] { "tiles/tall.gif", "gone.*" }, es.Textures);
        Assert.Equal(10, es.GetTexture("tiles/tall").Width);
        Assert.Null(es.GetTexture("gone"));
    }

    [Fact]
    public void WithTheCacheOnASecondLoadTakesTheTexturesFromTheCache()
    {
        es._config.UseTextureCache = true;
        es._config.TextureCacheLocation = Path.Combine(root, "cache");
        LoadBoth();
        Assert.True(File.Exists(Path.Combine(root, "cache", "tiles", "tall.xnb")));
        // With the source gone, the texture can now come only from the cache; its height 20 is the
        // PNG's.
        File.Delete(Path.Combine(map, "wide.png"));

        LoadBoth();

        Assert.Equal(20, es.GetTexture("wide").Height);
    }

    [Fact]
    public void AMissingFileLeavesItsSlotEmpty()
    {
        // The missing file comes first to show that its failure does not stop the files after it.
        es.LoadTextures(new[] { Path.Combine(map, "gone.png"), Path.Combine(map, "wide.png") });

        Assert.Equal(new[] { "gone.png", "wide.png" }, es.Textures);
        Assert.Null(es.TextureTable[0]);
        Assert.NotNull(es.GetTexture("wide"));
    }

    [Fact]
    public void LoadTexturesFromTheMenuWithAFileOutsideTheMapsFolderSaysSoAndChangesNothing()
    {
        es.PerformOperation(new NewMapElement(typeof(EntityRecord), Vector2.Zero));
        // wide.png moves outside the map's folder: with no image left in the folder's list, Mono's
        // file dialog makes no thumbnail (its thumbnail thread would wait on this one).
        string green = Path.Combine(root, "other", "green.png");
        Directory.CreateDirectory(Path.GetDirectoryName(green));
        File.Move(Path.Combine(map, "wide.png"), green);
        // Once the file dialog is open, both files are chosen in it as a user types them.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
        timer.Tick += delegate
        {
            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            if (dialog == null) return;
            timer.Stop();
            EditorTests.All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = "\"" + Path.Combine(map, "tiles", "tall.gif") + "\" \"" + green + "\"";
            EditorTests.All(dialog).OfType<Button>().Single(b => b.Text == "Open").PerformClick();
        };

        ((ToolStripMenuItem)window.MainMenuStrip.Items[0]).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "Load Textures...").PerformClick();
        // Else Mono's file dialogs would start from the map's folder, deleted by then (~/.mono/mwf_config).
        typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig").GetMethod("RemoveClassValue").Invoke(null, new object[] { "FileDialog", "LastFolder" });

        // tall.gif lies inside the map's folder, yet nothing is loaded: a single file outside
        // refuses the whole choice, and the map keeps only its one element.
        Assert.EndsWith("Resources must be in subdir.\r\n", Output);
        Assert.Empty(es.Textures);
        Assert.Single(es.Map.Elements);
    }

    // The engine folder holds the game program: here a script that records its arguments.
    string Build(string item)
    {
        string engine = Path.Combine(root, "engine"), episode = Path.Combine(root, "episode");
        Directory.CreateDirectory(engine);
        Directory.CreateDirectory(episode);
        // The record is written into the folder named by the first argument; the test below finds
        // it in the engine folder.
        File.WriteAllText(Path.Combine(engine, "game"), "#!/bin/sh\necho \"$@\" > \"$1/started\"\n");
        // WriteAllText sets no execute bit, and waiting makes the script runnable before the build
        // starts it.
        Process.Start("chmod", "+x " + Path.Combine(engine, "game")).WaitForExit();
        File.WriteAllText(Path.Combine(episode, "Ep.xml"), "<XnaContent><Asset Type=\"DraveTo.Episode\"><Type>Episode</Type><Name>Ep</Name><StartMap>Yard</StartMap><Dependencies /></Asset></XnaContent>");
        // ContentRootDirectory Ep puts the built episode under Ep in the output, and the caller
        // supplies the item so a test can name a file that does not exist.
        File.WriteAllText(Path.Combine(episode, "Ep.contentproj"), "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><PropertyGroup><ContentRootDirectory>Ep</ContentRootDirectory></PropertyGroup><ItemGroup>"
            + "<Compile Include=\"" + item + "\"><Name>Ep</Name><Importer>XmlImporter</Importer><Processor>PassThroughProcessor</Processor></Compile></ItemGroup></Project>");
        es._config.EngineFolder = engine;
        es._config.Executable = "game";
        es._config.Episode = "../episode/Ep.contentproj";
        Button button = window.DockingControl.BuildControl.BuildButton;
        // Raises the button's click directly; the log is read as soon as this returns, so these
        // tests rely on the build being over by then.
        typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
        return window.DockingControl.BuildControl.Log.Text;
    }

    [Fact]
    public void TheBuildPanelBuildsTheEpisodeIntoTheEngineFolderAndStartsTheGame()
    {
        string log = Build("Ep.xml");

        string engine = Path.Combine(root, "engine");
        Assert.Contains("Build succeeded.", log);
        // Loading Ep/Ep from the engine folder shows that the pass-through build wrote the episode
        // there, start map included.
        Assert.Equal("Yard", new Microsoft.Xna.Framework.Content.ContentManager(null, engine).Load<Episode>("Ep/Ep").StartMap);
        // The game runs on its own, so the record is awaited for up to 100 tries of 100 ms, ten
        // seconds in all.
        for (int i = 0; i < 100 && !File.Exists(Path.Combine(engine, "started")); i++) Thread.Sleep(100);
        // echo joins the arguments with a space and ends with a newline: the engine folder, then
        // the episode name.
        Assert.Equal(engine + " Ep\n", File.ReadAllText(Path.Combine(engine, "started")));
    }

    [Fact]
    public void ABuildErrorShowsInTheBuildLogAndStartsNoGame()
    {
        string log = Build("Missing.xml");

        // The missing item is reported in the "file : error :" form, and no Started line shows the
        // game was not run.
        Assert.Contains("Missing.xml : error : ", log);
        Assert.Contains("Build FAILED.", log);
        Assert.DoesNotContain("Started", log);
    }
}
