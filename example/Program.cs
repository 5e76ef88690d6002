/*
 * Runs one job per command-line verb against the AcquireX parts that MEF composes. Main checks the
 * verb and the argument count, then builds a container over three assemblies. From that container
 * it takes the CSV export manager and the Xsld file manager. "templates" prints a study's template
 * names and shared files. "import" reads a CSV experiment, prints it as JSON and can write it back
 * out. "submit" imports, reads settings JSON and prints the experiment built for submission. Exit
 * codes are 0 for success, 1 for a failed import or a null build, and 2 for bad arguments.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.Service.ImplAcquireX;
using BrimerelFisher.Xcalibur.Service.Stubs;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrimerelFisher.Xcalibur.Service.Example
{
    /// <summary>
    /// Does the host's part: composes the library's parts with the stand-ins in stubs/ and runs one
    /// job a verb.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Argument counts include the verb: import takes 3 or 4 arguments, templates takes 5 and
        /// submit takes 8.
        /// </summary>
        private const string Usage = "usage: import TYPE in.csv [out.csv]"
            + " | templates EXPFOLDER SHAREDFOLDER STUDY PATTERN"
            + " | submit TYPE in.csv settings.json EXPFOLDER SHAREDFOLDER STUDY PATTERN";

        public static int Main(string[] args)
        {
            string verb = args.FirstOrDefault();
            // Needs a starting value because the templates branch never calls TryParse, and that
            // branch never reads it.
            AcquireXExperimentType experimentType = AcquireXExperimentType.Legacy;
            // The length test runs first, so args[1] exists before TryParse reads it. TryParse is
            // case-sensitive and also accepts numbers, so both "DeepScan" and "2" give DeepScan.
            bool known = (verb == "import" && (args.Length == 3 || args.Length == 4) && Enum.TryParse(args[1], out experimentType))
                || (verb == "templates" && args.Length == 5)
                || (verb == "submit" && args.Length == 8 && Enum.TryParse(args[1], out experimentType));
            if (!known)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            // Disposing the container releases the composed parts when each verb finishes.
            using (CompositionContainer container = CreateContainer())
            {
                IAcquireXExportManager exportManager = container.GetExportedValue<IExportImportFactory>()
                    .GetAcquireXExportManager(ExportFormat.CSV);
                IXsldFileManager fileManager = container.GetExportedValue<IXsldFileManager>();

                if (verb == "templates")
                {
                    Tuple<string[], string[]> templates = fileManager.GetExperimentTemplates(args[1], args[2], args[3], args[4]);
                    Console.WriteLine("Experiment templates:");
                    Console.WriteLine(string.Join(Environment.NewLine, templates.Item1));
                    Console.WriteLine("Shared files:");
                    Console.WriteLine(string.Join(Environment.NewLine, templates.Item2));
                    return 0;
                }

                // A null experiment means the import failed, and errorMessage holds the reason.
                AcquireXExperiment experiment = exportManager.ImportExperiment(experimentType, args[2], out string errorMessage);
                if (experiment == null)
                {
                    Console.WriteLine(errorMessage);
                    return 1;
                }

                if (verb == "import")
                {
                    // StringEnumConverter prints enum values by name, so ExperimentType shows as
                    // "DeepScan" rather than 2.
                    Console.WriteLine(JsonConvert.SerializeObject(experiment, Formatting.Indented, new StringEnumConverter()));
                    if (args.Length == 4)
                    {
                        Console.WriteLine(exportManager.ExportExperiment(args[3], experiment));
                    }
                    return 0;
                }

                string[] sharedFiles = fileManager.GetExperimentTemplates(args[4], args[5], args[6], args[7]).Item2;
                var settings = JsonConvert.DeserializeObject<AcquireXSubmissionSettings>(File.ReadAllText(args[3]));
                // The device family, device and model are left empty. The first shared file, or an
                // empty string when there is none, is passed as the action-details argument.
                var built = fileManager.BuildExperimentForSubmit(experiment, settings, string.Empty, string.Empty,
                    string.Empty, sharedFiles.FirstOrDefault() ?? string.Empty);
                Console.WriteLine(JsonConvert.SerializeObject(built, Formatting.Indented));
                return built == null ? 1 : 0;
            }
        }

        /// <summary>
        /// A container over the library's assembly and the stand-ins, as the host service builds it.
        /// </summary>
        public static CompositionContainer CreateContainer()
        {
            var catalog = new AggregateCatalog(
                new AssemblyCatalog(typeof(ImplAcquireXSink).Assembly),
                new AssemblyCatalog(typeof(StandardErrorLogger).Assembly),
                new AssemblyCatalog(typeof(AuditTrailManager).Assembly));
            return new CompositionContainer(catalog);
        }
    }
}
