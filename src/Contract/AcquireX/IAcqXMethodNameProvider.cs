/*
 * Builds a method path without extension from the folder, the blank and MS2 methods, the raw file
 * name and the MethodNameInfo format rules, by sample type.
 */
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IAcqXMethodNameProvider
    {
        string GetFullPathNameWithoutExtension(int sampleType, string filePath, string blankMethod,
            string ms2Method, string rawFileNameWithoutExtension, List<MethodNameInfo> methodNameInfos);
    }
}
