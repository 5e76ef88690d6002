/*
 * Declares a public class that has no members.
 */
namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    public class ImplAcquireXSink
    {
    }
}
