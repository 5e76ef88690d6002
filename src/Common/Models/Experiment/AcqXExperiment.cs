using System.Collections.Generic;
using System.IO;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    /// <summary>
    /// An experiment built for submission to the instrument.
    /// </summary>
    public class AcqXExperiment
    {
        public string StorageFolder { get; set; }

        public string ExperimentName { get; set; }

        public string ExperimentType { get; set; }

        /// <summary>
        /// The experiment's folder, where its method files are written.
        /// </summary>
        public string ExperimentPath => Path.Combine(StorageFolder, ExperimentName);

        public string BlankMethod { get; set; }

        public string Ms2Method { get; set; }

        public IDictionary<string, AcqXGroupParameters> GroupParametersDictionary { get; set; }

        public List<Injection> Injections { get; } = new List<Injection>();

        public AcquireXSubmissionSettings Settings { get; set; }
    }
}
