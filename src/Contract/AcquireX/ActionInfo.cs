namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    /// <summary>
    /// A template rule for the pre and post action names of a sample type.
    /// </summary>
    public class ActionInfo
    {
        public string Name { get; set; }

        public bool IsMatrix { get; set; }

        public string PreValue { get; set; }

        public string PostValue { get; set; }
    }
}
