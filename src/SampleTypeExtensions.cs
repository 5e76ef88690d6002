namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    internal static class SampleTypeExtensions
    {
        const string SampleTypeQc = "QC";
        const string SampleTypeWash = "Wash";
        const string SampleTypeBlank = "Blank";
        const string SampleTypeMatrixBlank = "MatrixBlank";

        /// <summary>
        /// Only Blank depends on the matrix flag; codes outside the known types map to "Unknown".
        /// </summary>
        public static string ToNativeAcquireX(this int sampleType, bool isMatrix)
        {
            switch (sampleType)
            {
                case (int)SampleType.Blank:
                    return isMatrix == true ? SampleTypeMatrixBlank : SampleTypeBlank;
                case (int)SampleType.ID:
                    return nameof(SampleType.ID);
                case (int)SampleType.QC:
                    return SampleTypeQc;
                case (int)SampleType.Wash:
                    return SampleTypeWash;
                case (int)SampleType.Unknown:
                    return nameof(SampleType.Unknown);
                default:
                    return nameof(SampleType.Unknown);
            }
        }

        /// <summary>
        /// Both blank names map back to Blank, so the matrix flag is lost; unknown text also maps
        /// to Blank, not Unknown.
        /// </summary>
        public static int ToAcquireXType(this string sampleType)
        {
            switch (sampleType)
            {
                case SampleTypeMatrixBlank:
                case SampleTypeBlank:
                    return (int)SampleType.Blank;
                case SampleTypeQc:
                    return (int)SampleType.QC;
                case nameof(SampleType.ID):
                    return (int)SampleType.ID;
                case SampleTypeWash:
                    return (int)SampleType.Wash;
                case nameof(SampleType.Unknown):
                    return (int)SampleType.Unknown;
                default:
                    return (int)SampleType.Blank;
            }
        }
    }
}
