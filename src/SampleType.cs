namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    /// <summary>
    /// The sample type codes of an injection. Unknown is the lowest; the template rules name the
    /// types by these numbers, and "0" is their fallback entry.
    /// </summary>
    public static class SampleType
    {
        public const int Unknown = 0;
        public const int Blank = 1;
        public const int QC = 2;
        public const int ID = 3;
        public const int Wash = 4;

        /// <summary>
        /// The Sample ID row.
        /// </summary>
        public const int IDSample = ID;
    }
}
