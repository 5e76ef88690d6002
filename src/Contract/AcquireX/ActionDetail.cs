using System.Collections.Generic;

namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    /// <summary>
    /// What an action takes: its mode and the names of its parameters.
    /// </summary>
    public class ActionDetail
    {
        public bool IsInclusionMode { get; set; }

        public List<ActionParameter> Parameters { get; set; }
    }
}
