// Stand-in for Microsoft.Build.Logging: a logger that hands each line of the build's output to a
// write handler, errors between a colour change and a reset.
using System;
using Microsoft.Build.Framework;

namespace Microsoft.Build.Logging
{
    public delegate void WriteHandler(string message);

    public delegate void ColorSetter(ConsoleColor color);

    public delegate void ColorResetter();

    public class ConsoleLogger : ILogger
    {
        private WriteHandler _write;
        private ColorSetter _setColor;
        private ColorResetter _resetColor;

        public ConsoleLogger(LoggerVerbosity verbosity, WriteHandler write, ColorSetter colorSet, ColorResetter colorReset)
        {
            _write = write;
            _setColor = colorSet;
            _resetColor = colorReset;
        }

        public void LogMessage(string message)
        {
            _write(message + Environment.NewLine);
        }

        public void LogError(string message)
        {
            _setColor(ConsoleColor.Red);
            _write(message + Environment.NewLine);
            _resetColor();
        }
    }
}
