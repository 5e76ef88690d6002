/*
 * Status of an audit-trail file entry; Copied is the only value.
 */
namespace BrimerelFisher.Xcalibur.Service.Contract
{
    public enum FileTrackingStatus
    {
        Copied
    }
}
