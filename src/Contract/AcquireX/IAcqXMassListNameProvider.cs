/*
 * Gives the current and next mass list names from ApiInfo rules by sample type, matrix flag and
 * sample id.
 */
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IAcqXMassListNameProvider
    {
        string GetName(int sampleType, bool isMatrix, string sampleId, List<ApiInfo> massListInfos);

        string GetNextName(int sampleType, bool isMatrix, string sampleId, List<ApiInfo> massListInfos);
    }
}
