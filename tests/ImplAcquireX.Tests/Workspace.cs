/*
 * Gives each test a temporary folder with four method files, plus the parts composed by the
 * example program's CreateContainer. From that container it takes the CSV export manager and the
 * file manager. The sample experiment texts use {m} and {root} placeholders, and WriteCsv and Fill
 * replace them with the folder, so the same text works in any run. Tests in the assembly run one
 * at a time, because some swap Console.Error or set an environment variable, and both are shared
 * by the whole process.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX.Tests
{
    /// <summary>
    /// A temporary folder with method files and experiment CSVs, and the parts composed as the
    /// example composes them.
    /// </summary>
    public sealed class Workspace : IDisposable
    {
        /// <summary>
        /// Parameter columns shared by the samples. The AgileDataStrategy text puts GroupId before
        /// them and MzTolerance after them.
        /// </summary>
        public const string ParamHeader = "FullScanMethod,MsnTemplateMethod,ExclusionIntensityFactor,SelectedPreferredIons,"
            + "ExclusionWindowSeconds,AutomaticallyAddIsotopes,ExclusionPeakWindowExtension,InclusionPeakWindowExtension,"
            + "InclusionIntensityFactor,ExclusionListIntensityThreshold,InclusionListIntensityThreshold";

        /// <summary>
        /// Injection columns. The AgileDataStrategy rows add a leading GroupId, and the last
        /// column, Comment, may be empty.
        /// </summary>
        public const string InjectionHeader = "Name,SampleType,Matrix,AcquireXSampleType,VialPosition,InjVol,InstMethod,Comment";

        /// <summary>
        /// Two parameter groups and six template rows split between them, with no standard section.
        /// </summary>
        public static readonly string Ads = Header("AgileDataStrategy", "AdsExperiment")
            + "ExperimentParameters\nGroupId," + ParamHeader + ",MzTolerance\n"
            + "1,{m}Full1.meth,{m}Msn1.meth,3,[M+H]+,10,True,2,3,4,10000,20000,5\n"
            + "2,{m}Full2.meth,{m}Msn2.meth,5,[M-H]-,15,False,1,2,6,5000,8000,3\n\n"
            + "AcquireXTemplateInjections\nGroupId," + InjectionHeader + "\n"
            + "1,MatrixBlank_01,1,True,None,1:A1,2,{m}Full1.meth,solvent and matrix\n"
            + "1,QC_01,2,False,MeasureCalibrationResponse,1:A2,2,{m}Msn1.meth,\n"
            + "1,Sample_01,3,False,None,1:A3,2,{m}Full1.meth,\n"
            + "1,Sample_02,3,False,None,1:A4,2,{m}Full1.meth,\n"
            + "2,Blank_02,1,False,None,1:B1,2,{m}Full2.meth,\n"
            + "2,Sample_03,3,False,ReliabilityRun,1:B2,2.5,{m}Msn2.meth,last one\n\n";

        /// <summary>
        /// One group without a GroupId column, three template rows, and a "Standard Injections"
        /// section of two rows.
        /// </summary>
        public static readonly string DeepScan = Header("DeepScan", "DeepScanExperiment")
            + "ExperimentParameters\n" + ParamHeader + "\n"
            + "{m}Full1.meth,{m}Msn1.meth,4,[M+Na]+,12.5,True,2,3,5,20000,30000\n\n"
            + "AcquireXTemplateInjections\n" + InjectionHeader + "\n"
            + "Blank_01,1,False,None,1:A1,2,{m}Full1.meth,\n"
            + "QC_01,2,False,None,1:A2,2,{m}Full1.meth,\n"
            + "QC_02,2,False,ReliabilityRun,1:A3,2,{m}Msn1.meth,\n\n"
            + "Standard Injections\n" + InjectionHeader + "\n"
            + "Wash_01,4,False,None,2:A1,5,{m}Full1.meth,rinse\n"
            + "Blank_Std,1,False,None,2:A2,5,{m}Msn1.meth,\n";

        /// <summary>
        /// Leaves out several parameter columns, the inclusion ones among them, and has one
        /// template row and one standard row.
        /// </summary>
        public static readonly string Ipe = Header("Ipe", "IpeExperiment")
            + "ExperimentParameters\nFullScanMethod,MsnTemplateMethod,ExclusionIntensityFactor,ExclusionWindowSeconds,"
            + "AutomaticallyAddIsotopes,ExclusionPeakWindowExtension,ExclusionListIntensityThreshold\n"
            + "{m}Full1.meth,{m}Msn1.meth,3,10,True,0,10000\n\n"
            + "AcquireXTemplateInjections\n" + InjectionHeader + "\n"
            + "Sample_01,3,False,None,1:A1,1,{m}Full1.meth,\n\n"
            + "Standard Injections\n" + InjectionHeader + "\n"
            + "QC_Std,2,False,None,2:A1,5,{m}Full1.meth,\n";

        public Workspace()
        {
            // Each workspace gets a new, uniquely named folder under the temp path, so workspaces
            // never share files.
            Root = Directory.CreateTempSubdirectory("acqx-tests").FullName;
            foreach (var method in new[] { "Full1", "Msn1", "Full2", "Msn2" })
            {
                // Each method file holds its own name, so a test can tell from a copy's content
                // which method it came from.
                File.WriteAllText(Path.Combine(Root, method + ".meth"), method);
            }
            Container = Program.CreateContainer();
            CsvManager = Container.GetExportedValue<IExportImportFactory>().GetAcquireXExportManager(ExportFormat.CSV);
            FileManager = Container.GetExportedValue<IXsldFileManager>();
        }

        public string Root { get; }

        public CompositionContainer Container { get; }

        public IAcquireXExportManager CsvManager { get; }

        public IXsldFileManager FileManager { get; }

        public static string Header(string type, string name)
        {
            // Six key-value lines followed by a blank line. ExperimentName also names the folder
            // that the build writes into under the storage folder.
            return "Version,1.0\nExperimentType," + type + "\nStorageFolder,{root}\nExperimentName," + name
                + "\nUseNameExtension,False\nIsDisplayCommentColumn,True\n\n";
        }

        /// <summary>
        /// Writes the CSV with its placeholders filled in, and returns its path.
        /// </summary>
        public string WriteCsv(string text)
        {
            // A new GUID per file lets one test write several CSVs into the same folder.
            string path = Path.Combine(Root, Guid.NewGuid() + ".csv");
            File.WriteAllText(path, Fill(text));
            return path;
        }

        public string Fill(string text)
        {
            // "{m}" becomes the folder plus "/", so "{m}Full1.meth" names a method file that the
            // constructor wrote.
            return text.Replace("{m}", Root + "/").Replace("{root}", Root);
        }

        public AcquireXExperiment Import(AcquireXExperimentType type, string text)
        {
            AcquireXExperiment experiment = CsvManager.ImportExperiment(type, WriteCsv(text), out string errorMessage);
            // The import's error message becomes the assertion message, so a failed import shows
            // why it failed.
            Assert.True(experiment != null, errorMessage);
            return experiment;
        }

        public void Dispose()
        {
            // The container is disposed first, then the folder is deleted along with everything
            // the test and the build wrote.
            Container.Dispose();
            Directory.Delete(Root, true);
        }
    }
}
