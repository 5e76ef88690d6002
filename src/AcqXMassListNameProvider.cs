/*
 * Chooses a mass list file name for a sample type and matrix flag from ApiInfo entries. GetName
 * and GetNextName behave identically: each finds the first entry matching the sample type string
 * and the IsMatrix flag, or else returns the raw value of the "0" entry. A matched ApiValue has
 * the form "operation,condition". The operations GetName and GetNextName build
 * "CombinedList{n}.xml". Here n comes from the second whitespace-separated token of the sample id,
 * plus one for GetNextName. Any other operation text is returned literally as the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    public class AcqXMassListNameProvider : IAcqXMassListNameProvider
    {
        /// <summary>
        /// Composite format whose {0} receives the list number.
        /// </summary>
        private const string CombinedListName = "CombinedList{0}.xml";

        /// <summary>
        /// Splitting with a null separator splits on whitespace, so "ID 3" gives 3. A null, empty
        /// or one-token id gives 1. A second token that is not numeric makes Convert.ToInt32 throw.
        /// </summary>
        private static int GetSampleIdCount(string sampleId)
        {
            string[] idParts = sampleId?.Split((string [])null, StringSplitOptions.RemoveEmptyEntries);
            int idNumber = 1;
            if (idParts != null && idParts.Length >= 2)
            {
                idNumber = Convert.ToInt32(idParts[1]);
            }

            return idNumber;
        }

        public string GetName(int sampleType, bool isMatrix, string sampleId, List<ApiInfo> massListInfos)
        {
            if (massListInfos == null)
            {
                return string.Empty;
            }

            string defaultValue = massListInfos.FirstOrDefault(x => x.Name.Equals("0"))?.ApiValue;

            foreach (ApiInfo apiInfo in massListInfos)
            {
                if (apiInfo.Name.Equals(sampleType.ToString()))
                {
                    if (apiInfo.IsMatrix.Equals(isMatrix))
                        return OperationParser(sampleId, apiInfo.ApiValue);
                }
            }

            return defaultValue;
        }

        public string GetNextName(int sampleType, bool isMatrix, string sampleId, List<ApiInfo> massListInfos)
        {
            if (massListInfos == null)
            {
                return string.Empty;
            }

            string defaultValue = massListInfos.FirstOrDefault(x => x.Name.Equals("0"))?.ApiValue;

            foreach (ApiInfo apiInfo in massListInfos)
            {
                if (apiInfo.Name.Equals(sampleType.ToString()))
                {
                    if (apiInfo.IsMatrix.Equals(isMatrix))
                        return OperationParser(sampleId, apiInfo.ApiValue);
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// Worked example with sampleId "ID 3": "GetName,SampleId" gives CombinedList3.xml and
        /// "GetNextName,SampleId" gives CombinedList4.xml. "GetName" alone gives CombinedList1.xml
        /// and "GetNextName" alone gives CombinedList2.xml. "Mine.xml" comes back as is.
        /// </summary>
        private string OperationParser(string sampleId, string operationString)
        {
            string[] splitChar = { "," };
            string[] nameParts = operationString.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
            string operation = string.Empty;
            string idCondition = string.Empty;
            if (nameParts.Length == 1)
            {
                operation = nameParts[0];
            }
            if (nameParts.Length >= 2)
            {
                operation = nameParts[0];
                idCondition = nameParts[1];
            }

            if (string.IsNullOrEmpty(idCondition))
            {
                if (!string.IsNullOrEmpty(operation))
                {
                    if (operation.Equals("GetName"))
                    {
                        return GetName("");
                    }
                    if (operation.Equals("GetNextName"))
                    {
                        // The empty id counts as 1, so the result is always CombinedList2.xml.
                        return GetNextName(string.Empty);
                    }
                    return operation;
                }
            }
            else
            {
                if (operation.Equals("GetName"))
                {
                    if (idCondition.Equals("SampleId"))
                    {
                        return GetName(sampleId);
                    }
                }
                else if (operation.Equals("GetNextName"))
                {
                    if (idCondition.Equals("SampleId"))
                    {
                        return GetNextName(sampleId);
                    }
                }
            }
                    
            // This is reached when a condition is not "SampleId", so "GetName,Other" returns the
            // text "GetName". An empty operationString leaves no parts and returns an empty
            // string.
            return operation;
        }

        /// <summary>
        /// An id that is blank or only whitespace keeps the list number at 1 without parsing.
        /// </summary>
        private string GetName(string sampleId = "")
        {
            int listNumber = 1;
            if (!string.IsNullOrWhiteSpace(sampleId))
            {
                listNumber = GetSampleIdCount(sampleId);
            }
            
            return string.Format(CombinedListName, listNumber);
        }

        private string GetNextName(string sampleId)
        {
            int listNumber = GetSampleIdCount(sampleId);

            return string.Format(CombinedListName, ++listNumber);
        }
    }
}
