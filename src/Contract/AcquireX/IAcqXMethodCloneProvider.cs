/*
 * Clones for one injection, seen only through IInjection, using the simulator's source-data
 * location.
 */
using Brimerel.Xcalibur.Common.Models.Experiment;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IAcqXMethodCloneProvider
    {
        void Clone(IInjection injection, string simSourceLocation);
    }
}
