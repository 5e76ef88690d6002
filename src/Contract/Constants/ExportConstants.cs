/*
 * Only ParamHeaders and InjHeaders begin with GroupId. The DeepScan and IPE rows hold the
 * parameters of a single group, so they have no group id.
 */
namespace BrimerelFisher.Xcalibur.Service.Contract.Constants
{
    /// <summary>
    /// The column names of the exported sections, each in the order that the exporter writes them.
    /// </summary>
    public static class ExportConstants
    {
        /// <summary>
        /// Thirteen columns: the group id, both methods and all ten AcquireXProcessingParameters
        /// values.
        /// </summary>
        public static readonly string[] ParamHeaders =
        {
            "GroupId", "FullScanMethod", "MsnTemplateMethod", "ExclusionIntensityFactor", "SelectedPreferredIons",
            "ExclusionWindowSeconds", "AutomaticallyAddIsotopes", "ExclusionPeakWindowExtension",
            "InclusionPeakWindowExtension", "InclusionIntensityFactor", "ExclusionListIntensityThreshold",
            "InclusionListIntensityThreshold", "MzTolerance"
        };

        /// <summary>
        /// Eleven columns: ParamHeaders without GroupId and MzTolerance.
        /// </summary>
        public static readonly string[] DeepScanParamHeaders =
        {
            "FullScanMethod", "MsnTemplateMethod", "ExclusionIntensityFactor", "SelectedPreferredIons",
            "ExclusionWindowSeconds", "AutomaticallyAddIsotopes", "ExclusionPeakWindowExtension",
            "InclusionPeakWindowExtension", "InclusionIntensityFactor", "ExclusionListIntensityThreshold",
            "InclusionListIntensityThreshold"
        };

        /// <summary>
        /// Seven columns: both methods plus only the exclusion factor, window, isotopes flag, peak
        /// extension and threshold.
        /// </summary>
        public static readonly string[] IPEParamHeaders =
        {
            "FullScanMethod", "MsnTemplateMethod", "ExclusionIntensityFactor", "ExclusionWindowSeconds",
            "AutomaticallyAddIsotopes", "ExclusionPeakWindowExtension", "ExclusionListIntensityThreshold"
        };

        /// <summary>
        /// Same order as InjectionModelMap; LegacyExperimentInjectionMap is this row without
        /// GroupId.
        /// </summary>
        public static readonly string[] InjHeaders =
        {
            "GroupId", "Name", "SampleType", "Matrix", "AcquireXSampleType", "VialPosition", "InjVol",
            "InstMethod", "Comment"
        };
    }
}
