using CsvHelper.Configuration;

namespace BrimerelFisher.Xcalibur.AcquireX.Contracts.Model
{
    /// <summary>
    /// The injection columns of the single-group experiment types, which have no group id.
    /// </summary>
    public sealed class LegacyExperimentInjectionMap : ClassMap<Injection>
    {
        public LegacyExperimentInjectionMap()
        {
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
