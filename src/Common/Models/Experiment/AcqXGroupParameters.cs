/*
 * Submission-side form of a group's two method names and its processing values, with every
 * property settable.
 */
namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    public class AcqXGroupParameters
    {
        public string FullScanMethod { get; set; }

        public string MsnTemplateMethod { get; set; }

        public AcqXProcessingParameters ProcessingParameters { get; set; }
    }
}
