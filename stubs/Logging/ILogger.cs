// Stand-in: the logging contract of another library of the maker, which is not here. It holds only
// the members that this library calls.
using System;

namespace BrimerelFisher.UXLibrary.Common.Logging
{
    public interface ILogger
    {
        void LogError(string message, params object[] args);

        void LogError(Exception exception);

        void LogInformation(string message);
    }
}
