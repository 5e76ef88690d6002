/*
 * Decides an injection's append flag from BoolInfo rules by id number and sample type.
 */
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IAcqXAppendProvider
    {
        bool IsAppend(int idNumber, int sampleType, List<BoolInfo> appendInfos);
    }
}
