// Stand-in: the host's logger, which is not here. Each entry is written as one line to standard
// error.
using System;
using System.ComponentModel.Composition;

namespace BrimerelFisher.UXLibrary.Common.Logging
{
    [Export(typeof(ILogger))]
    public class StandardErrorLogger : ILogger
    {
        public void LogError(string message, params object[] args)
        {
            // Messages built by concatenation may hold braces, so they are formatted only when
            // arguments are given.
            Write("ERROR", args.Length == 0 ? message : string.Format(message, args));
        }

        public void LogError(Exception exception)
        {
            Write("ERROR", exception.ToString());
        }

        public void LogInformation(string message)
        {
            Write("INFO", message);
        }

        private static void Write(string level, string message)
        {
            Console.Error.WriteLine(level + ": " + message);
        }
    }
}
