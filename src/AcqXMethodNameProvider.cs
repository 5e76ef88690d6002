/*
 * Builds a method file path without extension from a format string of underscore-separated tokens.
 * The tokens {blankmethod}, {msnmethod}, {rawname} and {idstring} are replaced, ignoring case. Any
 * other token is kept as literal text, and the parts are rejoined with "_". The format of the "0"
 * entry, or "{blankmethod}" when that entry is missing, is always converted first. The first entry
 * matching the sample type then replaces that result. Each {idstring} consumes a value from an
 * instance counter, so the default conversion advances it even when a type entry wins.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    public class AcqXMethodNameProvider : IAcqXMethodNameProvider
    {
        /// <summary>
        /// Counter behind {idstring}. It starts at 0, so the first id is "01", and it keeps growing
        /// across calls on the same instance.
        /// </summary>
        private int _idNumber;

        public AcqXMethodNameProvider()
        {
            _idNumber = 0;
        }
        public string GetFullPathNameWithoutExtension(int sampleType, string filePath, string blankMethod,
            string ms2Method, string rawFileNameWithoutExtension, List<MethodNameInfo> methodNameInfos)
        {
            string blankMethodWithoutExtension = Path.GetFileNameWithoutExtension(blankMethod);
            string ms2MethodWithoutExtension = Path.GetFileNameWithoutExtension(ms2Method);
            string methodFileName = string.Empty;

            string filePathAndName = Path.Combine(filePath, blankMethodWithoutExtension);
            // With no format list the blank method's name is used, as happens with a missing "0"
            // entry.
            if (methodNameInfos == null)
            {
                return filePathAndName;
            }

            // A missing "0" entry falls back to the blank method, as with no format list.
            string formatString = methodNameInfos.FirstOrDefault(x => x.Name.Equals("0"))?.Format ?? "{blankmethod}";
            string[] blankOperation = OperationParser(formatString);
            methodFileName = ConvertPartsToName(blankMethodWithoutExtension,
                ms2MethodWithoutExtension, rawFileNameWithoutExtension, blankOperation);
            filePathAndName = Path.Combine(filePath, methodFileName);

            // Worked example: default "{rawname}_{idstring}" with type entry
            // "{blankmethod}_{idstring}" and blank method Blank.meth. The default consumes 01, the
            // type entry consumes 02, and the result is filePath combined with "Blank_02".
            // Matching ignores the matrix flag.
            foreach (MethodNameInfo methodNameInfo in methodNameInfos)
            {
                if (methodNameInfo.Name.Equals(sampleType.ToString()))
                {
                    string[] operation = OperationParser(methodNameInfo.Format);
                    methodFileName = ConvertPartsToName(blankMethodWithoutExtension,
                        ms2MethodWithoutExtension, rawFileNameWithoutExtension, operation);
                    return Path.Combine(filePath, methodFileName);
                }
            }

            return filePathAndName;
        }

        private string ConvertPartsToName(string blankMethod, string ms2Method,
            string rawFileNameWithoutExtension, string[] nameParts)
        {
            // Worked example: "{blankmethod}_{rawname}_{idstring}" with blank Blank.meth, raw name
            // S1 and a fresh counter gives "Blank_S1_01".
            for (int i = 0; i < nameParts.Length; i++)
            {
                if (nameParts[i].ToLower().Equals("{blankmethod}"))
                {
                    nameParts[i] = blankMethod;
                }
                else if (nameParts[i].ToLower().Equals("{msnmethod}"))
                {
                    nameParts[i] = ms2Method;
                }
                else if (nameParts[i].ToLower().Equals("{rawname}"))
                {
                    nameParts[i] = rawFileNameWithoutExtension;
                }
                else if (nameParts[i].ToLower().Equals("{idstring}"))
                {
                    _idNumber++;
                    // "D2" pads to at least two digits, so 7 becomes "07" and 100 stays "100".
                    nameParts[i] = _idNumber.ToString("D2");
                }
            }

            StringBuilder fileName = new StringBuilder();
            int j = 0;
            foreach (var item in nameParts)
            {
                fileName.Append(item);
                j++;
                if (j < nameParts.Length)
                {
                    fileName.Append("_");
                }
            }
            return fileName.ToString();
        }

        private string[] OperationParser(string operationString)
        {
            string[] splitChar = { "_" };
            // Empty entries are removed, so "a__b" gives two parts and rejoins as "a_b".
            return operationString.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
