/*
 * Processing values of a group as imported. The two list intensity thresholds are text, such as
 * "10000", while the submission-side AcqXProcessingParameters holds them as int, so moving a value
 * across needs a parse.
 */
namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    public class AcquireXProcessingParameters
    {
        public int ExclusionIntensityFactor { get; set; }

        public string SelectedPreferredIons { get; set; }

        public double ExclusionWindowSeconds { get; set; }

        public bool AutomaticallyAddIsotopes { get; set; }

        public int ExclusionPeakWindowExtension { get; set; }

        public int InclusionPeakWindowExtension { get; set; }

        public int InclusionIntensityFactor { get; set; }

        public string ExclusionListIntensityThreshold { get; set; }

        public string InclusionListIntensityThreshold { get; set; }

        public int MzTolerance { get; set; }
    }
}
