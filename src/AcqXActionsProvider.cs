/*
 * Looks up a pre or post action value for a sample type and matrix flag in a list of ActionInfo
 * entries, and lists the parameter names of an action detail. Both lookups scan the list in order
 * and return the first entry whose Name is the sample type's decimal string and whose IsMatrix
 * equals the flag. When no entry matches, they fall back to the value of the entry named "0".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    public class AcqXActionsProvider : IAcqXActionsProvider
    {
        public string GetPreActionName(int sampleType, bool isMatrix, List<ActionInfo> actions)
        {
            if (actions == null)
            {
                return string.Empty;
            }

            // The fallback is null when there is no "0" entry, and it is returned as stored,
            // without passing through OperationParser.
            string defaultValue = actions.FirstOrDefault(x => x.Name.Equals("0"))?.PreValue;
            foreach (ActionInfo actionInfo in actions)
            {
                // For example, sampleType 3 matches Name "3". An entry with that name but the
                // other IsMatrix value is skipped, and the scan goes on.
                if (actionInfo.Name.Equals(sampleType.ToString()))
                {
                    if(actionInfo.IsMatrix.Equals(isMatrix))
                    return OperationParser(actionInfo.PreValue);
                }
            }
            return defaultValue;
        }

        public string GetPostActionName(int sampleType, bool isMatrix, List<ActionInfo> actions)
        {
            if (actions == null)
            {
                return string.Empty;
            }
            string defaultValue = actions.FirstOrDefault(x => x.Name.Equals("0"))?.PostValue;
            foreach (ActionInfo actionInfo in actions)
            {
                if (actionInfo.Name.Equals(sampleType.ToString()))
                {
                    if(actionInfo.IsMatrix.Equals(isMatrix))
                    return OperationParser(actionInfo.PostValue);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns its input unchanged, so a matched value comes back exactly as stored.
        /// </summary>
        private string OperationParser(string operationString)
        {
            return operationString;
        }

        public List<string> GetAllParameterNames(ActionDetail actionDetail)
        {
            var outputList = new List<string>();
            
            // A null Parameters collection yields an empty list. Null items and items with null
            // names are skipped.
            if (actionDetail.Parameters != null)
            {
                foreach (var item in actionDetail.Parameters)
                {
                    if (item?.Name != null) outputList.Add(item.Name);
                }
            }

            return outputList;
        }
    }
}
