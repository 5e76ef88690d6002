namespace BrimerelFisher.Xcalibur.Service.Contract.Constants
{
    public static class ConstantStrings
    {
        /// <summary>
        /// The id of the single group of an experiment that is not AgileDataStrategy; groups are
        /// numbered from 1.
        /// </summary>
        public const string DefaultGroupId = "1";
    }
}
