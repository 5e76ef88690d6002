/*
 * The injection members passed to IAcqXMethodCloneProvider.Clone; the submission-side Injection
 * implements it.
 */
namespace Brimerel.Xcalibur.Common.Models.Experiment
{
    public interface IInjection
    {
        string Type { get; set; }

        string Ms2TemplateMethodFullPath { get; set; }

        string FullPathToInstrumentMethodFilenameWithExtension { get; set; }

        bool FromLegacySequenceEditor { get; set; }
    }
}
