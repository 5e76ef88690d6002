/*
 * For ID-type injections not from the legacy sequence editor, copies the MS2 template method file
 * over the injection's instrument method file. When a sim source folder is given, both ends of the
 * copy move into that folder. The source becomes steroid.meth there, and the destination keeps the
 * instrument method's file name. Other injection types and legacy injections are left untouched.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;
using Brimerel.Xcalibur.Common.Models.Experiment;
using IInjection = Brimerel.Xcalibur.Common.Models.Experiment.IInjection;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    [Export(typeof (IAcqXMethodCloneProvider))]       
    public class AcqXMethodCloneProvider : IAcqXMethodCloneProvider               
    {      
        public void Clone(IInjection injection, string simSourceLocation)
        {
            // Only the exact, case-sensitive type string "ID" triggers a copy.
            if (injection.Type == "ID")
            {
                var ms2MethodPath = injection.Ms2TemplateMethodFullPath;
                var methPath = injection.FullPathToInstrumentMethodFilenameWithExtension;
                if (!injection.FromLegacySequenceEditor)
                {
                    // use simsourceLocation method when NOT from Legacy
                    // clone steroid.meth as the sample method.
                    if (!string.IsNullOrWhiteSpace(simSourceLocation))
                    {
                        string clonedFileName = "steroid.meth";
                        string clonableFileName = Path.GetFileName(methPath);
                        ms2MethodPath = Path.Combine(simSourceLocation, clonedFileName);
                        // Path.GetFileName returns null only for a null path; in that case
                        // methPath keeps its original value.
                        if (clonableFileName != null) methPath = Path.Combine(simSourceLocation, clonableFileName);
                    }

                    // The copy overwrites an existing destination. Failures are not caught here
                    // and reach the caller.
                    File.Copy(ms2MethodPath, methPath, true);
                }
            }
        }
    }          
}
