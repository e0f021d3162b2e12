// Stand-in for Microsoft.Build.Framework: the logger interface the content build reports to, and
// the verbosity a logger is made with.
namespace Microsoft.Build.Framework
{
    public enum LoggerVerbosity
    {
        Normal
    }

    public interface ILogger
    {
        void LogMessage(string message);

        void LogError(string message);
    }
}
