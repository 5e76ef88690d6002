/*
 * Gives the default processing values of a group, building a fresh object on each call. The logger
 * arrives through the constructor and is kept in a read-only field.
 */
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;

namespace BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers
{
    public class XsldHelper
    {
        private readonly ILogger _logger;

        /// <summary>
        /// The logger is stored without a null check.
        /// </summary>
        public XsldHelper(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// A new object on each call, so a caller may change the values it gets.
        /// </summary>
        public AcquireXProcessingParameters GetDefaultProcessingParameters()
        {
            // Exclusion and inclusion start with the same factor, 3, and the same threshold,
            // "10000", and both peak window extensions start at 0.
            return new AcquireXProcessingParameters
            {
                ExclusionIntensityFactor = 3,
                SelectedPreferredIons = "[M+H]+",
                ExclusionWindowSeconds = 10,
                AutomaticallyAddIsotopes = true,
                ExclusionPeakWindowExtension = 0,
                InclusionPeakWindowExtension = 0,
                InclusionIntensityFactor = 3,
                ExclusionListIntensityThreshold = "10000",
                InclusionListIntensityThreshold = "10000",
                MzTolerance = 5
            };
        }
    }
}
