/*
 * Collects the messages of build errors raised by an MSBuild event source into a list that callers
 * read through Errors. Initialize must run before a build for anything to be caught, and the
 * parameters and verbosity are only stored, never used to filter.
 */
using Microsoft.Build.Framework;
using System.Collections.Generic;

namespace Ralrarex.MapEditor
{
    class ErrorLogger : ILogger
    {
        public void Initialize(IEventSource eventSource)
        {            
            if (null != eventSource)
            {
                eventSource.ErrorRaised += new BuildErrorEventHandler(ErrorRaised);
            }
        }
        public void Shutdown()
        {
        }

        /// <summary>
        /// Nothing here clears this list, so messages from several builds add up in it.
        /// </summary>
        List<string> errors = new List<string>();
        private void ErrorRaised(object sender, BuildErrorEventArgs e)
        {
            errors.Add(e.Message);
        }
        public List<string> Errors { get { return errors; } }

        string parameters;
        LoggerVerbosity verbosity = LoggerVerbosity.Normal;
        
        string ILogger.Parameters
        {
            get { return parameters; }
            set { parameters = value;  }
        }

        LoggerVerbosity ILogger.Verbosity
        {
            get { return verbosity; }
            set { verbosity = value; }
        }
    }
}
