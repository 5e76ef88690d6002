/*
 * Holds one injection of an experiment built for submission, with every member settable and none
 * checked. Besides names and paths, it keeps the raw file and method names in two forms each. It
 * also holds the block and sample ids, the mass list and action names, and per-injection
 * processing values. Only Type, the two IInjection path members and FromLegacySequenceEditor reach
 * the clone provider through IInjection.
 */
namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    /// <summary>
    /// An injection of an experiment built for submission. Type holds the sample type name.
    /// </summary>
    public class Injection : IInjection
    {
        public string Type { get; set; }

        public string GroupId { get; set; }

        public string InjectionName { get; set; }

        /// <summary>
        /// The two raw file name forms are independent properties, so changing one leaves the other
        /// as it was.
        /// </summary>
        public string RawFileNameWithoutExtension { get; set; }

        public string RawFileNameWithExtension { get; set; }

        public string ExperimentName { get; set; }

        public string ExperimentPath { get; set; }

        public string VialPosition { get; set; }

        public double InjectionVolume { get; set; }

        public string Ms1TemplateMethodFullPath { get; set; }

        public string Ms2TemplateMethodFullPath { get; set; }

        /// <summary>
        /// The method path works the same way: the with-extension and without-extension forms are
        /// not kept in step.
        /// </summary>
        public string FullPathToInstrumentMethodFilenameWithExtension { get; set; }

        public string FullPathToInstrumentMethodFilenameWithoutExtension { get; set; }

        public string SimSourceLocation { get; set; }

        public bool FromLegacySequenceEditor { get; set; }

        public bool IsAdhoc { get; set; }

        public string InstrumentFamily { get; set; }

        public string SupportedDevice { get; set; }

        public string SupportedModel { get; set; }

        public int BlockId { get; set; }

        public string SampleId { get; set; }

        public bool IsAppend { get; set; }

        public string MassListName { get; set; }

        public string MassListNextName { get; set; }

        public string PreAction { get; set; }

        public string PostAction { get; set; }

        public bool IsPostActionSynchronous { get; set; }

        public bool IsInclusionMode { get; set; }

        public int IntensityFactor { get; set; }

        public string SelectedPreferredIons { get; set; }

        public double ExclusionWindowSeconds { get; set; }

        public bool AutomaticallyAddIsotopes { get; set; }

        public int ExclusionPeakWindowExtensionSeconds { get; set; }

        public int InclusionPeakWindowExtensionSeconds { get; set; }

        /// <summary>
        /// Null until set, so code that reads the comment must allow for missing extension data.
        /// </summary>
        public InjectionExtensionData InjExtData { get; set; }
    }
}
