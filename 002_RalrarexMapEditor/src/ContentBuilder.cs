/*
 * Wraps an MSBuild Project that compiles content files. A constructor loads either the bundled
 * default project or a given project file and sets its OutputPath. AddContent appends Compile
 * items with naming and importer/processor metadata, and Build runs the project, forwarding logger
 * text to a callback. A typical cycle is Clear, then AddContent for each file, then Build; Clear
 * empties the item list and wipes the editor's build folder in AppData.
 */
using System;
using System.Collections.Generic;

using Microsoft.Build.Evaluation;
using Microsoft.Build.Framework;
using System.IO;
using Microsoft.Build.Logging;
using System.Xml;
using System.Diagnostics;

namespace Ralrarex.MapEditor
{
    class ContentBuilder
    {
        Project Project;

        /// <summary>
        /// Resolves to %AppData%\Ralrarex\Editor\Build\bin\MCD\Debug\default_contentproj; only the
        /// parameterless constructor uses it as OutputPath.
        /// </summary>
        public string OutputDirectory { 
            get
            {
                return Path.Combine(AppData, "Ralrarex\\Editor\\Build\\bin\\MCD\\Debug\\default_contentproj");
            } 
        }

        public string AppData
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            }
        }

        public ContentBuilder()
        {
            // The relative name is resolved against the process's current working directory, not
            // against the FullPath set below.
            XmlTextReader r = new XmlTextReader("default_contentproj.xml");
            Project = new Project(r);
            r.Close();

            // Set the full path for the project so that defult build directories work
            Project.FullPath = AppData + "\\Ralrarex\\Editor\\Build\\default_contentproj.xml";
            Project.SetProperty("OutputPath", OutputDirectory);
        }

        /// <summary>
        /// A content project of its own (the Build panel's episode), built into OutputPath.
        /// </summary>
        public ContentBuilder(string ProjectFile, string OutputPath)
        {
            XmlTextReader r = new XmlTextReader(ProjectFile);
            Project = new Project(r);
            r.Close();
            // FullPath makes relative paths inside the project resolve against the project file's
            // own folder.
            Project.FullPath = Path.GetFullPath(ProjectFile);
            Project.SetProperty("OutputPath", OutputPath);
        }

        public void AddContent(string filename, string name, string importer, string processor)
        {
            // AddItem returns the items it created; one include path yields one item, taken at
            // index 0. Link keeps only the file name, so two files with the same name in different
            // folders get the same Link.
            ProjectItem Item = Project.AddItem("Compile", filename)[0];

            Item.SetMetadataValue("Link", Path.GetFileName(filename));
            Item.SetMetadataValue("Name", name);
            // A null or empty importer or processor leaves that metadata unset.
            if (!string.IsNullOrEmpty(importer))
            {
                Item.SetMetadataValue("Importer", importer);
            }
            if (!string.IsNullOrEmpty(processor))
            {
                Item.SetMetadataValue("Processor", processor);
            }

            return;
        }

        public bool Build(Action<string> LogWrite)
        {
            // Only text output reaches LogWrite; both colour callbacks do nothing. Build returns
            // true when the MSBuild build succeeds.
            ConsoleLogger Logger = new ConsoleLogger(LoggerVerbosity.Normal,
                new WriteHandler(
                    delegate (string A)
                    {
                        LogWrite(A);
                    }),
                new ColorSetter(
                    delegate (ConsoleColor A)
                    {
                    }),
                new ColorResetter(
                    delegate ()
                    {
                    }));

            return Project.Build(Logger);
        }

        public void Clear()
        {
            Project.RemoveItems(Project.GetItems("Compile"));

            // The AppData build folder is cleaned even for a project constructed with a different
            // OutputPath.
            _cleanBuiltItems(Path.Combine(AppData, "Ralrarex\\Editor\\Build\\"));

            return;
        }

        private void _cleanBuiltItems(string path)
        {

            if (Directory.Exists(path))
            {
                foreach (string Entry in Directory.GetFileSystemEntries(path))
                {
                    // Subfolders are emptied recursively before Directory.Delete, which without
                    // recursion needs an empty directory; the root path itself is kept, and a
                    // missing root is skipped.
                    if ((File.GetAttributes(Entry) & FileAttributes.Directory) != 0)
                    {
                        _cleanBuiltItems(Entry);
                        Directory.Delete(Entry);
                    }
                    else
                    {
                        File.Delete(Entry);
                    }
                }
            }
        }


    }
}
