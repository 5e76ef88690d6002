namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    /// <summary>
    /// A template rule for a flag of a sample type; IdNumber holds the condition, e.g. "min:3".
    /// </summary>
    public class BoolInfo
    {
        public string Name { get; set; }

        public string IdNumber { get; set; }

        public bool BoolValue { get; set; }
    }
}
