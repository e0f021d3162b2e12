/*
 * Writes small content projects into a unique temp folder, builds them with MSBuild's
 * Project.Build, and checks the built items by reading them back with the XNA intermediate
 * serializer. Write puts source files in place, creating folders as needed; Compile makes the item
 * XML; Build wraps the references and items in a Game.contentproj and collects the build log; Read
 * loads an output by asset name from bin/Content. The tests cover conversation bytecode in two
 * build setups, a manifest that lists the project and rewrites its own file, and two builds that
 * must fail. Dispose deletes the folder with everything in it.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using ContentManifestExtensions;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Framework;
using Microsoft.Build.Logging;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Intermediate;
using Xunit;

// The content build as the editor and MSBuild.exe run it: a content project written to a temp
// folder, built by the host's Project.Build, its output read back with the serializer.
public class PipelineTests : IDisposable
{
    /// <summary>
    /// Has two labels with three options between them; the 004 test's comment gives the offsets
    /// they build to.
    /// </summary>
    const string Gate = "// Guard at the gate\nactor \"Portraits/guard\"\ndisplay \"Halt! Who goes there?\"\n"
        + "display \"State your business.\"\npause\nclear\nstart:\ndisplay \"What do you want?\"\n"
        + "option \"Let me in.\" goto letin\noption \"Nothing. Goodbye.\" goto bye\nchoose\n\nletin:\nclear\n"
        + "display \"Very well, pass.\"\npause\nexit opened\n\nbye:\ndisplay \"Move along, then.\"\npause\nexit refused\n";

    readonly string dir = Path.Combine(Path.GetTempPath(), "pipeline-" + Guid.NewGuid().ToString("N"));
    readonly StringBuilder log = new StringBuilder();

    public void Dispose() { Directory.Delete(dir, true); }

    string Write(string name, string text)
    {
        // Item-style paths with backslashes, such as Conversations\\gate.conv, have them turned
        // into forward slashes before joining.
        string path = Path.Combine(dir, name.Replace('\\', '/'));
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    bool Build(string references, string items)
    {
        // ContentRootDirectory is Content, and Read looks for built items under bin/Content.
        string file = Write("Game.contentproj", "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">"
            + "<PropertyGroup><ContentRootDirectory>Content</ContentRootDirectory></PropertyGroup><ItemGroup>" + references
            + "</ItemGroup><ItemGroup>" + items + "</ItemGroup></Project>");
        Project project;
        using (XmlReader reader = XmlReader.Create(file))
            project = new Project(reader);
        project.FullPath = file;
        // The log text is passed as the assertion message, so a failed build shows its errors.
        return project.Build(new ConsoleLogger(LoggerVerbosity.Normal, s => log.Append(s), c => { }, () => { }));
    }

    static string Compile(string include, string name, string importer = null, string processor = null)
    {
        // Importer and Processor are written together, only when an importer is given; with no
        // importer the build picks them itself, as the 003 test relies on.
        return "<Compile Include=\"" + include + "\"><Name>" + name + "</Name>"
            + (importer == null ? "" : "<Importer>" + importer + "</Importer><Processor>" + processor + "</Processor>") + "</Compile>";
    }

    T Read<T>(string name)
    {
        // Reads the .xnb file as XML, so outputs are expected in intermediate form.
        using (XmlReader reader = XmlReader.Create(Path.Combine(dir, "bin", "Content", name + ".xnb")))
            return IntermediateSerializer.Deserialize<T>(reader, null);
    }

    [Fact]
    public void ConversationBuildsThrough004()
    {
        Write("Conversations/gate.conv", Gate);
        Assert.True(Build("<Reference Include=\"ConversationPipeline\" />",
            Compile("Conversations\\gate.conv", "gate", "ConversationImporter", "ConversationProcessor")), log.ToString());

        Conversation.Conversation c = Read<Conversation.Conversation>("Conversations/gate");
        // Strings appear in order of first use, with the actor's portrait path first.
        Assert.Equal(new[] { "Portraits/guard", "Halt! Who goes there?", "State your business.", "What do you want?",
            "Let me in.", "Nothing. Goodbye.", "Very well, pass.", "Move along, then." }, c.StringTable);
        Assert.Equal(new[] { "opened", "refused" }, c.ExitPoints);
        // The actor line only adds its path to the string table; the actor list stays empty.
        Assert.Empty(c.Actors);
        // Labels start = 8, letin = 17, bye = 23; the options jump forward to the last two.
        Assert.Equal(new[] { 7,0, 0,1, 0,2, 1, 6, 0,3, 3,4,17, 3,5,23, 4, 6, 0,6, 1, 5,0, 0,7, 1, 5,1 }, c.Code);
    }

    [Fact]
    public void ConversationBuildsThrough003ByExtensionAndDefaultProcessor()
    {
        Write("gate.conv", Gate.Replace("actor \"Portraits/guard\"\n", ""));
        Assert.True(Build("<Reference Include=\"ConversationContent\" />", Compile("gate.conv", "gate")), log.ToString());
        // Without the actor line every string index drops by one and the code is two shorter, so
        // the labels move from 17 and 23 to 15 and 21.
        Assert.Equal(new[] { 0,0, 0,1, 1, 6, 0,2, 3,3,15, 3,4,21, 4, 6, 0,5, 1, 5,0, 0,6, 1, 5,1 },
            Read<Conversation.Conversation>("gate").Code);
    }

    [Fact]
    public void ManifestListsTheProjectAndRewritesItsFile()
    {
        // An empty manifest file that the build fills in.
        string manifest = Write("Game.manifest", "");
        Write("Textures/guard.png", "png");
        Write("Music/theme.ogg", "ogg");
        Write("gate.conv", "pause\n");
        Assert.True(Build("<Reference Include=\"ContentManifestExtensions\" /><Reference Include=\"ConversationPipeline\" />",
            Compile("Game.manifest", "Manifest", "ManifestImporter", "ManifestProcessor")
            + Compile("Textures\\guard.png", "guard", "TextureImporter", "TextureProcessor")
            + Compile("gate.conv", "gate", "ConversationImporter", "ConversationProcessor")
            + "<None Include=\"Music\\theme.ogg\"><CopyToOutputDirectory>PreserveNewest</CopyToOutputDirectory></None>"), log.ToString());

        // The manifest itself is not listed; the copied file keeps its backslash under a Content/
        // prefix and is typed Unknown.
        string[] lines = { "Texture Textures/guard", "Conversation gate", "Unknown Content/Music\\theme.ogg" };
        // The file on disk is rewritten with the same lines the built manifest holds.
        Assert.Equal(lines, File.ReadAllLines(manifest));
        Manifest built = Read<Manifest>("Manifest");
        Assert.Equal(lines, built.Entries.ConvertAll(e => e.Type + " " + e.Name).ToArray());
    }

    [Fact]
    public void GotoToAnUndefinedLabelFails()
    {
        Write("bad.conv", "goto nowhere\n");
        Assert.False(Build("<Reference Include=\"ConversationPipeline\" />",
            Compile("bad.conv", "bad", "ConversationImporter", "ConversationProcessor")));
    }

    [Fact]
    public void ManifestWithoutContentProjectBesideItFails()
    {
        Write("Sub/Game.manifest", "");
        Assert.False(Build("<Reference Include=\"ContentManifestExtensions\" />",
            Compile("Sub\\Game.manifest", "Manifest", "ManifestImporter", "ManifestProcessor")));
        // The manifest sits in Sub while the project is one folder up, so the build fails with
        // this message.
        Assert.Contains("Could not locate content project.", log.ToString());
    }
}
