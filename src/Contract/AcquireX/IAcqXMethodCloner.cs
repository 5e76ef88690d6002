/*
 * Clones for a whole submission-built experiment rather than for one injection.
 */
using Brimerel.Xcalibur.Common.Models.Experiment;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IAcqXMethodCloner
    {
        void Clone(AcqXExperiment experiment);
    }
}
