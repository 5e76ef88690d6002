namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    /// <summary>
    /// A row of an AcquireX experiment; SampleType holds a SampleType code.
    /// </summary>
    public class Injection
    {
        public string GroupId { get; set; }

        public string Name { get; set; }

        public int SampleType { get; set; }

        public bool Matrix { get; set; }

        public AcquireXSampleType AcquireXSampleType { get; set; }

        public string VialPosition { get; set; }

        public double InjVol { get; set; }

        public string InstMethod { get; set; }

        public string Comment { get; set; }

        public string SequenceItemType { get; set; }
    }
}
