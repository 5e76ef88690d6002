/*
 * Holds one imported AcquireX experiment: its header values, the AcquireX template injections, the
 * standard injections and the processing parameters of each group. The constructor stores every
 * argument as given, so the caller shares the lists and dictionary rather than getting copies.
 * Null arguments are accepted.
 */
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    public class AcquireXExperiment
    {
        /// <summary>
        /// injections and sequenceGridArray have the same type, so only their position tells them
        /// apart.
        /// </summary>
        public AcquireXExperiment(string version, AcquireXExperimentType experimentType, string storageFolder,
            string experimentName, bool useNameExtension, bool isDisplayCommentColumn, bool selectPycoTemplate,
            List<Injection> injections, List<Injection> sequenceGridArray, string description,
            Dictionary<string, AcquireXGroupParameters> groupParametersDictionary)
        {
            Version = version;
            ExperimentType = experimentType;
            StorageFolder = storageFolder;
            ExperimentName = experimentName;
            UseNameExtension = useNameExtension;
            IsDisplayCommentColumn = isDisplayCommentColumn;
            SelectPycoTemplate = selectPycoTemplate;
            Injections = injections;
            SequenceGridArray = sequenceGridArray;
            Description = description;
            GroupParametersDictionary = groupParametersDictionary;
        }

        public string Version { get; set; }

        public AcquireXExperimentType ExperimentType { get; set; }

        public string StorageFolder { get; set; }

        public string ExperimentName { get; set; }

        public bool UseNameExtension { get; set; }

        public bool IsDisplayCommentColumn { get; set; }

        public bool SelectPycoTemplate { get; set; }

        /// <summary>
        /// The AcquireX template injections.
        /// </summary>
        public List<Injection> Injections { get; set; }

        /// <summary>
        /// The standard injections, which keep their own instrument methods.
        /// </summary>
        public List<Injection> SequenceGridArray { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Keyed by group id as text. Experiment types other than AgileDataStrategy have a single
        /// group, ConstantStrings.DefaultGroupId, which is "1".
        /// </summary>
        public Dictionary<string, AcquireXGroupParameters> GroupParametersDictionary { get; set; }
    }
}
