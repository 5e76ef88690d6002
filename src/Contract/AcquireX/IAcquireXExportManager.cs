/*
 * Writes an experiment to a named file and reads one back by type. The example host treats a null
 * import as failure and shows errorMessage.
 */
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IAcquireXExportManager
    {
        string ExportExperiment(string fileName, AcquireXExperiment experiment);

        AcquireXExperiment ImportExperiment(AcquireXExperimentType expType, string fileName, out string errorMessage);
    }
}
