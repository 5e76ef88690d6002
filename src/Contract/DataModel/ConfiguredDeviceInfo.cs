namespace BrimerelFisher.Xcalibur.Service.Contract.DataModel
{
    /// <summary>
    /// A device of the instrument configuration; instruments in use are matched to it by
    /// Description.
    /// </summary>
    public class ConfiguredDeviceInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsAutosampler { get; set; }
    }
}
