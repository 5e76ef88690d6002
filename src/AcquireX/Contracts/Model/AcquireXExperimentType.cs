/*
 * The experiment types an import can read; Legacy is zero, so it is the default value.
 */
namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    public enum AcquireXExperimentType
    {
        Legacy,
        AgileDataStrategy,
        DeepScan,
        Ipe
    }
}
