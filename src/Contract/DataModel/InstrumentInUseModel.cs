/*
 * An instrument offered for a submission, with in-use and selected flags and an index.
 */
namespace BrimerelFisher.Xcalibur.Service.Contract.DataModel
{
    public class InstrumentInUseModel
    {
        public string Name { get; set; }

        public bool InUse { get; set; }

        public bool Selected { get; set; }

        public int Index { get; set; }
    }
}
