/*
 * Returns a block id for a sample type and matrix flag, advancing a running counter that is seeded
 * by the constructor. The first matching entry's IdValue, of the form "text+n", adds n to the
 * counter and returns the new total, so repeated calls keep advancing it. When nothing matches,
 * the integer parsed from the "0" entry is returned, or 1 if that is missing or not numeric; this
 * default never touches the counter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    public class AcqXBlockProvider : IAcqXBlockProvider
    {
        /// <summary>
        /// Running block id. It persists across GetId calls for the life of the instance.
        /// </summary>
        private int _idNumber;

        public AcqXBlockProvider(int idNumber)
        {
            _idNumber = idNumber;
        }

        public int GetId(int sampleType, bool isMatrix, List<IdInfo> blockInfos)
        {
            int defaultValue = 1;
            if (blockInfos == null)
            {
                return defaultValue;
            }

            string defaultValueString = blockInfos.FirstOrDefault(x => x.Name.Equals("0"))?.IdValue;
            if (defaultValueString != null)
            {
                if (!int.TryParse(defaultValueString, out defaultValue))
                {
                    defaultValue = 1;
                }
            }

            foreach (IdInfo idInfo in blockInfos)
            {
                if (idInfo.Name.Equals(sampleType.ToString()))
                {
                    if(idInfo.IsMatrix.Equals(isMatrix))
                    return OperationParser(idInfo.IdValue);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Worked example: with _idNumber at 5, "blk+2" returns 7 and the next call returns 9.
        /// "blk" and "blk+" return 5 unchanged, and "blk+x" adds 0. Splitting keeps empty entries,
        /// so "+2" still reads its second part as 2.
        /// </summary>
        private int OperationParser(string operationString)
        {
            string[] splitChar = { "+" };
            string[] nameParts = operationString.Split(splitChar, StringSplitOptions.None);
            string idString = string.Empty;
            if (nameParts.Length >= 2)
            {
                idString = nameParts[1];
            }
            int idValue = 0;
            if (string.IsNullOrEmpty(idString))
            {
                return _idNumber;
            }

            if (!string.IsNullOrEmpty(idString))
            {
                if (!int.TryParse(idString, out idValue))
                {
                    idValue = 0;
                }
            }

            _idNumber = _idNumber + idValue;

            return _idNumber;
        }
    }
}
