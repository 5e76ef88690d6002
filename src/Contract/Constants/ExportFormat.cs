/*
 * The export formats the factory knows; CSV is the only value.
 */
namespace BrimerelFisher.Xcalibur.Service.Contract.Constants
{
    public enum ExportFormat
    {
        CSV
    }
}
