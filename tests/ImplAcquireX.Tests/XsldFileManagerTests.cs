/*
 * Tests the file manager that loads the shipped templates and turns an imported experiment into
 * one ready to submit. Build imports a sample text, loads the templates from the output folder,
 * and takes the one shared action-details file. It redirects standard error during the build so
 * the AUDIT lines can be checked. Describe joins the injection fields with "|", so one string per
 * row compares every field at once. Settings gives every build the same instruments and devices.
 */
using System;
using System.IO;
using System.Linq;
using Brimerel.Xcalibur.Common.Models.Experiment;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.Service.Stubs;
using Xunit;
using Injection = Brimerel.Xcalibur.Common.Models.Experiment.Injection;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX.Tests
{
    public class XsldFileManagerTests
    {
        /// <summary>
        /// Rows 3 to 4 are requested, and the pump is selected but not in use. Each device's
        /// Description matches an instrument's Name.
        /// </summary>
        private static AcquireXSubmissionSettings Settings()
        {
            return new AcquireXSubmissionSettings
            {
                StartRowNumber = 3,
                EndRowNumber = 4,
                AvailableInstrumentSettingsModels = new[]
                {
                    new InstrumentInUseModel { Name = "Pump", InUse = false, Selected = true },
                    new InstrumentInUseModel { Name = "Mass Spectrometer", InUse = true },
                    new InstrumentInUseModel { Name = "Autosampler", InUse = true, Selected = true }
                },
                ConfiguredDeviceInfos = new[]
                {
                    new ConfiguredDeviceInfo { Name = "PumpDevice", Description = "Pump" },
                    new ConfiguredDeviceInfo { Name = "MsDevice", Description = "Mass Spectrometer" },
                    new ConfiguredDeviceInfo { Name = "AsDevice", Description = "Autosampler", IsAutosampler = true }
                }.ToList()
            };
        }

        /// <summary>
        /// Loads the shipped templates of the study, as the example's verbs do.
        /// </summary>
        private static Tuple<string[], string[]> LoadTemplates(Workspace workspace,
            string experiments = "Templates/Experiments", string shared = "Templates/Shared")
        {
            // Item1 holds the text of each experiment template matching "*Study.json", and Item2
            // holds the shared files.
            return workspace.FileManager.GetExperimentTemplates(experiments, shared, "AcquireX", "*Study.json");
        }

        /// <summary>
        /// Writes each file into a new folder of the workspace, and returns the folder.
        /// </summary>
        private static string WriteFolder(Workspace workspace, string name, params (string File, string Text)[] files)
        {
            string folder = Directory.CreateDirectory(Path.Combine(workspace.Root, name)).FullName;
            foreach (var file in files)
            {
                File.WriteAllText(Path.Combine(folder, file.File), file.Text);
            }
            return folder;
        }

        private static string[] TemplateNames(Tuple<string[], string[]> templates)
        {
            // The mode name sits at modeInfo.name in each template's JSON.
            return templates.Item1.Select(x => Newtonsoft.Json.Linq.JObject.Parse(x)["modeInfo"]["name"].ToString()).ToArray();
        }

        /// <summary>
        /// Loads the shipped templates and builds the experiment, returning what the audit trail
        /// recorded on standard error.
        /// </summary>
        private static AcqXExperiment Build(Workspace workspace, AcquireXExperimentType type, string csv, out string audit,
            string experiments = "Templates/Experiments", string shared = "Templates/Shared")
        {
            AcquireXExperiment experiment = workspace.Import(type, csv);
            // Single fails the test unless the shared folder yields exactly one file.
            string actionDetails = LoadTemplates(workspace, experiments, shared).Item2.Single();
            TextWriter error = Console.Error;
            var captured = new StringWriter();
            // Standard error is swapped for a StringWriter for the length of the build only.
            Console.SetError(captured);
            try
            {
                return workspace.FileManager.BuildExperimentForSubmit(experiment, Settings(), "Family", "Device", "Model", actionDetails);
            }
            finally
            {
                // Restoring in finally leaves Console.Error as it was, even when the build throws.
                Console.SetError(error);
                // Only lines starting with "AUDIT" are kept, joined by "\n".
                audit = string.Join("\n", captured.ToString().Split('\n').Where(x => x.StartsWith("AUDIT")));
            }
        }

        private static string Describe(Injection injection)
        {
            // Only the method's file name is kept, so rows compare the same whatever temporary
            // folder the workspace got.
            return string.Join("|", injection.Type, injection.BlockId, injection.SampleId, injection.IsAppend,
                injection.MassListName, injection.MassListNextName, injection.PreAction, injection.PostAction,
                injection.IsInclusionMode, injection.IntensityFactor, injection.SelectedPreferredIons,
                injection.ExclusionWindowSeconds, injection.AutomaticallyAddIsotopes,
                injection.ExclusionPeakWindowExtensionSeconds, injection.InclusionPeakWindowExtensionSeconds,
                Path.GetFileName(injection.FullPathToInstrumentMethodFilenameWithExtension), injection.IsPostActionSynchronous);
        }

        [Fact]
        public void GetExperimentTemplatesReturnsTheStudyTemplatesAndTheSharedFiles()
        {
            using (var workspace = new Workspace())
            {
                Tuple<string[], string[]> templates = LoadTemplates(workspace);

                Assert.Equal(new[] { "AgileDataStrategy", "DeepScan", "Ipe" }, TemplateNames(templates));
                Assert.Contains("\"PostAcquisitionWaitProcessingAction\"", templates.Item2.Single());
            }
        }

        [Fact]
        public void BuildFollowsTheAgileDataStrategyTemplate()
        {
            using (var workspace = new Workspace())
            {
                AcqXExperiment built = Build(workspace, AcquireXExperimentType.AgileDataStrategy, Workspace.Ads, out string audit);

                string folder = Path.Combine(workspace.Root, "AdsExperiment");
                // The fields are type, block, sample id, append, the two mass list names, pre and
                // post action, inclusion mode, intensity factor, ions, exclusion window, isotopes,
                // the exclusion and inclusion peak extensions, method file and synchronous post
                // action. Block ids restart at 1 in group 2. Each ID row names its own method
                // after the group's MSn template, its raw name and a number counted within the
                // group.
                Assert.Equal(new[]
                {
                    "MatrixBlank|1|Blank 1|True|CombinedList1.xml|CombinedList2.xml||ExclusionListAction|False|3|[M+H]+|10|True|2|0|Full1.meth|False",
                    "QC|1|QC 1|True|||||False|0||-1|False|0|0|Full1.meth|False",
                    "ID|2|ID 2|True|CombinedList2.xml|CombinedList3.xml|ApplyMassListAction|InclusionListAction|True|4|[M+H]+|-1|False|0|3|Msn1_Sample_01_01.meth|False",
                    "ID|3|ID 3|False|CombinedList3.xml|CombinedList4.xml|ApplyMassListAction|InclusionListAction|True|4|[M+H]+|-1|False|0|3|Msn1_Sample_02_02.meth|False",
                    "Blank|1|Blank 1|True|CombinedList1.xml|CombinedList2.xml||ExclusionListAction|False|5|[M-H]-|15|False|1|0|Full2.meth|False",
                    "ID|2|ID 2|True|CombinedList2.xml|CombinedList3.xml|ApplyMassListAction|InclusionListAction|True|6|[M-H]-|-1|False|0|2|Msn2_Sample_03_01.meth|True"
                }, built.Injections.Select(Describe));
                // Every method path lies in the folder that ExperimentName names under the storage
                // folder.
                Assert.All(built.Injections, x => Assert.Equal(folder, Path.GetDirectoryName(x.FullPathToInstrumentMethodFilenameWithExtension)));
                // The first row keeps its CSV comment and gets the family and model passed to the
                // build.
                Assert.Equal(new[] { "solvent and matrix", "Family", "Model" },
                    new[] { built.Injections[0].InjExtData.Comment, built.Injections[0].InstrumentFamily, built.Injections[0].SupportedModel });
                // The inclusion threshold, kept as text in the imported model, is the number 20000
                // here.
                Assert.Equal(20000, built.GroupParametersDictionary["1"].ProcessingParameters.InclusionListIntensityThreshold);

                // Only the devices of in-use instruments are listed, the autosampler flag is set,
                // and EndRowNumber becomes 6, the number of rows, in place of the requested 4.
                Assert.Equal(new[] { "MsDevice", "AsDevice" }, built.Settings.AcquisitionDevices);
                Assert.True(built.Settings.IsAutosamplerInUse);
                Assert.Equal(1, built.Settings.NamedInstConfgSelectedIndex);
                Assert.Equal(6, built.Settings.EndRowNumber);

                // The group methods are copied into the experiment folder, and each ID row gets its
                // own copy of its group's MSn template.
                Assert.Equal(new[] { "Full1", "Msn1", "Full2", "Msn2" }.Select(x => "AUDIT: Copied " + Path.Combine(folder, x + ".meth") + " \"\""),
                    audit.Split('\n'));
                // The per-row copies hold the text of their group's MSn template.
                Assert.Equal("Msn1", File.ReadAllText(Path.Combine(folder, "Msn1_Sample_02_02.meth")));
                Assert.Equal("Msn2", File.ReadAllText(Path.Combine(folder, "Msn2_Sample_03_01.meth")));
            }
        }

        [Fact]
        public void BuildPreparesTheRowsPastAnUnknownRowAndAnActionWithoutDetails()
        {
            using (var workspace = new Workspace())
            {
                // Inserts an Unknown row of sample type 0 into group 1, ahead of Blank_02.
                string csv = Workspace.Ads.Replace("\n2,Blank_02,", "\n1,Unknown_01,0,False,None,1:A5,2,{m}Full1.meth,\n2,Blank_02,");
                // A shared file that defines only ExclusionListAction, so the actions on the ID
                // rows have no details.
                string shared = WriteFolder(workspace, "Shared", ("ActionDetails.json",
                    "{\"actionDetails\": {\"ExclusionListAction\": {\"isInclusionMode\": false, \"parameters\": []}}}"));

                AcqXExperiment built = Build(workspace, AcquireXExperimentType.AgileDataStrategy, csv, out _, shared: shared);

                // Index 5 still holds Sample_03, so the Unknown row is not among the built rows,
                // and EndRowNumber stays 6. Compared with the full build, this ID row's inclusion
                // fields drop to False, 0, empty, 0 and 0.
                Assert.Equal(6, built.Settings.EndRowNumber);
                Assert.Equal("ID|2|ID 2|True|CombinedList2.xml|CombinedList3.xml|ApplyMassListAction|InclusionListAction|False|0||-1|False|0|0|Msn2_Sample_03_01.meth|True",
                    Describe(built.Injections[5]));
            }
        }

        [Fact]
        public void BuildTakesTheModeThatTheTemplateNames()
        {
            using (var workspace = new Workspace())
            {
                // The AgileDataStrategy template mentions Ipe, and must not be taken for it.
                string experiments = WriteFolder(workspace, "Experiments",
                    Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Templates", "Experiments")).Select(x => (Path.GetFileName(x),
                        File.ReadAllText(x).Replace("\"name\": \"AgileDataStrategy\"", "\"name\": \"AgileDataStrategy\", \"note\": \"Not for Ipe pipelines\""))).ToArray());

                AcqXExperiment built = Build(workspace, AcquireXExperimentType.Ipe, Workspace.Ipe, out _, experiments);

                // The note does not change the names read from modeInfo.
                Assert.Equal(new[] { "AgileDataStrategy", "DeepScan", "Ipe" }, TemplateNames(LoadTemplates(workspace, experiments)));
                // The Ipe row gets ExclusionListAction, whereas the AgileDataStrategy template
                // gives ID rows InclusionListAction.
                Assert.Equal("ExclusionListAction", built.Injections[0].PostAction);
            }
        }

        [Fact]
        public void BuildTakesTheMethodsFromTheSimulatorFolderWhenOneIsConfigured()
        {
            using (var workspace = new Workspace())
            {
                // A simulator folder holding one method file, steroid.meth, is named through the
                // variable that AcquisitionManager reads.
                string simulator = Directory.CreateDirectory(Path.Combine(workspace.Root, "simulator")).FullName;
                File.WriteAllText(Path.Combine(simulator, "steroid.meth"), "steroid");
                Environment.SetEnvironmentVariable(AcquisitionManager.SimSourceVariable, simulator);
                try
                {
                    AcqXExperiment built = Build(workspace, AcquireXExperimentType.AgileDataStrategy, Workspace.Ads, out _);

                    // Every row records the simulator folder, and the method paths point into it.
                    Assert.All(built.Injections, x => Assert.Equal(simulator, x.SimSourceLocation));
                    Assert.Equal(Path.Combine(simulator, "Full1.meth"), built.Injections[0].FullPathToInstrumentMethodFilenameWithExtension);
                    // The per-row MSn copy is made from steroid.meth, not from Msn2.
                    Assert.Equal("steroid", File.ReadAllText(Path.Combine(simulator, "Msn2_Sample_03_01.meth")));
                }
                finally
                {
                    // The variable is cleared in finally so the next test runs without a simulator
                    // folder.
                    Environment.SetEnvironmentVariable(AcquisitionManager.SimSourceVariable, null);
                }
            }
        }

        [Fact]
        public void BuildAddsTheStandardInjectionsAsAdHocRows()
        {
            using (var workspace = new Workspace())
            {
                AcqXExperiment built = Build(workspace, AcquireXExperimentType.DeepScan, Workspace.DeepScan, out _);

                // Block ids run 1 to 3 in the single group. The standard rows come last, with
                // block 0, no sample id and no mass lists. Only the last of them gets
                // PostAcquisitionWaitProcessingAction, the action that the shared file defines.
                Assert.Equal(new[]
                {
                    "Blank|1|Blank 1|True|CombinedList1.xml|CombinedList2.xml||ExclusionListAction|False|4|[M+Na]+|12.5|True|2|0|Full1.meth|False",
                    "QC|2|QC 2|False|CombinedList2.xml|CombinedList3.xml|ApplyMassListAction|ExclusionListAction|False|4|[M+Na]+|12.5|True|2|0|Full1.meth|False",
                    "QC|3|QC 3|False|CombinedList3.xml|CombinedList4.xml|ApplyMassListAction|ExclusionListAction|False|4|[M+Na]+|12.5|True|2|0|Full1.meth|True",
                    "Wash|0||False|||||False|0||0|False|0|0|Full1.meth|False",
                    "Blank|0||False||||PostAcquisitionWaitProcessingAction|False|0||0|False|0|0|Msn1.meth|False"
                }, built.Injections.Select(Describe));
                Assert.Equal(new[] { false, false, false, true, true }, built.Injections.Select(x => x.IsAdhoc));
                // An ad hoc row keeps its method at its CSV path in the workspace root, rather
                // than getting a copy in the experiment folder.
                Assert.Equal(Path.Combine(workspace.Root, "Msn1.meth"), built.Injections[4].FullPathToInstrumentMethodFilenameWithExtension);
            }
        }

        [Fact]
        public void BuildWithAnIdRowSendsNoPostActionOnTheLastAdHocRow()
        {
            using (var workspace = new Workspace())
            {
                AcqXExperiment built = Build(workspace, AcquireXExperimentType.Ipe, Workspace.Ipe, out _);

                Assert.Equal(new[] { "ID", "QC" }, built.Injections.Select(x => x.Type));
                // With an ID row among the template rows, the last ad hoc row gets no post action,
                // unlike in the DeepScan build.
                Assert.Null(built.Injections[1].PostAction);
            }
        }

        [Fact]
        public void BuildStopsWithoutTemplatesActionDetailsOrSettings()
        {
            using (var workspace = new Workspace())
            {
                AcquireXExperiment experiment = workspace.Import(AcquireXExperimentType.Ipe, Workspace.Ipe);
                // This call comes before any templates are loaded and passes "{}" as action
                // details, and it returns null.
                Assert.Null(workspace.FileManager.BuildExperimentForSubmit(experiment, Settings(), "", "", "", "{}"));
                string actionDetails = LoadTemplates(workspace).Item2.Single();

                // Leaving out the action details, passing null settings, or passing settings with
                // nothing filled in each gives null.
                Assert.Null(workspace.FileManager.BuildExperimentForSubmit(experiment, Settings(), "", "", ""));
                Assert.Null(workspace.FileManager.BuildExperimentForSubmit(experiment, null, "", "", "", actionDetails));
                Assert.Null(workspace.FileManager.BuildExperimentForSubmit(experiment, new AcquireXSubmissionSettings(), "", "", "", actionDetails));
            }
        }
    }
}
