/*
 * Tests CSV import and export of experiments through the manager that Workspace composes. Each
 * test writes one of the Workspace sample texts with its placeholders filled in, imports it, and
 * checks either the experiment or the error message. Failure cases change the AgileDataStrategy
 * text with a single find and replace, so each case breaks one thing in an otherwise valid file. A
 * failed import returns null and sets the out message.
 */
using System.IO;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.Localization;
using Newtonsoft.Json;
using Xunit;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX.Tests
{
    public class AcquireXCsvManagerTests
    {
        /// <summary>
        /// Each pair runs the round trip once, using the type that its sample header declares.
        /// </summary>
        public static TheoryData<AcquireXExperimentType, string> Experiments => new TheoryData<AcquireXExperimentType, string>
        {
            { AcquireXExperimentType.AgileDataStrategy, Workspace.Ads },
            { AcquireXExperimentType.DeepScan, Workspace.DeepScan },
            { AcquireXExperimentType.Ipe, Workspace.Ipe }
        };

        [Theory]
        [MemberData(nameof(Experiments))]
        public void ExportWritesBackWhatImportRead(AcquireXExperimentType type, string csv)
        {
            using (var workspace = new Workspace())
            {
                AcquireXExperiment imported = workspace.Import(type, csv);
                string exportPath = Path.Combine(workspace.Root, "export.csv");

                // Export reports its outcome as text, and "ExportSuccess" is expected when the
                // file is written.
                Assert.Equal("ExportSuccess", workspace.CsvManager.ExportExperiment(exportPath, imported));

                // The written file holds real paths, so it is compared with the filled text. CRLF
                // becomes "\n" so the check holds whichever line ending the export writes.
                Assert.Equal(workspace.Fill(csv), File.ReadAllText(exportPath).Replace("\r\n", "\n"));
                AcquireXExperiment reimported = workspace.CsvManager.ImportExperiment(type, exportPath, out _);
                // Comparing the JSON forms checks every serialized property of both experiments at
                // once.
                Assert.Equal(JsonConvert.SerializeObject(imported), JsonConvert.SerializeObject(reimported));
            }
        }

        [Fact]
        public void ExportReportsAFileThatCannotBeWritten()
        {
            using (var workspace = new Workspace())
            {
                AcquireXExperiment experiment = workspace.Import(AcquireXExperimentType.DeepScan, Workspace.DeepScan);

                // The folder "missing" does not exist, so the write fails and the default export
                // error is expected.
                Assert.Equal(ErrorStrings.AcqxExport_DefaultExportError,
                    workspace.CsvManager.ExportExperiment(Path.Combine(workspace.Root, "missing", "export.csv"), experiment));
                // A blank path and a null experiment both give an empty string, which is neither
                // the success text nor an error text.
                Assert.Equal(string.Empty, workspace.CsvManager.ExportExperiment(" ", experiment));
                Assert.Equal(string.Empty, workspace.CsvManager.ExportExperiment("export.csv", null));
            }
        }

        [Fact]
        public void ImportFillsTheExperiment()
        {
            using (var workspace = new Workspace())
            {
                AcquireXExperiment ads = workspace.Import(AcquireXExperimentType.AgileDataStrategy, Workspace.Ads);
                Assert.Equal(new[] { "1", "2" }, ads.GroupParametersDictionary.Keys);
                // The threshold is kept as text, hence int.Parse. Group 2's row gives 8000 for it
                // and 3 for the trailing MzTolerance column.
                Assert.Equal(8000, int.Parse(ads.GroupParametersDictionary["2"].ProcessingParameters.InclusionListIntensityThreshold));
                Assert.Equal(3, ads.GroupParametersDictionary["2"].ProcessingParameters.MzTolerance);
                // Index 5 is Sample_03, the sixth row, because the injections of both groups share
                // one list.
                Assert.Equal(AcquireXSampleType.ReliabilityRun, ads.Injections[5].AcquireXSampleType);
                Assert.Equal(2.5, ads.Injections[5].InjVol);
                // This import leaves the sequence grid empty, unlike the Ipe import below.
                Assert.Empty(ads.SequenceGridArray);

                // Ipe leaves out the inclusion columns, which keep their default values, and every
                // injection of a single-group type joins the default group.
                AcquireXExperiment ipe = workspace.Import(AcquireXExperimentType.Ipe, Workspace.Ipe);
                Assert.Equal("10000", ipe.GroupParametersDictionary["1"].ProcessingParameters.InclusionListIntensityThreshold);
                Assert.Equal("[M+H]+", ipe.GroupParametersDictionary["1"].ProcessingParameters.SelectedPreferredIons);
                Assert.Equal("1", ipe.SequenceGridArray[0].GroupId);
                Assert.Equal("Injection", ipe.SequenceGridArray[0].SequenceItemType);
            }
        }

        /// <summary>
        /// Each row gives the text to find, its replacement and the expected message. The sequence
        /// cases make the group ids skip from 1 to 3 or start at 0. The mismatch case adds a third
        /// parameter group that no injection uses. The three read-error cases give a full-scan row
        /// the MSn method, and give the reliability-run and calibration rows a full-scan method.
        /// </summary>
        [Theory]
        [InlineData("Version,1.0\nExperimentType,AgileDataStrategy\n", "Name,Value\nOther,1\n", ErrorStrings.AcqxImport_InvalidExperimentFile)]
        [InlineData("ExperimentType,AgileDataStrategy", "ExperimentType,Agile", "The experiment type Agile is not supported.")]
        [InlineData("ExperimentType,AgileDataStrategy", "ExperimentType,DeepScan", ErrorStrings.AcqxImport_IncompatibleExperimentType)]
        [InlineData("ExperimentParameters\n", "Parameters\n", ErrorStrings.AcqxImport_NoGroupParamError)]
        [InlineData("ExperimentParameters\nGroupId", "ExperimentParameters\nGroup", ErrorStrings.AcqxImport_NoGroupParamError)]
        [InlineData("2,Blank_02", "3,Blank_02", ErrorStrings.AcqxImport_InjNotSequentialError)]
        [InlineData("1,MatrixBlank_01", "0,MatrixBlank_01", ErrorStrings.AcqxImport_InjNotSequentialError)]
        [InlineData("8000,3\n", "8000,3\n3,{m}Full2.meth,{m}Msn2.meth,5,x,15,False,1,2,6,5000,8000,3\n", ErrorStrings.AcqxImport_GroupMismatchError)]
        [InlineData("1,Sample_02,3,False,None,1:A4,2,{m}Full1", "1,Sample_02,3,False,None,1:A4,2,{m}Msn1", ErrorStrings.AcqxImport_InjReadError)]
        [InlineData("2,Sample_03,3,False,ReliabilityRun,1:B2,2.5,{m}Msn2", "2,Sample_03,3,False,ReliabilityRun,1:B2,2.5,{m}Full2", ErrorStrings.AcqxImport_InjReadError)]
        [InlineData("1,QC_01,2,False,MeasureCalibrationResponse,1:A2,2,{m}Msn1", "1,QC_01,2,False,MeasureCalibrationResponse,1:A2,2,{m}Full2", ErrorStrings.AcqxImport_InjReadError)]
        [InlineData(",3,[M+H]+", ",x,[M+H]+", ErrorStrings.AcqxImport_GroupParamError)]
        [InlineData("AcquireXTemplateInjections\n", "Injections\n", ErrorStrings.AcqxImport_NoInjError)]
        [InlineData("StorageFolder,{root}", "StorageFolder,", ErrorStrings.AcqxImport_StorageFolderError)]
        public void ImportReportsWhatIsWrongWithTheFile(string find, string replace, string expectedMessage)
        {
            using (var workspace = new Workspace())
            {
                // If the find text did not occur, the file would import and the null check would
                // fail.
                string path = workspace.WriteCsv(Workspace.Ads.Replace(find, replace));

                Assert.Null(workspace.CsvManager.ImportExperiment(AcquireXExperimentType.AgileDataStrategy, path, out string errorMessage));
                Assert.Equal(expectedMessage, errorMessage);
            }
        }

        [Fact]
        public void ImportOfSingleGroupTypesChecksTheStandardInjections()
        {
            using (var workspace = new Workspace())
            {
                // Adds, after the Wash_01 row, a standard row that uses Full2.meth, which the
                // DeepScan parameters do not name.
                string path = workspace.WriteCsv(Workspace.DeepScan.Replace("rinse", "rinse\nOther,1,False,None,2:A3,5,{m}Full2.meth,"));

                Assert.Null(workspace.CsvManager.ImportExperiment(AcquireXExperimentType.DeepScan, path, out string errorMessage));
                Assert.Equal(ErrorStrings.AcqxImport_InjReadError, errorMessage);
            }
        }

        [Fact]
        public void ImportOfAMissingFileNamesTheFile()
        {
            using (var workspace = new Workspace())
            {
                string path = Path.Combine(workspace.Root, "missing.csv");

                Assert.Null(workspace.CsvManager.ImportExperiment(AcquireXExperimentType.AgileDataStrategy, path, out string errorMessage));
                // The expected message is the not-found text with the full path formatted into it.
                Assert.Equal(string.Format(ErrorStrings.AcqxImport_FileNotFoundError, path), errorMessage);
            }
        }
    }
}
