namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    /// <summary>
    /// A template rule giving the method file name format of a sample type.
    /// </summary>
    public class MethodNameInfo
    {
        public string Name { get; set; }

        public string Format { get; set; }
    }
}
