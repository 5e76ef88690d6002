/*
 * Builds a sample id string for a sample type from IdInfo entries. With no list the id is "1".
 * With no matching entry it is the raw IdValue of the "0" entry, or null if that entry is missing.
 * A matching IdValue is split on spaces. A single token is read as an integer, falling back to 1.
 * Two or more tokens produce the first token, a space, and either the supplied id number or "1".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    public class AcqXSampleIdProvider : IAcqXSampleIdProvider
    {
        public string GetIdName(int idNumber, int sampleType, List<IdInfo> sampleIdInfos)
        {
            if (sampleIdInfos == null)
            {
                return "1";
            }

            string defaultValue = sampleIdInfos.FirstOrDefault(x => x.Name.Equals("0"))?.IdValue;
            foreach (IdInfo idInfo in sampleIdInfos)
            {
                if (idInfo.Name.Equals(sampleType.ToString()))
                {
                    return OperationParser(idNumber, idInfo.IdValue);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Worked examples: "5" gives "5" and "abc" gives "1". "ID {n}" with idNumber 7 gives "ID
        /// 7", and "ID x" gives "ID 1". An empty value gives "1", and tokens after the second are
        /// dropped.
        /// </summary>
        private string OperationParser(int idNumber, string operationString)
        {
            string splitValue = " ";
            string[] splitChar = { splitValue };
            string[] nameParts = operationString.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
            string partName = string.Empty;
            string partOne = string.Empty;
            if (nameParts.Length == 1)
            {
                partName = nameParts[0];
            }

            if (nameParts.Length >= 2)
            {
                partName = nameParts[0];
                partOne = nameParts[1];
            }

            int value = 1;// default id value
            if (string.IsNullOrEmpty(partOne))
            {
                if (!string.IsNullOrEmpty(partName))
                {
                    if (!int.TryParse(partName, out value))
                    {
                        value = 1;
                    }
                }

                return value.ToString();
            }

            string tmpValue = "1";// default id value
            // Any brace in the second token counts as a placeholder for the id number.
            if (partOne.IndexOfAny("{}".ToCharArray()) != -1)
            {
                tmpValue = idNumber.ToString(); 
            }

            return partName + splitValue + tmpValue;
        }
    }
}
