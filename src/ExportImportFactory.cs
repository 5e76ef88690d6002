/*
 * Supplies an export manager for a requested export format through MEF. CSV gets a new
 * AcquireXCsvManager that shares the injected logger. Every other format returns null, so callers
 * must check the result before use.
 */
using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.UXLibrary.Common.Logging;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    [Export(typeof(IExportImportFactory))]
    public class ExportImportFactory : IExportImportFactory
    {
        private ILogger _logger;

        [ImportingConstructor]
        public ExportImportFactory(ILogger logger)
        {
            _logger = logger;
        }
        public IAcquireXExportManager GetAcquireXExportManager(ExportFormat format)
        {
            switch (format)
            {
                case ExportFormat.CSV:
                    return new AcquireXCsvManager(_logger);
                default:
                    return null;
            }
        }
    }
}
