/*
 * Gives a block id from IdInfo rules by sample type and matrix flag.
 */
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IAcqXBlockProvider
    {
        int GetId(int sampleType, bool isMatrix, List<IdInfo> blockInfos);
    }
}
