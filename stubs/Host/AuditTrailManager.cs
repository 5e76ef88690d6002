// Stand-in: the host's audit trail service, which is not here. Each file-tracking entry is written
// as one line to standard error.
using System;
using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.Service.Contract;

namespace BrimerelFisher.Xcalibur.Service.Stubs
{
    [Export(typeof(IAuditTrailManager))]
    public class AuditTrailManager : IAuditTrailManager
    {
        public void LogFileTrackingAndCommit(string filePath, FileTrackingStatus status, string comment)
        {
            Console.Error.WriteLine("AUDIT: " + status + " " + filePath + " \"" + comment + "\"");
        }
    }
}
