/*
 * Hands out the export manager for a format; CSV is the only format defined.
 */
using BrimerelFisher.Xcalibur.Service.Contract.Constants;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IExportImportFactory
    {
        IAcquireXExportManager GetAcquireXExportManager(ExportFormat format);
    }
}
