namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    /// <summary>
    /// A template rule naming the operation that builds a value of a sample type, such as a mass
    /// list name.
    /// </summary>
    public class ApiInfo
    {
        public string Name { get; set; }

        public bool IsMatrix { get; set; }

        public string ApiValue { get; set; }
    }
}
