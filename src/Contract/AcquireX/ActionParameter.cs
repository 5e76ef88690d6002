/*
 * One parameter name of an action, listed in ActionDetail.Parameters.
 */
namespace BrimerelFisher.Xcalibur.Service.Contract.AcquireX
{
    public class ActionParameter
    {
        public string Name { get; set; }
    }
}
