/*
 * Pairs a group's full-scan and MSn template method names with its processing values. The
 * constructor keeps the processing object by reference, so groups built from one object share it
 * and see each other's changes.
 */
namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    /// <summary>
    /// The methods and processing values that a group of injections shares.
    /// </summary>
    public class AcquireXGroupParameters
    {
        public AcquireXGroupParameters(string fullScanMethod, string msnTemplateMethod,
            AcquireXProcessingParameters processingParameters)
        {
            FullScanMethod = fullScanMethod;
            MsnTemplateMethod = msnTemplateMethod;
            ProcessingParameters = processingParameters;
        }

        public string FullScanMethod { get; set; }

        public string MsnTemplateMethod { get; set; }

        public AcquireXProcessingParameters ProcessingParameters { get; set; }
    }
}
