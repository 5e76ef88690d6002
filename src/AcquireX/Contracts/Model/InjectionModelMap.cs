using CsvHelper.Configuration;

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    /// <summary>
    /// The injection columns of an AgileDataStrategy experiment, which start with the group id.
    /// </summary>
    public sealed class InjectionModelMap : ClassMap<Injection>
    {
        public InjectionModelMap()
        {
            Map(m => m.GroupId);
            Map(m => m.Name);
            Map(m => m.SampleType);
            Map(m => m.Matrix);
            Map(m => m.AcquireXSampleType);
            Map(m => m.VialPosition);
            Map(m => m.InjVol);
            Map(m => m.InstMethod);
            Map(m => m.Comment);
        }
    }
}
