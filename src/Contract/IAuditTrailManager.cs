namespace BrimerelFisher.Xcalibur.Service.Contract
{
    /// <summary>
    /// The host's audit trail; the host hands it in.
    /// </summary>
    public interface IAuditTrailManager
    {
        void LogFileTrackingAndCommit(string filePath, FileTrackingStatus status, string comment);
    }
}
