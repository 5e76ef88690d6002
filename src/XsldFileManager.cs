/*
 * Turns an AcquireX experiment into an AcqXExperiment ready for submission, and loads the
 * experiment and shared template JSON files that drive this. GetExperimentTemplates reads the
 * study schema and the template files. Through GetTemplateData and GetConfiguredConcepts it
 * refills _jsonAllModeInfos with the modeInfo block of each template that matches a study mode.
 * BuildExperimentForSubmit later reads that list through GetModeInfo, so it returns null until a
 * template load has stored a mode whose name matches the experiment type. The build adds the
 * template rows first and the ad hoc grid rows after them, applies the instrument settings, and
 * then has the method files cloned for the template rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Services.Acquisition;
using BrimerelFisher.Xcalibur.Service.Contract;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using BrimerelFisher.Xcalibur.Service.Contract.Extensions;

using AcqXExperiment = Brimerel.Xcalibur.Common.Models.Experiment.AcqXExperiment;
using AcqXGroupParameters = Brimerel.Xcalibur.Common.Models.Experiment.AcqXGroupParameters;
using AcqXProcessingParameters = Brimerel.Xcalibur.Common.Models.Experiment.AcqXProcessingParameters;
using Injection = Brimerel.Xcalibur.Common.Models.Experiment.Injection;
using InjectionExtensionData = Brimerel.Xcalibur.Common.Models.Experiment.InjectionExtensionData;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    /// <summary>
    /// Exported to MEF as IXsldFileManager; the importing constructor below receives the
    /// acquisition manager, both method cloners and the logger from the container.
    /// </summary>
    [Export(typeof(IXsldFileManager))]
    public class XsldFileManager : IXsldFileManager
    {
        /// <summary>
        /// Clones the experiment-level methods once per preparation, before any per-injection work
        /// in PrepareAcquireXInjections.
        /// </summary>
        private readonly IAcqXMethodCloner _acqXMethodCloner;
        /// <summary>
        /// Clones each prepared AcquireX injection, given the simulator source location that was
        /// just set on it (empty when no simulator is configured).
        /// </summary>
        private readonly IAcqXMethodCloneProvider _acqXMethodCloneProvider;
        /// <summary>
        /// Consulted only to find out whether an MS simulator is configured and, if so, where its
        /// source data lives.
        /// </summary>
        private readonly IAcquisitionManager _acquisitionManager;
        private readonly ILogger _logger;
        /// <summary>
        /// Mode information shared between calls. GetConfiguredConcepts clears and refills it, and
        /// GetModeInfo reads it. Each entry is an ExpandoObject with a single ModeInfo member that
        /// holds the JSON token of one template's modeInfo block.
        /// </summary>
        private readonly List<ExpandoObject> _jsonAllModeInfos = new List<ExpandoObject>();

        [ImportingConstructor]
        public XsldFileManager(
            IAcquisitionManager acquisitionManager,
            IAcqXMethodCloner acqXMethodCloner,
            IAcqXMethodCloneProvider acqXMethodCloneProvider,
            ILogger logger)
        {
            _acqXMethodCloner = acqXMethodCloner;
            _acqXMethodCloneProvider = acqXMethodCloneProvider;
            _acquisitionManager = acquisitionManager;
            _logger = logger;
        }

        /// <summary>
        /// Study schema read by GetTemplateDataStruct. Only Name, to pick the current study, and
        /// the mode names are used further on.
        /// </summary>
        class MyStudy
        {
            public string Name { get; set; }
            public List<MyStudyExperimentMode> Modes { get; set; }
            public string Version { get; set; }
        }

        class MyStudyExperimentMode
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// Per-mode rules read from a template's modeInfo block. Each list is handed to one of the
        /// AcqX providers while injections are built, and Method goes to the method name provider
        /// during preparation.
        /// </summary>
        public class ModeInfo
        {
            [JsonProperty("method")] public List<MethodNameInfo> Method { get; set; }
            [JsonProperty("append")] public List<BoolInfo> Append { get; set; }
            [JsonProperty("block")] public List<IdInfo> Block { get; set; }
            [JsonProperty("sampleId")] public List<IdInfo> SampleId { get; set; }
            [JsonProperty("actions")] public List<ActionInfo> Actions { get; set; }
            [JsonProperty("massListName")] public List<ApiInfo> MassListName { get; set; }
            [JsonProperty("massListNextName")] public List<ApiInfo> MassListNextName { get; set; }
            /// <summary>
            /// GetModeInfo matches the experiment type against this value, without regard to case,
            /// before deserializing into this class.
            /// </summary>
            [JsonProperty("name")] public string Name { get; set; }
        }

        public class AllModeInfos
        {
            [JsonProperty("modeInfos")]
            public List<ModeInfo> ModeInfos { get; set; }

            [JsonProperty("version")]
            public string Version { get; set; }
        }

        /// <summary>
        /// Target of the jsonActionDetails text passed to BuildExperimentForSubmit; it maps action
        /// names to their details.
        /// </summary>
        public class AllActionDetails
        {
            [JsonProperty("actionDetails")]
            public Dictionary<string, ActionDetail> ActionDetails { get; set; }

            [JsonProperty("version")]
            public string Version { get; set; }

            /// <summary>
            /// Returns null both when the dictionary itself is null and when the name has no entry,
            /// so callers need a single null check. Lookup uses the dictionary's own key comparer.
            /// </summary>
            public ActionDetail GetActionDetail(string actionName)
            {
                if (ActionDetails != null && ActionDetails.ContainsKey(actionName))
                {
                    return ActionDetails[actionName];
                }

                return null;
            }
        }

        /// <summary>
        /// Works on text because the stored entries are dynamic wrappers around JSON tokens, not
        /// typed ModeInfo objects. Each one is serialized and the inner object is cut out by string
        /// edits.
        /// </summary>
        private ModeInfo GetModeInfo(List<ExpandoObject> allModeInfosExpando, string experimentType)
        {
            // Picks the first stored mode entry whose name is the experiment type, compared without
            // regard to case. If nothing matches, FirstOrDefault yields null, which serializes to
            // "null".
            var serializedAllModeInfos = JsonConvert.SerializeObject(
                allModeInfosExpando.Where(x => x.Any(y => y.Value is JObject mode && string.Equals(mode["name"]?.ToString(), experimentType, StringComparison.OrdinalIgnoreCase))).FirstOrDefault()
                ).Replace("{\"ModeInfo\":", string.Empty);
            // The serialized entry has the shape {"ModeInfo":{...}}. The Replace call drops the
            // wrapper prefix, and Remove at the last brace drops the wrapper's closing brace,
            // which leaves the inner object. This depends on the wrapper key being exactly
            // "ModeInfo", as written by GetConfiguredConcepts. With the "null" text there is no
            // brace, so LastIndexOf returns -1 and no mode info is returned.
            var lastIndexModeInfos = serializedAllModeInfos.LastIndexOf("}", StringComparison.Ordinal);
            // Example: {"ModeInfo":{"name":"X","block":[]}} becomes {"name":"X","block":[]}} after
            // Replace, and removing from the last brace gives {"name":"X","block":[]}, which
            // deserializes into a ModeInfo named X.
            return lastIndexModeInfos < 0 ? null : JsonConvert.DeserializeObject<ModeInfo>(serializedAllModeInfos.Remove(lastIndexModeInfos));
        }

        /// <summary>
        /// Returns null, after logging, when the action details are missing, when no stored mode
        /// matches the experiment type, when settings are null, or when applying settings or
        /// preparing rows throws. Exceptions raised while forming group parameters or adding
        /// template injections are not caught here and reach the caller.
        /// </summary>
        public AcqXExperiment BuildExperimentForSubmit(
            AcquireXExperiment experiment, AcquireXSubmissionSettings submissionSettings,
            string supportedFamily, string supportedDevice, string supportedModel,
            string jsonActionDetails = "")
        {
            // With the default empty string the deserializer yields null, so callers must pass the
            // action details JSON or the build stops here.
            var allMyActions = JsonConvert.DeserializeObject<AllActionDetails>(jsonActionDetails);

            if (allMyActions == null)
            {
                _logger.LogError("cannot build experiment, allMyActions is null");
                return null;
            }

            // The enum name of the experiment type is the key. The lookup only finds something if
            // GetExperimentTemplates has already filled _jsonAllModeInfos with a mode of that
            // name.
            var myConfig = GetModeInfo(_jsonAllModeInfos, experiment.ExperimentType.ToString());

            if (myConfig == null)
            {
                _logger.LogError("Cannot load experiment, configuration is empty");
                return null;
            }

            if (submissionSettings == null)
            {
                _logger.LogError("Submission Settings is null");
                return null;
            }

            _logger?.LogInformation("StorageFolder: " + experiment.StorageFolder);
            _logger?.LogInformation("ExperimentName: " + experiment.ExperimentName);
            _logger?.LogInformation("ExperimentType: " + experiment.ExperimentType.ToString());
            _logger?.LogInformation($"SelectPycoTemplate: {experiment.SelectPycoTemplate}");
            _logger?.LogInformation($"number of group Parameters: {experiment.GroupParametersDictionary?.Count}");
            _logger?.LogInformation($"number of injections: {experiment.Injections?.Count}");
            _logger?.LogInformation($"number of injections in SequenceGridArray: {experiment.SequenceGridArray?.Count}");

            // The first group in the dictionary's enumeration order supplies the experiment-wide
            // blank and MS2 methods. First throws on an empty dictionary, and this line is outside
            // the try block.
            var defaultGroupParameters = experiment.GroupParametersDictionary.Values.First();
            _logger?.LogInformation("defaultFullScanMethod: " + defaultGroupParameters?.FullScanMethod);
            _logger?.LogInformation("defaultMsnTemplateMethod: " + defaultGroupParameters?.MsnTemplateMethod);

            // Every source group is copied into the new experiment with the same
            // SelectPycoTemplate flag. Injections are added to this object by the two calls that
            // follow.
            var xcalServiceExperiment = new AcqXExperiment
            {
                StorageFolder = experiment.StorageFolder,
                ExperimentName = experiment.ExperimentName,
                ExperimentType = experiment.ExperimentType.ToString(),
                BlankMethod = defaultGroupParameters.FullScanMethod,
                Ms2Method = defaultGroupParameters.MsnTemplateMethod,
                GroupParametersDictionary = FormGroupParametersDictionary(experiment.GroupParametersDictionary, experiment.SelectPycoTemplate)
            };

            // Template rows must be added before ad hoc rows. PrepareAcquireXInjections walks the
            // list from index 0, and the ad hoc step checks whether the overall last row is ad
            // hoc.
            AddInjectionsToXcalServiceExperiment(experiment, xcalServiceExperiment, myConfig, allMyActions, 
                supportedFamily, supportedDevice, supportedModel);
            AddAdhocInjectionsToXcalServiceExperiment(experiment, xcalServiceExperiment, supportedDevice, supportedModel);

            _logger?.LogInformation("Start SubmissionSettings");
            _logger?.LogInformation($"Priority: {submissionSettings.Priority}");
            _logger?.LogInformation($"ContinueOnError: {submissionSettings.ContinueOnError}");
            _logger?.LogInformation("StartupMethod: " + submissionSettings.StartupInstrumentMethod);
            _logger?.LogInformation("ShutdownMethod: " + submissionSettings.ShutdownInstrumentMethod);

            // Only applying settings and preparing rows are guarded. A failure here, such as a
            // duplicate in-use instrument name or a failed clone, is logged and turns into a null
            // result.
            try
            {
                AddSubmissionSettingsToXcalServiceExperiment(submissionSettings, xcalServiceExperiment);

                // Tests the source injection list, which also holds rows filtered out while
                // building. The row count used below comes from the built list.
                if (experiment.Injections.Count > 0)
                {
                    // The incoming row range is overwritten so that every AcquireX row of the
                    // built list is prepared. With StartRowNumber = 1 the limit is 0, and for 5
                    // such rows 5 rows are cloned. Unknown-type source rows are not in that list.
                    submissionSettings.StartRowNumber = 1;
                    submissionSettings.EndRowNumber = xcalServiceExperiment.Injections.Count(x => !x.IsAdhoc);

                    var numberOfRowsLimit = Math.Max(0, submissionSettings.StartRowNumber - 1);
                    var numberOfRowsToClone = Math.Min(submissionSettings.EndRowNumber, submissionSettings.EndRowNumber - numberOfRowsLimit);

                    // The limit is passed as the zero-based start index and the count as the
                    // number of rows, together with the method naming rules of the matched mode.
                    PrepareAcquireXInjections(xcalServiceExperiment, xcalServiceExperiment.Injections, numberOfRowsLimit, numberOfRowsToClone, myConfig.Method);
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex);
                return null;
            }
            return xcalServiceExperiment;
        }

        /// <summary>
        /// Builds one Injection for each source row whose sample type is above Unknown. Block,
        /// sample ID, append, mass list and action values come from providers that hold state
        /// across rows. The providers are recreated whenever the group ID changes from the previous
        /// row (without regard to case), so the numbering restarts for each run of consecutive rows
        /// in the same group.
        /// </summary>
        private void AddInjectionsToXcalServiceExperiment(
            AcquireXExperiment experiment,
            AcqXExperiment xcalServiceExperiment,
            ModeInfo myConfig,
            AllActionDetails allMyActions,
            string supportedFamily, string supportedDevice, string supportedModel)
        {
            var experimentPath = xcalServiceExperiment.ExperimentPath;
            // Starts empty, so a first row with an empty group ID keeps the initial providers. A
            // null group ID compares as different and forces a reset.
            var groupId = string.Empty;

            var block = 0;
            var blockProvider = new AcqXBlockProvider(block);
            IAcqXSampleIdProvider sampleIdProvider = new AcqXSampleIdProvider();
            var appendProvider = new AcqXAppendProvider();
            var massListNameProvider = new AcqXMassListNameProvider();
            var actionsProvider = new AcqXActionsProvider();

            _logger.LogInformation("Adding Template Injection");
            // The filter relies on the enum order: only sample types declared after Unknown are
            // taken as template rows.
            foreach (var injection in experiment.Injections.Where(x => x.SampleType > SampleType.Unknown))
            {
                // Only adjacent rows are compared. If group A rows return after a group B run, the
                // providers for A start over.
                if (string.Compare(injection.GroupId, groupId, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    block = 0;
                    blockProvider = new AcqXBlockProvider(block);
                    sampleIdProvider = new AcqXSampleIdProvider();
                    appendProvider = new AcqXAppendProvider();
                    massListNameProvider = new AcqXMassListNameProvider();
                    actionsProvider = new AcqXActionsProvider();
                    groupId = injection.GroupId;
                }

                AcquireXGroupParameters groupParameters;
                if (!string.IsNullOrEmpty(injection.GroupId))
                {
                    // A group ID with no entry throws, and because this runs before the try block
                    // in BuildExperimentForSubmit, the exception reaches its caller.
                    if (!experiment.GroupParametersDictionary.ContainsKey(injection.GroupId))
                    {
                        throw new Exception("BuildExperimentForSubmit: key not found - " + injection.GroupId);
                    }

                    groupParameters = experiment.GroupParametersDictionary[injection.GroupId];
                }
                else
                {
                    // If no grouping, put this injection in the first group
                    groupParameters = experiment.GroupParametersDictionary.Values.First();
                }

                // A group key that is present but maps to null also throws here.
                if (groupParameters == null)
                {
                    _logger.LogError("no group parameters for " + injection.GroupId);
                    throw new Exception("No group parameters for found - " + injection.GroupId);
                }

                // The native type name depends on the sample type and its Matrix flag; a row whose
                // name comes out as "Unknown" is handled below.
                var sampleTypeName = injection.SampleType.ToNativeAcquireX(injection.Matrix);

                // Example: a name of "  S1 " gives the raw file S1 plus the raw file extension,
                // while InjectionName keeps the untrimmed text.
                var rawFileName = injection.Name.Trim();

                // The exclusion values set here are defaults. SetPostActionDetails overwrites the
                // ones that the post action asks for, and -1 for the window marks that no value
                // was given.
                var xcalServiceInjection = new Injection
                {
                    Type = sampleTypeName,
                    RawFileNameWithoutExtension = rawFileName,
                    RawFileNameWithExtension = rawFileName + XcaliburFileExtension.RawFileNameExt,
                    ExperimentName = experiment.ExperimentName,
                    ExperimentPath = experimentPath,
                    VialPosition = injection.VialPosition,
                    InjectionVolume = injection.InjVol,
                    InjectionName = injection.Name,
                    Ms1TemplateMethodFullPath = groupParameters.FullScanMethod,
                    Ms2TemplateMethodFullPath = groupParameters.MsnTemplateMethod,
                    // The properties for exclusion lists go on this injection and are not part of SubmissionSettings
                    IntensityFactor = 0,
                    SelectedPreferredIons = string.Empty,
                    ExclusionWindowSeconds = -1, // indicate don't have value
                    AutomaticallyAddIsotopes = false,
                    GroupId = injection.GroupId,
                    IsAdhoc = false,
                    InstrumentFamily = supportedFamily,
                    SupportedDevice = supportedDevice,
                    SupportedModel = supportedModel
                };

                // Unknown samples use the instrument method of the injection itself
                if (sampleTypeName == "Unknown")
                {
                    // Example: C:\m\a.meth gives folder C:\m and name a, so the path without
                    // extension is C:\m\a. When either part is null, for example with a null
                    // method path, the method paths are left unset.
                    var methodFullPathName = injection.InstMethod;
                    var methodfilename = Path.GetFileNameWithoutExtension(methodFullPathName);
                    var methodfolder = Path.GetDirectoryName(methodFullPathName);

                    if (methodfolder != null && methodfilename != null)
                    {
                        var methodFullPathNameWithoutExtension = Path.Combine(methodfolder, methodfilename);

                        xcalServiceInjection.FullPathToInstrumentMethodFilenameWithExtension = methodFullPathName;
                        xcalServiceInjection.FullPathToInstrumentMethodFilenameWithoutExtension = methodFullPathNameWithoutExtension;
                    }
                }

                // The block must be computed first: sample ID and append status are derived from
                // it, and the mass list names below are derived from the sample ID.
                block = blockProvider.GetId(injection.SampleType, injection.Matrix, myConfig.Block);
                // The same provider instance is used for the whole group run, so sample IDs
                // continue across the rows of that run.
                xcalServiceInjection.SampleId = sampleIdProvider.GetIdName(block, injection.SampleType, myConfig.SampleId);

                // set append 
                xcalServiceInjection.IsAppend = appendProvider.IsAppend(block, injection.SampleType, myConfig.Append);

                // set mass list name 
                xcalServiceInjection.MassListName = massListNameProvider.GetName(
                    injection.SampleType,
                    injection.Matrix,
                    xcalServiceInjection.SampleId,
                    myConfig.MassListName);

                // set next mass list name 
                xcalServiceInjection.MassListNextName = massListNameProvider.GetNextName(
                     injection.SampleType,
                     injection.Matrix,
                     xcalServiceInjection.SampleId,
                     myConfig.MassListNextName);

                // The block number is stored, and the pre and post action names come from the
                // mode's action rules for this sample type and matrix.
                xcalServiceInjection.BlockId = block;
                xcalServiceInjection.PreAction = actionsProvider.GetPreActionName(injection.SampleType, injection.Matrix, myConfig.Actions);
                xcalServiceInjection.PostAction = actionsProvider.GetPostActionName(injection.SampleType, injection.Matrix, myConfig.Actions);

                // The extension data may not exist on a new Injection, so it is created before the
                // comment is copied onto it.
                if (xcalServiceInjection.InjExtData == null)
                {
                    xcalServiceInjection.InjExtData = new InjectionExtensionData();
                }

                xcalServiceInjection.InjExtData.Comment = injection.Comment;

                // set the details of the post action here
                SetPostActionDetails(xcalServiceInjection, groupParameters, actionsProvider, allMyActions);

                // Rows are appended in source order, which later sets where the ad hoc rows start.
                _logger?.LogInformation("Adding Injection " + xcalServiceInjection.InjectionName + " Group " + xcalServiceInjection.GroupId + " ");

                xcalServiceExperiment.Injections.Add(xcalServiceInjection);
            }
        }

        /// <summary>
        /// Does nothing unless the injection has a post action. Otherwise it sets the inclusion
        /// mode flag and copies only those processing parameters whose names the actions provider
        /// reports for the action. Any reported name reads ProcessingParameters, so a group without
        /// them throws on the first match. Names that fall under no case are ignored.
        /// </summary>
        private void SetPostActionDetails(Injection injection,
            AcquireXGroupParameters groupParameters,
            IAcqXActionsProvider acqXActionsProvider,
            AllActionDetails allMyActions)
        {
            if (!string.IsNullOrWhiteSpace(injection.PostAction))
            {
                var postActionDetail = allMyActions.GetActionDetail(injection.PostAction);
                _logger?.LogInformation($"postActionDetail is null: {postActionDetail == null}");
                // An action name that has no entry in the action details is taken as an action
                // without parameters, not in inclusion mode.
                postActionDetail = postActionDetail ?? new ActionDetail();
                injection.IsInclusionMode = postActionDetail.IsInclusionMode;

                // Parameter1 and InclusionIntensityFactor both write IntensityFactor, so when both
                // are reported the one that comes later in this list wins.
                var parameterNames = acqXActionsProvider.GetAllParameterNames(postActionDetail);
                _logger?.LogInformation($"groupParameters.ProcessingParameters is null: {groupParameters.ProcessingParameters == null}");

                foreach (var parameterName in parameterNames)
                {
                    switch (parameterName)
                    {
                        case "Parameter1":
                            injection.IntensityFactor = groupParameters.ProcessingParameters.ExclusionIntensityFactor;
                            break;

                        case "Parameter2":
                            injection.SelectedPreferredIons = groupParameters.ProcessingParameters.SelectedPreferredIons;
                            break;

                        case "Parameter3":
                            injection.ExclusionWindowSeconds = groupParameters.ProcessingParameters.ExclusionWindowSeconds;
                            break;

                        case "Parameter4":
                            injection.AutomaticallyAddIsotopes = groupParameters.ProcessingParameters.AutomaticallyAddIsotopes;
                            break;

                        case "ExclusionPeakWindowExtension":
                            injection.ExclusionPeakWindowExtensionSeconds =
                                groupParameters.ProcessingParameters.ExclusionPeakWindowExtension;
                            break;

                        case "InclusionPeakWindowExtension":
                            injection.InclusionPeakWindowExtensionSeconds =
                                groupParameters.ProcessingParameters.InclusionPeakWindowExtension;
                            break;

                        case "InclusionIntensityFactor":
                            injection.IntensityFactor = groupParameters.ProcessingParameters.InclusionIntensityFactor;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Appends the rows of the sequence grid whose sample type is above Unknown as ad hoc
        /// injections that keep their own instrument method. A row is skipped when its method path
        /// gives no folder or file name. These rows have empty template paths, and their type name
        /// is always computed with the Matrix flag set to false.
        /// </summary>
        private void AddAdhocInjectionsToXcalServiceExperiment(
            AcquireXExperiment experiment,
            AcqXExperiment xcalServiceExperiment,
            string supportedDevice, string supportedModel)
        {
            var experimentPath = xcalServiceExperiment.ExperimentPath;

            if (experiment.SequenceGridArray != null)
            {
                // The ID sample check looks at the template injection list, not at the grid rows.
                bool hasIdSample = HasIdSample(experiment);

                for (int i = 0; i < experiment.SequenceGridArray.Count; i++)
                {
                    var injection = experiment.SequenceGridArray[i];

                    // add the Blanks and Standards (combine with the AcqX previously while they are on the same grid)
                    if (injection.SampleType > SampleType.Unknown)
                    {
                        var sampleTypeName = injection.SampleType.ToNativeAcquireX(false);

                        var methodFullPathName = injection.InstMethod;
                        var methodfilename = Path.GetFileNameWithoutExtension(methodFullPathName);
                        var methodfolder = Path.GetDirectoryName(methodFullPathName);

                        if (methodfolder != null && methodfilename != null)
                        {
                            var methodFullPathNameWithoutExtension = Path.Combine(methodfolder, methodfilename);

                            var rawFileName = injection.Name.Trim();

                            var xcalServiceInjection = new Injection
                            {
                                Type = sampleTypeName,
                                RawFileNameWithoutExtension = rawFileName,
                                RawFileNameWithExtension = rawFileName + XcaliburFileExtension.RawFileNameExt,
                                ExperimentName = experiment.ExperimentName,
                                ExperimentPath = experimentPath,
                                VialPosition = injection.VialPosition,
                                InjectionVolume = injection.InjVol,
                                InjectionName = injection.Name,
                                FullPathToInstrumentMethodFilenameWithExtension = methodFullPathName,
                                FullPathToInstrumentMethodFilenameWithoutExtension = methodFullPathNameWithoutExtension,
                                Ms1TemplateMethodFullPath = string.Empty,
                                Ms2TemplateMethodFullPath = string.Empty,
                                IntensityFactor = 0,
                                IsAdhoc = true,
                                SupportedDevice = supportedDevice,
                                SupportedModel = supportedModel
                            };

                            xcalServiceExperiment.Injections.Add(xcalServiceInjection);
                        }
                    }
                }

                // Send the post sequence command on the last ad hoc row only, if there is no Sample ID row
                var lastInjection = xcalServiceExperiment.Injections.LastOrDefault();
                // The last row is the last of the whole list. If no ad hoc row was added, it is a
                // template row and no action is set.
                if (hasIdSample == false && lastInjection != null && lastInjection.IsAdhoc)
                {
                    // The name set here is exactly the text used for this action, so it must match
                    // what the action handling expects.
                    lastInjection.PostAction = "PostAcquisitionWaitProcessingAction";
                }
            }
        }

        /// <summary>
        /// Linear scan of the source injections that stops at the first ID sample. An empty list
        /// gives false.
        /// </summary>
        private bool HasIdSample(AcquireXExperiment experiment)
        {
            foreach (var injection in experiment.Injections)
            {
                if (injection.SampleType == SampleType.IDSample)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Changes the caller's settings object in place and attaches it to the experiment. Only
        /// instruments marked in use are kept. Each one is then matched to a configured device by
        /// exact description, and the match fills both the device map and the autosampler flag.
        /// </summary>
        private void AddSubmissionSettingsToXcalServiceExperiment(AcquireXSubmissionSettings submissionSettings, AcqXExperiment xcalServiceExperiment)
        {
            // We have a number of claims:
            //  - May have added devices to configuration that were not there
            //  - May have staled data in the instConfigModel
            //  - May be submitting from a batch that was encoded with an older version
            // So check the instrumentInUse against the config
            // First get the in use and verify agains configured devices
            var inUseDictionary = new Dictionary<string, string>();
            // Copies of the in-use instruments. Their Index counts only in-use entries, so it
            // refers to this filtered list.
            var confirmedInstruments = new List<InstrumentInUseModel>();
            // Example: A in use, B not in use, C in use and selected gives A index 0 and C index
            // 1, so the selected index becomes 1.
            var index = 0;
            _logger?.LogInformation($"Available Instrument Models Count: {submissionSettings.AvailableInstrumentSettingsModels?.Length}");
            // A null instrument array makes this loop throw, which BuildExperimentForSubmit
            // catches and turns into a null result.
            foreach (InstrumentInUseModel instrument in submissionSettings.AvailableInstrumentSettingsModels)
            {
                if (instrument.InUse)
                {
                    confirmedInstruments.Add(new InstrumentInUseModel
                    {
                        Name = instrument.Name,
                        InUse = instrument.InUse,
                        Selected = instrument.Selected,
                        Index = index++
                    });
                }
            }

            foreach (InstrumentInUseModel instrument in confirmedInstruments)
            {
                // The match is on the description, exact and case-sensitive. Instruments without a
                // configured device are left out of the map.
                var wasFound = submissionSettings.ConfiguredDeviceInfos.FirstOrDefault(
                    x => x.Description.Equals(instrument.Name)
                );

                if (wasFound != null)
                {
                    // Two in-use instruments with the same name would add the same key twice, and
                    // Dictionary.Add throws on that.
                    inUseDictionary.Add(wasFound.Description, wasFound.Name);
                }
            }

            // Set the "named" instrument configuration
            var selectedInstrument = confirmedInstruments.FirstOrDefault(x => x.InUse && x.Selected);

            // Computed separately from the map, so an autosampler counts whenever any in-use
            // instrument matches a configured autosampler device.
            var hasAutoSampler = confirmedInstruments.Any(
                instrument => submissionSettings.ConfiguredDeviceInfos.Any(
                    x => x.Description.Equals(instrument.Name) && x.IsAutosampler
                )
            );

            // The device name list and the configured device list are both derived from the same
            // description-to-name map.
            submissionSettings.AcquisitionDevices = inUseDictionary.ToDeviceNames();
            submissionSettings.ConfiguredDeviceList = inUseDictionary;
            submissionSettings.IsAutosamplerInUse = hasAutoSampler;

            submissionSettings.StartWhenReady = true;

            // -1 when no in-use instrument is selected.
            submissionSettings.NamedInstConfgSelectedIndex = selectedInstrument?.Index ?? -1;

            xcalServiceExperiment.Settings = submissionSettings;
        }

        /// <summary>
        /// Keeps the source keys one for one and gives each group the same template selection flag.
        /// </summary>
        private IDictionary<string, AcqXGroupParameters> FormGroupParametersDictionary(
            IDictionary<string, AcquireXGroupParameters> sourceGroupParametersDictionary, bool selectPycoTemplate)
        {
            var result = new Dictionary<string, AcqXGroupParameters>();

            foreach (var groupParameterName in sourceGroupParametersDictionary.Keys)
            {
                result.Add(groupParameterName, FormGroupParameters(sourceGroupParametersDictionary[groupParameterName], selectPycoTemplate));
            }

            _logger.LogInformation("Formed Group Parameters");

            return result;
        }

        private AcqXGroupParameters FormGroupParameters(AcquireXGroupParameters sourceGroupParameters, bool selectPycoTemplate)
        {
            return new AcqXGroupParameters
            {
                FullScanMethod = sourceGroupParameters.FullScanMethod,
                MsnTemplateMethod = sourceGroupParameters.MsnTemplateMethod,
                ProcessingParameters = FormProcessingParameters(sourceGroupParameters.ProcessingParameters, selectPycoTemplate)
            };
        }

        /// <summary>
        /// Threshold texts that fail to parse, or are null, become 0. TryParse uses the current
        /// culture, and Convert.ToInt32 rounds halves to even, so "2.5" gives 2 and "3.5" gives 4.
        /// A value beyond the int range throws OverflowException.
        /// </summary>
        private AcqXProcessingParameters FormProcessingParameters(AcquireXProcessingParameters sourceProcessingParameters, bool selectPycoTemplate)
        {
            double.TryParse(sourceProcessingParameters.ExclusionListIntensityThreshold, out var exclusionIntensityThreshold);
            var exclusionListIntensityThreshold = Convert.ToInt32(exclusionIntensityThreshold);
            double.TryParse(sourceProcessingParameters.InclusionListIntensityThreshold, out var inclusionIntensityThreshold);
            var inclusionListIntensityThreshold = Convert.ToInt32(inclusionIntensityThreshold);
            return new AcqXProcessingParameters
            {
                ExclusionIntensityFactor = sourceProcessingParameters.ExclusionIntensityFactor,
                SelectedPreferredIons = sourceProcessingParameters.SelectedPreferredIons,
                ExclusionWindowSeconds = sourceProcessingParameters.ExclusionWindowSeconds,
                AutomaticallyAddIsotopes = sourceProcessingParameters.AutomaticallyAddIsotopes,
                ExclusionPeakWindowExtension = sourceProcessingParameters.ExclusionPeakWindowExtension,
                InclusionPeakWindowExtension = sourceProcessingParameters.InclusionPeakWindowExtension,
                InclusionIntensityFactor = sourceProcessingParameters.InclusionIntensityFactor,
                ExclusionListIntensityThreshold = exclusionListIntensityThreshold,
                InclusionListIntensityThreshold = inclusionListIntensityThreshold,
                MzTolerance = sourceProcessingParameters.MzTolerance,
                SelectPycoTemplate = selectPycoTemplate
            };
        }

        /// <summary>
        /// Creates the experiment folder when needed and clones the experiment methods. Then, for
        /// each non-ad hoc row in the range, it resolves the instrument method path, sets the
        /// simulator source, and clones the injection. The method name provider is recreated at
        /// each change of group, just as the providers are when rows are built.
        /// </summary>
        private void PrepareAcquireXInjections(
            AcqXExperiment experiment,
            IList<Injection> injections,
            int startRow,
            int numRows,
            List<MethodNameInfo> methodNameInfos)
        {
            var experimentPath = experiment.ExperimentPath;

            // The folder is created only when at least one row did not come from the legacy
            // sequence editor and the folder does not yet exist.
            if (experiment.Injections.Any(x => !x.FromLegacySequenceEditor) && !Directory.Exists(experimentPath))
            {
                Directory.CreateDirectory(experiment.ExperimentPath);
            }

            // Experiment-level cloning runs even when the row range check below fails.
            _acqXMethodCloner.Clone(experiment);

            // An out-of-range request does no per-row work and marks no row as synchronous.
            // Example: startRow 0 and numRows 5 with 7 rows passes, and rows 0 to 4 are processed.
            // Afterwards the row at endRow - startRow is marked synchronous, which with startRow 0
            // is the last template row, because template rows come before ad hoc rows.
            if (startRow >= 0 && startRow + numRows <= injections.Count)
            {
                var endRow = startRow + numRows - 1;

                var methodNameProvider = new AcqXMethodNameProvider();
                var groupId = string.Empty;

                for (var injectionRow = startRow; injectionRow <= endRow; injectionRow++)
                {
                    var injection = injections[injectionRow];

                    // Skip adhoc (non-AcquireX) injections; these still use their own instrument method
                    if (!injection.IsAdhoc)
                    {
                        // Group changes are tracked only over non-ad hoc rows, so naming state
                        // restarts per group in the same way as block numbering.
                        if (string.Compare(injection.GroupId, groupId, StringComparison.OrdinalIgnoreCase) != 0)
                        {
                            methodNameProvider = new AcqXMethodNameProvider();
                            groupId = injection.GroupId;
                        }

                        // Rows of type "Unknown" already carry their own method paths from when
                        // they were built, so only other types get a generated method name.
                        if (injection.Type != "Unknown")
                        {
                            // When a simulator is configured, generated methods are placed under
                            // its source data location instead of the experiment folder.
                            var simSourceLocation = _acquisitionManager.IsMsSimulatorConfigured()
                                ? _acquisitionManager.GetSimSourceDataLocation()
                                : experimentPath;
                            var fullPathNameWithoutExtension = methodNameProvider.GetFullPathNameWithoutExtension(
                                injection.Type.ToAcquireXType(),
                                simSourceLocation,
                                injection.Ms1TemplateMethodFullPath,
                                injection.Ms2TemplateMethodFullPath,
                                injection.RawFileNameWithoutExtension,
                                methodNameInfos);

                            // The instrument method extension is appended to the generated path,
                            // and both forms are stored on the injection.
                            var methodFileNameWithExtension = fullPathNameWithoutExtension + XcaliburFileExtension.InstrumentMethodExt;
                            injection.FullPathToInstrumentMethodFilenameWithoutExtension = fullPathNameWithoutExtension;
                            injection.FullPathToInstrumentMethodFilenameWithExtension = methodFileNameWithExtension;
                        }

                        // Reset first, so that a row prepared again without a simulator does not
                        // keep an earlier location.
                        injection.SimSourceLocation = string.Empty;
                        if (_acquisitionManager.IsMsSimulatorConfigured())
                        {
                            injection.SimSourceLocation = _acquisitionManager.GetSimSourceDataLocation();
                        }

                        _acqXMethodCloneProvider.Clone(injection, injection.SimSourceLocation);
                    }
                }

                // Make the last AcqX injection the synchronous one
                experiment.Injections[endRow - startRow].IsPostActionSynchronous = true;
            }
        }

        /// <summary>
        /// Returns the experiment templates filtered to the current study's modes and every shared
        /// template, each as formatted JSON text. Both folder paths are resolved against the folder
        /// of the running assembly, and Path.Combine keeps an absolute path unchanged. If the check
        /// fails or the assembly folder is unknown, both arrays are empty.
        /// </summary>
        public Tuple<string[], string[]> GetExperimentTemplates(string experimentFolderPath, string sharedFolderPath,  string currentStudyName, string workflowTemplateName)
        {
            var experimentTemplatesDirInfo = new DirectoryInfo(experimentFolderPath);
            var sharedTemplatesDirInfo = new DirectoryInfo(sharedFolderPath);

            var allExperimentTemplateInfos = new List<string>();
            var allSharedTemplateInfos = new List<string>();

            if (!File.Exists(experimentTemplatesDirInfo.ToString()) && !File.Exists(sharedTemplatesDirInfo.ToString()))
            {
                var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                if (path != null)
                {
                    experimentTemplatesDirInfo = new DirectoryInfo(Path.Combine(path, experimentFolderPath));
                    Console.WriteLine(experimentTemplatesDirInfo);

                    // Loading the experiment templates with a mode list also refills
                    // _jsonAllModeInfos, which BuildExperimentForSubmit needs later.
                    allExperimentTemplateInfos = GetTemplateData(
                        experimentTemplatesDirInfo.GetFiles("*.sldt"),
                        GetCurrentStudyExperimentTypes(experimentTemplatesDirInfo, workflowTemplateName, currentStudyName)
                        );
                    
                    sharedTemplatesDirInfo = new DirectoryInfo(Path.Combine(path, sharedFolderPath));
                    // A null mode list returns every parsed shared file and leaves the stored mode
                    // information untouched.
                    allSharedTemplateInfos = GetTemplateData(sharedTemplatesDirInfo.GetFiles("*.json"), null);
                }
            }

            return Tuple.Create(allExperimentTemplateInfos.ToArray(), allSharedTemplateInfos.ToArray());
        }

        /// <summary>
        /// Each file is opened with FileShare.None. An open failure, such as another handle on the
        /// file, happens outside the try and is not caught. Content that is not valid JSON, or an
        /// empty file that parses to null, is written to the console and skipped.
        /// </summary>
        private List<string> GetTemplateData(FileInfo[] templateFiles, List<string> configuredModes = null)
        {
            var serializedTemplates = new List<string>();
            var dynamicTemplates = new List<dynamic>();

            foreach (var templateFile in templateFiles)
            {
                using (FileStream fs = new FileStream(templateFile.FullName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        try
                        {
                            var json = sr.ReadToEnd();
                            // The text is parsed twice: once as a dynamic token for mode
                            // filtering, and once to produce the formatted JSON string that is
                            // returned.
                            dynamic dynamicJson = JsonConvert.DeserializeObject(json);
                            var serializedTemplate = JsonConvert.DeserializeObject(json).ToString();

                            serializedTemplates.Add(serializedTemplate);
                            dynamicTemplates.Add(dynamicJson);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("GetTemplateData - Invalid JSON File: {0}, error :{1}",templateFile.Name, e.Message );
                            continue;
                        }
                    }
                }
            }

            // Without modes, all parsed files are returned as they are. With modes, only those
            // that match a mode are returned, and the mode information is stored as a side effect.
            if (configuredModes == null)
            {
                return serializedTemplates;
            }

            return GetConfiguredConcepts(configuredModes, dynamicTemplates);
        }

        /// <summary>
        /// The workflow template name serves as the file search pattern, so it may match several
        /// files. The result lists the mode names of the matching study, or is empty if no study
        /// name matches.
        /// </summary>
        private List<string> GetCurrentStudyExperimentTypes(DirectoryInfo folderPath, string workflowTemplateName, string currentStudyName)
        {
            var searchPattern = workflowTemplateName;
            var msStudySchemaStudy = GetTemplateDataStruct(folderPath.GetFiles(searchPattern), currentStudyName);
            var currentStudyModesNames = new List<string>();

            foreach (var mode in msStudySchemaStudy.Modes)
            {
                currentStudyModesNames.Add(mode.Name);
            }

            return currentStudyModesNames;
        }

        private MyStudy GetTemplateDataStruct(FileInfo[] templateFiles, string currentStudyName)
        {
            // Note currently each file will have only one current study schema object 
            var currentCustomStudy = new MyStudy { Modes = new List<MyStudyExperimentMode>() };

            // The loop stops at the first file whose study name matches exactly. If none matches,
            // the result is an empty study with no modes.
            foreach (var templateFile in templateFiles)
            {
                using (FileStream fs = new FileStream(templateFile.FullName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        try
                        {
                            var study = JsonConvert.DeserializeObject<MyStudy>(sr.ReadToEnd());

                            // The study name must match exactly and with case. A file that yields
                            // a null study or a null name throws here and is logged and skipped.
                            if (study.Name.Equals(currentStudyName))
                            {
                                currentCustomStudy = study;
                                break;
                            }

                            continue;
                        }
                        catch (Exception e)
                        {
                            _logger.LogError("GetTemplateDataStruct - Invalid JSON File: {0}, error :{1}", templateFile.Name, e.Message);
                            continue;
                        }
                    }
                }
            }

            return currentCustomStudy;
        }

        /// <summary>
        /// For each configured mode in order, takes the first template whose modeInfo.name equals
        /// it exactly. That template's JSON is added to the result, and its modeInfo value is
        /// stored as a wrapped entry. Mode names that appear twice make the same template be added
        /// twice.
        /// </summary>
        private List<string> GetConfiguredConcepts(List<string> configuredModes, List<dynamic> dynamicConcepts)
        {
            if (configuredModes == null)
            {
                return null;
            }

            var gridConfig = new List<string>();
            // The shared list is cleared before matching, so it holds only the modes of the latest
            // call.
            _jsonAllModeInfos.Clear();

            foreach (var mode in configuredModes)
            {
                foreach (var concept in dynamicConcepts)
                {
                    var serializedConcept = JsonConvert.SerializeObject(concept);

                    // A file belongs to the mode that its modeInfo names. For each mode only the
                    // first matching file is used.
                    if (mode.Equals((concept as JToken)?.SelectToken("modeInfo.name")?.ToString()))
                    {
                        gridConfig.Add(serializedConcept);

                        // Iterating the template object yields its top-level properties in file
                        // order. The first one whose text contains "modeInfo", in its name or its
                        // value, is the one that is stored.
                        foreach (var conceptItem in concept)
                        {
                            if (conceptItem.ToString().Contains("modeInfo"))
                            {
                                // A property has exactly one child, its value, so each matched
                                // template stores one entry.
                                foreach (var modeInfo in conceptItem)
                                {
                                    dynamic item = new ExpandoObject();
                                    // The member name ModeInfo sets the wrapper key that
                                    // GetModeInfo strips from the serialized text.
                                    item.ModeInfo = modeInfo;
                                    _jsonAllModeInfos.Add(item);
                                }

                                break;
                            }
                        }

                        // After the first match the remaining templates are not checked for this
                        // mode.
                        break;
                    }
                }
            }

            return gridConfig;
        }
    }
}
