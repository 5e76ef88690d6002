/*
 * Holds the options of a submission run: priority, whether to continue on error, startup and
 * shutdown methods, a start and end row, and the instruments and devices to use. The example host
 * reads it from JSON with Newtonsoft, so the JSON keys are these property names, and a missing key
 * leaves its default value.
 */
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.Service.Contract.DataModel
{
    public class AcquireXSubmissionSettings
    {
        public int Priority { get; set; }

        public bool ContinueOnError { get; set; }

        public string StartupInstrumentMethod { get; set; }

        public string ShutdownInstrumentMethod { get; set; }

        public int StartRowNumber { get; set; }

        public int EndRowNumber { get; set; }

        public InstrumentInUseModel[] AvailableInstrumentSettingsModels { get; set; }

        public List<ConfiguredDeviceInfo> ConfiguredDeviceInfos { get; set; }

        public List<string> AcquisitionDevices { get; set; }

        /// <summary>
        /// The configured devices in use, from description to device name.
        /// </summary>
        public Dictionary<string, string> ConfiguredDeviceList { get; set; }

        public bool IsAutosamplerInUse { get; set; }

        public bool StartWhenReady { get; set; }

        public int NamedInstConfgSelectedIndex { get; set; }
    }
}
