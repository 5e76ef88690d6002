/*
 * Picks an injection's pre and post action names from ActionInfo rules by sample type and matrix
 * flag, and lists an action's parameter names.
 */
using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public interface IAcqXActionsProvider
    {
        string GetPreActionName(int sampleType, bool isMatrix, List<ActionInfo> actions);

        string GetPostActionName(int sampleType, bool isMatrix, List<ActionInfo> actions);

        List<string> GetAllParameterNames(ActionDetail actionDetail);
    }
}
