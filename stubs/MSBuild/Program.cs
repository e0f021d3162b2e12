// Stand-in for the MSBuild command line: `MSBuild.exe <project file> [output folder]` builds one
// content project, printing its log; the exit code is 0 on success and 1 on failure.
using System;
using System.IO;
using System.Xml;
using Microsoft.Build.Evaluation;
using Microsoft.Build.Framework;
using Microsoft.Build.Logging;

namespace Microsoft.Build.CommandLine
{
    internal static class Program
    {
        public static int Main(string[] args)
        {
            Project project;
            using (XmlReader reader = XmlReader.Create(args[0]))
            {
                project = new Project(reader);
            }
            project.FullPath = Path.GetFullPath(args[0]);
            if (args.Length > 1)
                project.SetProperty("OutputPath", Path.GetFullPath(args[1]));

            ConsoleLogger logger = new ConsoleLogger(LoggerVerbosity.Normal, Console.Out.Write,
                delegate(ConsoleColor color) { Console.ForegroundColor = color; }, Console.ResetColor);
            return project.Build(logger) ? 0 : 1;
        }
    }
}
