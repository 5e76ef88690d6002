// Stand-in: the host's acquisition service (the instrument or its simulator), which is not here.
// The environment variable ACQX_SIM_SOURCE names the simulator's source-data folder; when it is
// unset, no simulator is configured.
using System;
using System.ComponentModel.Composition;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Services.Acquisition;

namespace BrimerelFisher.Xcalibur.Service.Stubs
{
    [Export(typeof(IAcquisitionManager))]
    public class AcquisitionManager : IAcquisitionManager
    {
        public const string SimSourceVariable = "ACQX_SIM_SOURCE";

        public bool IsMsSimulatorConfigured()
        {
            return !string.IsNullOrEmpty(GetSimSourceDataLocation());
        }

        public string GetSimSourceDataLocation()
        {
            return Environment.GetEnvironmentVariable(SimSourceVariable);
        }
    }
}
