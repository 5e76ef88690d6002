/*
 * Converts between the integer SampleType constants and their native string names, in both
 * directions. For Blank, the matrix flag selects "MatrixBlank" or "Blank". Both strings map back
 * to Blank, so the flag does not survive a round trip. An unknown integer becomes "Unknown". An
 * unknown string, including null, becomes Blank rather than Unknown.
 */
namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    internal static class SampleTypeExtensions
    {
        const string SampleTypeQc = "QC";
        const string SampleTypeWash = "Wash";
        const string SampleTypeBlank = "Blank";
        const string SampleTypeMatrixBlank = "MatrixBlank";

        public static string ToNativeAcquireX(this int sampleType, bool isMatrix)
        {
            switch (sampleType)
            {
                case SampleType.Blank:
                    return isMatrix == true ? SampleTypeMatrixBlank : SampleTypeBlank;
                case SampleType.ID:
                    return nameof(SampleType.ID);
                case SampleType.QC:
                    return SampleTypeQc;
                case SampleType.Wash:
                    return SampleTypeWash;
                case SampleType.Unknown:
                    return nameof(SampleType.Unknown);
                default:
                    return nameof(SampleType.Unknown);
            }
        }

        /// <summary>
        /// Matching is case-sensitive, so "qc" falls to the default and returns Blank.
        /// </summary>
        public static int ToAcquireXType(this string sampleType)
        {
            switch (sampleType)
            {
                case SampleTypeMatrixBlank:
                case SampleTypeBlank:
                    return SampleType.Blank;
                case SampleTypeQc:
                    return SampleType.QC;
                case nameof(SampleType.ID):
                    return SampleType.ID;
                case SampleTypeWash:
                    return SampleType.Wash;
                case nameof(SampleType.Unknown):
                    return SampleType.Unknown;
                default:
                    return SampleType.Blank;
            }
        }
    }
}
