namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Services.Acquisition
{
    /// <summary>
    /// The host's acquisition service (the instrument or its simulator); the host hands it in.
    /// </summary>
    public interface IAcquisitionManager
    {
        bool IsMsSimulatorConfigured();

        string GetSimSourceDataLocation();
    }
}
