namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    /// <summary>
    /// A template rule for an id of a sample type, such as the block or the sample id.
    /// </summary>
    public class IdInfo
    {
        public string Name { get; set; }

        public bool IsMatrix { get; set; }

        public string IdValue { get; set; }
    }
}
