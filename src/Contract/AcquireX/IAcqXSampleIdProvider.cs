/*
 * Gives a sample id name from IdInfo rules by id number and sample type.
 */
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IAcqXSampleIdProvider
    {
        string GetIdName(int idNumber, int sampleType, List<IdInfo> sampleIdInfos);
    }
}
