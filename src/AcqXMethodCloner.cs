/*
 * Copies each group's full-scan and MSn template method files into the experiment folder. Each
 * copy that lands is recorded in the audit trail as Copied. The whole experiment is skipped when
 * any injection comes from the legacy sequence editor, or when there is no group parameter
 * dictionary. Each file is copied inside its own try block. A failure is logged and the loop moves
 * on to the remaining files and groups. The class is exported through MEF, which supplies the
 * audit trail manager and logger.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.UXLibrary.Common.Logging;
using AcqXExperiment = Brimerel.Xcalibur.Common.Models.Experiment.AcqXExperiment;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    [Export(typeof(IAcqXMethodCloner))]
    [ExcludeFromCodeCoverage]
    public class AcqXMethodCloner : IAcqXMethodCloner
    {
        private readonly IAuditTrailManager _auditTrailManager;
        private readonly ILogger _logger;

        [ImportingConstructor]
        public AcqXMethodCloner(IAuditTrailManager auditTrailManager, ILogger logger)
        {
            _auditTrailManager = auditTrailManager;
            _logger = logger;
        }

        public void Clone(AcqXExperiment experiment)
        {
            // A single legacy injection stops cloning for every group.
            if (experiment.Injections.Any(x => x.FromLegacySequenceEditor)) return;

            if (experiment.GroupParametersDictionary == null) return;

            foreach (var groupNumber in experiment.GroupParametersDictionary.Keys)
            {
                // A method shared by several groups is copied and audited once per group, each
                // time overwriting the previous copy.
                Clone(experiment.GroupParametersDictionary[groupNumber].FullScanMethod, experiment.ExperimentPath);
                Clone(experiment.GroupParametersDictionary[groupNumber].MsnTemplateMethod, experiment.ExperimentPath);
            }
        }

        private void Clone(string sourceFileFullPath, string destPath)
        {
            try
            {
                string fileName = Path.GetFileName(sourceFileFullPath);

                // A blank file name or a missing source file is skipped without logging.
                if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(sourceFileFullPath))
                    return;

                string destFullPath = Path.Combine(destPath, fileName);
                File.Copy(sourceFileFullPath, destFullPath, true);
                // The audit entry is written only when the destination exists after the copy.
                if (File.Exists(destFullPath))
                {
                    _auditTrailManager.LogFileTrackingAndCommit(destFullPath, FileTrackingStatus.Copied, "");
                }
            }
            catch (Exception e)
            {
                // So can execute during search with no file errors occurring.
                _logger.LogError("AcqXMethodCloner error " + e);
            }
        }
    }
}
