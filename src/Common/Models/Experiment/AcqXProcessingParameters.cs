/*
 * Submission-side processing values of a group. Here the list thresholds are int rather than text.
 * SelectPycoTemplate, which is an experiment-level flag on AcquireXExperiment, is carried with
 * each group's values.
 */
namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    public class AcqXProcessingParameters
    {
        public int ExclusionIntensityFactor { get; set; }

        public string SelectedPreferredIons { get; set; }

        public double ExclusionWindowSeconds { get; set; }

        public bool AutomaticallyAddIsotopes { get; set; }

        public int ExclusionPeakWindowExtension { get; set; }

        public int InclusionPeakWindowExtension { get; set; }

        public int InclusionIntensityFactor { get; set; }

        public int ExclusionListIntensityThreshold { get; set; }

        public int InclusionListIntensityThreshold { get; set; }

        public int MzTolerance { get; set; }

        public bool SelectPycoTemplate { get; set; }
    }
}
