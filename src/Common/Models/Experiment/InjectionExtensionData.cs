/*
 * Extra data attached to a submitted injection; it holds only comment text.
 */
namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    public class InjectionExtensionData
    {
        public string Comment { get; set; }
    }
}
