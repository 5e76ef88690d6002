/*
 * Decides whether to append for a given id number and sample type, using a list of BoolInfo
 * entries. The default is true; an entry named "0" replaces it with its BoolValue. The first entry
 * whose Name is the sample type's string then settles the answer. Its IdNumber holds a rule of the
 * form "operation:number". Only the operation "min" with an id number at or above that number
 * yields the entry's own BoolValue; every other case yields the default. Matching here ignores the
 * matrix flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    public class AcqXAppendProvider : IAcqXAppendProvider
    {
        public bool IsAppend(int idNumber, int sampleType, List<BoolInfo> appendInfos)
        {
            if (appendInfos == null)
            {
                return true;
            }

            bool appendDefault = true;
            BoolInfo appendInfo = appendInfos.FirstOrDefault(x => x.Name.Equals("0"));
            if (appendInfo != null)
            {
                appendDefault = appendInfo.BoolValue;
            }
            foreach (BoolInfo appendBoolInfo in appendInfos)
            {
                if (appendBoolInfo.Name.Equals(sampleType.ToString()))
                {
                    return OperationParser(idNumber, appendBoolInfo.IdNumber, appendBoolInfo.BoolValue,
                        appendDefault);
                }
            }

            return appendDefault;
        }

        /// <summary>
        /// Worked example: with operationString "min:3", idNumber 4 returns isAppend and idNumber 2
        /// returns defaultValue. A bare "min" has no condition, so it also returns defaultValue.
        /// </summary>
        private bool OperationParser(int idNumber, string operationString, bool isAppend,
            bool defaultValue)
        {
            string[] splitChar = { ":" };
            // Because empty entries are removed, "min:" yields a single part and so has no
            // condition.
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

            if (string.IsNullOrEmpty(idCondition)) return defaultValue;

            // A condition that is not an integer, as in "min:x", is treated as 2.
            if (!int.TryParse(idCondition, out int startCondition))
                startCondition = 2;

            if (operation.Equals("min") && (idNumber >= startCondition))
                return isAppend;
            return defaultValue;
        }
    }
}
