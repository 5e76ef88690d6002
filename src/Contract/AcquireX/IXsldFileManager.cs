/*
 * Builds a submission-ready AcqXExperiment from an imported experiment, the submission settings
 * and the device family, device and model. It also lists a study's experiment templates as Item1
 * and its shared files as Item2.
 */
using System;
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IXsldFileManager
    {
        AcqXExperiment BuildExperimentForSubmit(
            AcquireXExperiment experiment, AcquireXSubmissionSettings submissionSettings,
            string supportedFamily, string supportedDevice, string supportedModel,
            string jsonActionDetails = "");

        Tuple<string[], string[]> GetExperimentTemplates(string experimentFolderPath, string sharedFolderPath,
            string currentStudyName, string workflowTemplateName);
    }
}
