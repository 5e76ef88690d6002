/*
 * Converts AcquireX experiments to and from a sectioned CSV file using CsvHelper. Export writes
 * name/value header rows first. It then writes an ExperimentParameters section with one row per
 * group, followed by template and standard injection sections, each starting with a title row and
 * a column-header row. Import reads the same layout through one CsvReader that is passed from
 * helper to helper. Each helper leaves the reader on the row the next one expects, so the reads
 * must run in file order: experiment info, parameters, template injections, standard injections.
 * Failures come back as localized message strings rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using BrimerelFisher.UXLibrary.Common.Logging;
using BrimerelFisher.Xcalibur.AcquireX.Contracts.Model;
using BrimerelFisher.Xcalibur.Service.Contract.AcquireX;
using CsvHelper;
using BrimerelFisher.Xcalibur.Service.Contract.Constants;
using BrimerelFisher.Xcalibur.Service.Contract.DataModel;
using CsvHelper.Configuration;
using System.Diagnostics.CodeAnalysis;
using BrimerelFisher.Xcalibur.AcquireX.Parts.Helpers;
using BrimerelFisher.Xcalibur.Localization;

namespace BrimerelFisher.Xcalibur.Service.ImplAcquireX
{
    /// <summary>
    /// Holds no per-file state; each export or import opens and disposes its own reader or writer,
    /// so one instance can handle several files in turn.
    /// </summary>
    public class AcquireXCsvManager : IAcquireXExportManager
    {
        private ILogger _logger;
        /// <summary>
        /// Supplies the default processing parameters that each imported group starts from before
        /// its CSV columns overwrite them.
        /// </summary>
        private XsldHelper _xsldHelper;
        public AcquireXCsvManager(ILogger logger)
        {
            _logger = logger;
            _xsldHelper = new XsldHelper(_logger);
        }

        /// <summary>
        /// Returns the literal "ExportSuccess" on success and a localized error if writing throws.
        /// A blank file name or a null experiment returns an empty string without touching the file
        /// system.
        /// </summary>
        public string ExportExperiment(string fileName, AcquireXExperiment experiment)
        {
            if(string.IsNullOrWhiteSpace(fileName) || experiment == null){
                return string.Empty;
            }
            try
            {
                // StreamWriter creates or overwrites the file. Both usings flush and close it even
                // when a section throws partway.
                using (StreamWriter writer = new StreamWriter(fileName))
                using (var csvExportWriter = new CsvHelper.CsvWriter(writer))
                {
                    // The registered class map decides which Injection columns are written.
                    // ImportExperiment registers the same map for the same type, so a file only
                    // round-trips under its own experiment type.
                    if (experiment.ExperimentType == AcquireXExperimentType.AgileDataStrategy)
                    {
                        csvExportWriter.Configuration.RegisterClassMap<InjectionModelMap>();
                    }
                    else
                    {
                        csvExportWriter.Configuration.RegisterClassMap<LegacyExperimentInjectionMap>();
                    }
                    // These six rows must stay in this order, because GetExperimentInfo checks
                    // each row's first cell against the expected name in sequence.
                    WriteExperimentHeader(csvExportWriter, "Version", experiment.Version);
                    WriteExperimentHeader(csvExportWriter, "ExperimentType", experiment.ExperimentType);
                    WriteExperimentHeader(csvExportWriter, "StorageFolder", experiment.StorageFolder);
                    WriteExperimentHeader(csvExportWriter, "ExperimentName", experiment.ExperimentName);
                    WriteExperimentHeader(csvExportWriter, "UseNameExtension", experiment.UseNameExtension);
                    WriteExperimentHeader(csvExportWriter, "IsDisplayCommentColumn", experiment.IsDisplayCommentColumn);

                    // The parameter section is written only when the dictionary has entries. A
                    // file without it is later rejected on import with the no-group-parameters
                    // error.
                    if (experiment.GroupParametersDictionary != null && experiment.GroupParametersDictionary.Keys.Any() && experiment.GroupParametersDictionary.Values.Any())
                    {
                        // Calling NextRecord with no fields writes an empty line. The importer
                        // relies on that blank line to end the header block and to separate
                        // sections.
                        csvExportWriter.NextRecord();
                        csvExportWriter.WriteField("ExperimentParameters");
                        csvExportWriter.NextRecord();
                        // The column names come from the per-type header array. On import they
                        // become the property names of each dynamic row, which
                        // GetParametersDictionary matches by name.
                        foreach (var header in GetParamHeaders(experiment.ExperimentType))
                        {
                            csvExportWriter.WriteField(header);
                        }
                        csvExportWriter.NextRecord();
                        WriteExperimentParameters(csvExportWriter, experiment.GroupParametersDictionary, experiment.ExperimentType);
                    }

                    if(experiment.Injections != null && experiment.Injections.Any())
                    {
                        csvExportWriter.NextRecord();
                        csvExportWriter.WriteField("AcquireXTemplateInjections");
                        csvExportWriter.NextRecord();
                        // The header row is written explicitly so the reader can call ReadHeader
                        // on it and check its first name against the known injection headers.
                        csvExportWriter.WriteHeader(typeof(Injection));
                        csvExportWriter.NextRecord();
                        csvExportWriter.WriteRecords(experiment.Injections);
                        // This trailing empty line ends the template section. The import loop
                        // stops on a row whose first three cells are empty.
                        csvExportWriter.NextRecord();
                    }

                    // Unlike the template section, no extra empty line is written before this
                    // title. The blank row from the previous section already separates the two.
                    if(experiment.SequenceGridArray != null && experiment.SequenceGridArray.Any())
                    {
                        csvExportWriter.WriteField("Standard Injections");
                        csvExportWriter.NextRecord();
                        csvExportWriter.WriteHeader(typeof(Injection));
                        csvExportWriter.NextRecord();
                        csvExportWriter.WriteRecords(experiment.SequenceGridArray);
                    }
                }
                return "ExportSuccess";
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                // Only the exception message is logged; the caller sees a generic export error
                // whatever went wrong.
                return ErrorStrings.AcqxExport_DefaultExportError;
            }
        }

        /// <summary>
        /// Returns the experiment only when every section parses and validation passes. Otherwise
        /// it returns null, and errorMessage holds the reason; a blank file name returns null with
        /// an empty message.
        /// </summary>
        public AcquireXExperiment ImportExperiment(AcquireXExperimentType expType, string fileName, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }
            try
            {
                using (StreamReader readerFile = new StreamReader(fileName))
                using (var csvImportReader = new CsvReader(readerFile))
                {
                    if (expType == AcquireXExperimentType.AgileDataStrategy)
                    {
                        csvImportReader.Configuration.RegisterClassMap<InjectionModelMap>();
                    }
                    else
                    {
                        csvImportReader.Configuration.RegisterClassMap<LegacyExperimentInjectionMap>();
                    }
                    // Blank lines must be kept as rows, because section ends and the optional
                    // display-comment header are detected by empty first cells.
                    csvImportReader.Configuration.IgnoreBlankLines = false;
                    // Starts from placeholder values. GetExperimentInfo overwrites the header
                    // fields, and the collections are replaced only after validation succeeds.
                    var importedExperiment = new AcquireXExperiment(string.Empty, AcquireXExperimentType.Legacy, string.Empty, string.Empty, false, false, false, new List<Injection>(), new List<Injection>(), string.Empty, null);

                    GetExperimentInfo(csvImportReader, importedExperiment, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return null;
                    }

                    // The type read from the file must equal the requested one. The class map
                    // registered above was chosen from the requested type, so a mismatch would
                    // read the wrong columns.
                    if(importedExperiment.ExperimentType != expType)
                    {
                        errorMessage = ErrorStrings.AcqxImport_IncompatibleExperimentType;
                        return null;
                    }

                    // The reader is now on the blank row after the header block, and this call
                    // moves it into the parameter section.
                    List<dynamic> importParameters = GetExperimentParameters(expType, csvImportReader, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return null;
                    }
                    if (importParameters == null || !importParameters.Any())
                    {
                        errorMessage = ErrorStrings.AcqxImport_NoGroupParamError;
                        return null;
                    }

                    // Template injections are required. A missing section title yields an empty
                    // list, which becomes the no-injections error below.
                    List<Injection> importInjections = GetExperimentInjections(expType, csvImportReader, "AcquireXTemplateInjections", out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        return null;
                    }
                    if (importInjections == null || !importInjections.Any())
                    {
                        errorMessage = ErrorStrings.AcqxImport_NoInjError;
                        return null;
                    }
                    // AgileDataStrategy files never read a standard section, so this stays empty
                    // for them. For other types a failed read here returns null without a message,
                    // and validation then skips the standard checks.
                    List<Injection> standardInjections = new List<Injection>();
                    if (expType != AcquireXExperimentType.AgileDataStrategy)
                    {
                        standardInjections = GetExperimentInjections(expType, csvImportReader, "Standard Injections", out errorMessage);
                    }

                    if (importParameters.Any() && importInjections.Any())
                    {
                        // A parse failure or a duplicate key inside GetParametersDictionary comes
                        // back as null, which is reported here as a group-parameter error.
                        Dictionary<string, AcquireXGroupParameters> importGroupParams = GetParametersDictionary(expType, importParameters);
                        if(importGroupParams == null || !importGroupParams.Keys.Any())
                        {
                            errorMessage = ErrorStrings.AcqxImport_GroupParamError;
                            return null;
                        }

                        // If validation fails, execution falls through to the final return null,
                        // and errorMessage keeps the reason the validator set.
                        if (ValidateImportedData(expType, importGroupParams, importInjections, standardInjections, out errorMessage))
                        {
                            errorMessage = string.Empty;
                            importedExperiment.GroupParametersDictionary = importGroupParams;
                            importedExperiment.Injections = importInjections;
                            importedExperiment.SequenceGridArray = standardInjections;
                            return importedExperiment;
                        }
                    }
                }
            }
            catch (FileNotFoundException fEx)
            {
                // FileNotFoundException derives from IOException, so this handler must come before
                // the IOException one or it would never run.
                _logger.LogError(fEx.Message);
                errorMessage = string.Format(ErrorStrings.AcqxImport_FileNotFoundError, fileName);
                return null;
            }
            catch (IOException ioEx)
            {
                // Any other IOException, such as the file being locked by another process, is
                // reported as file-in-use.
                _logger.LogError(ioEx.Message);
                errorMessage = string.Format(ErrorStrings.AcqxImport_FileInUseError, fileName); 
                return null;
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                errorMessage = ErrorStrings.AcqxImport_DefaultImportError;
                return null;
            }
            return null;
        }

        /// <summary>
        /// Returns (value, empty) when the current row's first cell equals headerName and its
        /// second cell is non-empty. Otherwise it returns (empty, errorMessage) and leaves the
        /// reader where it was, so the next header check looks at the same row.
        /// </summary>
        private (string, string) ReadExperimentHeader(CsvReader csv, string headerName, string errorMessage)
        {
            if (string.IsNullOrEmpty(headerName))
            {
                return (string.Empty, errorMessage);
            }
            string result;
            if (csv.GetField<string>(0).Equals(headerName))
            {
                var valueCheck = csv.GetField<string>(1);
                if (string.IsNullOrEmpty(valueCheck))
                {
                    return (string.Empty, errorMessage);
                }
                result = valueCheck;
                // Advancing only on success means each successful header read leaves the reader on
                // the row for the next header.
                csv.Read();
            }
            else
            {
                return (string.Empty, errorMessage);
            }
            return (result, string.Empty);
        }

        /// <summary>
        /// Writes one name/value row in the form ReadExperimentHeader expects: name in column 0,
        /// value in column 1.
        /// </summary>
        private void WriteExperimentHeader(CsvWriter csv, string headerName, object headerValue)
        {
            csv.WriteField(headerName);
            csv.WriteField(headerValue);
            csv.NextRecord();
        }

        /// <summary>
        /// Any type not listed, such as Legacy, gets no header names, so its parameter header row
        /// is empty.
        /// </summary>
        private string[] GetParamHeaders(AcquireXExperimentType expType)
        {
            switch (expType)
            {
                case AcquireXExperimentType.AgileDataStrategy:
                    return ExportConstants.ParamHeaders;
                case AcquireXExperimentType.Ipe:
                    return ExportConstants.IPEParamHeaders;
                case AcquireXExperimentType.DeepScan:
                    return ExportConstants.DeepScanParamHeaders;
            }
            return new string[] { };
        }

        /// <summary>
        /// The fields written per row must line up with GetParamHeaders for the same type. For
        /// example, an AgileDataStrategy row has 13 fields (group key, two methods, ten processing
        /// values), a DeepScan row has 11 (no key, no MzTolerance), and an Ipe row has 7.
        /// </summary>
        private void WriteExperimentParameters(CsvWriter csv, Dictionary<string, AcquireXGroupParameters> groupParameters, AcquireXExperimentType expType)
        {
            foreach (var group in groupParameters)
            {
                // Only AgileDataStrategy writes the group key. Other types hold a single group,
                // which import always keys by the default group ID.
                if(expType == AcquireXExperimentType.AgileDataStrategy)
                {
                    csv.WriteField(group.Key);
                }
                csv.WriteField(group.Value.FullScanMethod);
                csv.WriteField(group.Value.MsnTemplateMethod);
                csv.WriteField(group.Value.ProcessingParameters.ExclusionIntensityFactor);
                // Ipe rows leave out preferred ions, the inclusion values and the inclusion
                // threshold. On import those keep the defaults from XsldHelper.
                if(expType != AcquireXExperimentType.Ipe)
                {
                    csv.WriteField(group.Value.ProcessingParameters.SelectedPreferredIons);
                }
                csv.WriteField(group.Value.ProcessingParameters.ExclusionWindowSeconds);
                csv.WriteField(group.Value.ProcessingParameters.AutomaticallyAddIsotopes);
                csv.WriteField(group.Value.ProcessingParameters.ExclusionPeakWindowExtension);

                if (expType != AcquireXExperimentType.Ipe)
                {
                    csv.WriteField(group.Value.ProcessingParameters.InclusionPeakWindowExtension);
                    csv.WriteField(group.Value.ProcessingParameters.InclusionIntensityFactor);
                }

                csv.WriteField(group.Value.ProcessingParameters.ExclusionListIntensityThreshold);
                if (expType != AcquireXExperimentType.Ipe)
                {
                    csv.WriteField(group.Value.ProcessingParameters.InclusionListIntensityThreshold);
                }

                if (expType == AcquireXExperimentType.AgileDataStrategy)
                {
                    csv.WriteField(group.Value.ProcessingParameters.MzTolerance);
                }
                csv.NextRecord();
            }
        }

        /// <summary>
        /// Reads the header rows into experiment and sets errorMessage on the first problem. On
        /// return without an error, the reader sits on the empty row before the parameter section.
        /// </summary>
        private void GetExperimentInfo(CsvReader csv, AcquireXExperiment experiment, out string errorMessage)
        {
            errorMessage = string.Empty;
            // The first Read loads the first line. ReadExperimentHeader inspects the current row
            // without reading first.
            csv.Read();
            var isVersionHeaderError = false;
            var isExpTypeHeaderError = false;
            string tmpVersion;
            (tmpVersion, errorMessage) = ReadExperimentHeader(csv, "Version", ErrorStrings.AcqxImport_VersionMissingError);
            // Version is kept even on failure, as an empty string. The failure is only recorded so
            // it can be combined with the type check below.
            experiment.Version = tmpVersion;
            if (!string.IsNullOrEmpty(errorMessage))
            {
                isVersionHeaderError = true;
            }
            // Because a failed Version read does not advance, a file that starts with
            // ExperimentType still has its type parsed from the first row.
            string expType;
            (expType, errorMessage) = ReadExperimentHeader(csv, "ExperimentType", ErrorStrings.AcqxImport_ExpTypeMissingError);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                isExpTypeHeaderError = true;
            }
            else
            {
                try
                {
                    // Enum.Parse accepts a member name or a numeric string and throws on anything
                    // else. An unparsable type returns at once, ahead of any missing-header error.
                    var expTypeParsed = Enum.Parse(typeof(AcquireXExperimentType), expType);
                    experiment.ExperimentType = (AcquireXExperimentType)expTypeParsed;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex.Message);
                    errorMessage = string.Format(ErrorStrings.AcqxImport_UnsupportedExpTypeError, expType);
                    return;
                }
            }
            // Missing both Version and ExperimentType is reported as not an experiment file at
            // all, rather than as a single missing header.
            if(isVersionHeaderError && isExpTypeHeaderError)
            {
                errorMessage = ErrorStrings.AcqxImport_InvalidExperimentFile;
                return;
            }
            if (isVersionHeaderError)
            {
                errorMessage = ErrorStrings.AcqxImport_ExpHeaderError;
                return;
            }
            if (isExpTypeHeaderError)
            {
                errorMessage = ErrorStrings.AcqxImport_ExpTypeMissingError;
                return;
            }

            (experiment.StorageFolder, errorMessage) = ReadExperimentHeader(csv, "StorageFolder", ErrorStrings.AcqxImport_StorageFolderError);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return;
            }
            (experiment.ExperimentName, errorMessage) = ReadExperimentHeader(csv, "ExperimentName", ErrorStrings.AcqxImport_ExpNameError);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return;
            }
            string useNameExtStr;
            (useNameExtStr, errorMessage) = ReadExperimentHeader(csv, "UseNameExtension", ErrorStrings.AcqxImport_UseNameExtError);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return;
            }
            bool useNameExt;
            // A value that is not "true" or "false" (case-insensitive) is read as false instead of
            // raising an error. The same holds for IsDisplayCommentColumn below.
            bool.TryParse(useNameExtStr, out useNameExt);
            experiment.UseNameExtension = useNameExt;

            // After UseNameExtension the reader sits on the next row. An empty first cell there
            // means the blank separator has come straight away, and IsDisplayCommentColumn keeps
            // its constructor value.
            if (string.IsNullOrEmpty(csv.GetField<string>(0)))
            {
                // this is legacy export file does not have Is Display comment column data..just return
                return;
            }

            string isDisplayCommentStr;
            (isDisplayCommentStr, errorMessage) = ReadExperimentHeader(csv, "IsDisplayCommentColumn", ErrorStrings.AcqxImport_DisplayCommentColumnError);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                return;
            }
            bool isDisplayComment;
            bool.TryParse(isDisplayCommentStr, out isDisplayComment);
            experiment.IsDisplayCommentColumn = isDisplayComment;
            return;
        }

        /// <summary>
        /// Returns one dynamic row per group, an empty list when the section title or expected
        /// header is missing, or null with ParamReadError when CsvHelper throws.
        /// </summary>
        private List<dynamic> GetExperimentParameters(AcquireXExperimentType expType, CsvReader csv, out string errorMessage)
        {
            var parameters = new List<dynamic>();
            errorMessage = string.Empty;
            try
            {
                csv.Read();
                // Moves from the blank separator onto the line that should hold the section title.
                // Any other text there gives an empty list, which ImportExperiment reports as no
                // group parameters.
                if (csv.GetField<string>(0).Equals("ExperimentParameters"))
                {
                    csv.Read();
                    // ReadHeader turns the column-name row into the header, so GetRecord<dynamic>
                    // below yields objects whose property names are those columns.
                    csv.ReadHeader();
                    // Only AgileDataStrategy files are checked here, and only on the first column
                    // name, which has to be the group key column that GetParametersDictionary
                    // reads by position.
                    if (expType == AcquireXExperimentType.AgileDataStrategy && csv.Context.HeaderRecord[0] != ExportConstants.ParamHeaders[0])
                    {
                        return parameters;
                    }
                    while (csv.Read())
                    {
                        // A row with its first three cells empty is the blank separator. Stopping
                        // here leaves the reader on that row for GetExperimentInjections.
                        if (string.IsNullOrEmpty(csv.GetField<string>(0)) && string.IsNullOrEmpty(csv.GetField<string>(1)) && string.IsNullOrEmpty(csv.GetField<string>(2)))
                        {
                            break;
                        }
                        parameters.Add(csv.GetRecord<dynamic>());
                    }
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e.Message);
                errorMessage = ErrorStrings.AcqxImport_ParamReadError;
                return null;
            }
            return parameters;
        }

        /// <summary>
        /// Reads one named injection section into Injection objects using the registered class map.
        /// A wrong title or header gives an empty list, and a read failure gives null.
        /// </summary>
        private List<Injection> GetExperimentInjections(AcquireXExperimentType expType, CsvReader csv, string injectionType, out string errorMessage)
        {
            var injections = new List<Injection>();
            errorMessage = string.Empty;
            bool isAds = expType == AcquireXExperimentType.AgileDataStrategy;
            try
            {
                // The template section starts after a blank row, so one Read reaches its title.
                // The standard section title is already current, because the Read at the end of
                // the template call moved onto it.
                if(injectionType != "Standard Injections")
                {
                    csv.Read();
                }
                if (!string.IsNullOrEmpty(csv.GetField<string>(0)) && csv.GetField<string>(0).Equals(injectionType))
                {
                    csv.Read();
                    csv.ReadHeader();
                    // The first column name must be one of the known injection headers. If it is
                    // not, the section is skipped and an empty list is returned.
                    if (ExportConstants.InjHeaders.Contains(csv.Context.HeaderRecord[0]))
                    {
                        while (csv.Read())
                        {
                            if (string.IsNullOrEmpty(csv.GetField<string>(0)) && string.IsNullOrEmpty(csv.GetField<string>(1)) && string.IsNullOrEmpty(csv.GetField<string>(2)))
                            {
                                break;
                            }
                            var injectionItem = csv.GetRecord<Injection>();
                            if (injectionItem != null)
                            {
                                injectionItem.SequenceItemType = "Injection";
                                // Non-AgileDataStrategy experiments have a single group keyed by
                                // the default ID in GetParametersDictionary, so each injection is
                                // pointed at that key for the validators' dictionary lookups.
                                if (!isAds) { 
                                    injectionItem.GroupId = ConstantStrings.DefaultGroupId.ToString();
                                }
                                injections.Add(injectionItem);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // For the standard section the error message stays empty, so ImportExperiment
                // carries on with a null list of standard injections.
                if(injectionType == "Standard Injections")
                {
                    // do not show error for 'standard' injections
                    return null;
                }
                _logger.LogError(e.Message);
                errorMessage = ErrorStrings.AcqxImport_InjReadError;
                return null;
            }
            // After the loop breaks on the blank separator, this Read moves onto the next
            // section's title row. At end of file it just returns false.
            csv.Read(); //read next line to move to next section
            return injections;
        }

        private bool ValidateImportedData(AcquireXExperimentType expType, Dictionary<string, AcquireXGroupParameters> groupParams, List<Injection> injections, List<Injection> stdInjections, out string errorMessage)
        {
            if (expType == AcquireXExperimentType.AgileDataStrategy)
            {
                return ValidateImportedExperimentDataForAds(groupParams, injections, out errorMessage);
            }
            else
            {
                return ValidateImportedExperimentForLegacy(groupParams, injections, stdInjections, out errorMessage);
            }
        }
        /// <summary>
        /// Checks AgileDataStrategy data: at most 200 injections and 25 groups, group IDs rising in
        /// steps of at most one from 1, group keys matching the highest ID used, and each
        /// injection's method matching its group.
        /// </summary>
        private bool ValidateImportedExperimentDataForAds(Dictionary<string, AcquireXGroupParameters> groupParams, List<Injection> injections, out string errorMessage)
        {
            bool isValid = true;
            var groupIds = groupParams?.Keys;
            if (groupIds == null || !groupIds.Any() || injections == null || !injections.Any())
            {
                errorMessage = ErrorStrings.AcqxImport_NoGroupParamError;
                return false;
            }
            // first check if number of injections exceeds max and groupId exceeds max
            if (injections.Count > 200)
            {
                errorMessage = string.Format(ErrorStrings.AcqxImport_MaxInjectionError, 200);
                return false;
            }
            if (groupIds.Count > 25)
            {
                errorMessage = string.Format(ErrorStrings.AcqxImport_MaxGroupError, 25);
                return false;
            }
            try
            {
                // Tracks the highest group ID seen so far. Starting at 0 forces the first
                // injection to be in group 1.
                var iCurrentGroupId = 0;
                errorMessage = string.Empty;
                var tmpCurrentGroupId = 0;
                // inside the injections, groupid order in ascending starting with 1
                foreach (var injection in injections)
                {
                    if (int.TryParse(injection.GroupId, out tmpCurrentGroupId))
                    {
                        // Each ID must be nonzero and equal to the previous one or one more than
                        // it. For example, 1,1,2,3 passes; 1,3 fails (3 > 1+1); 2 as the first ID
                        // fails (2 > 0+1); 1,2,1 fails (1 < 2). Non-numeric IDs fail in the else
                        // branch.
                        if (tmpCurrentGroupId == 0 || tmpCurrentGroupId < iCurrentGroupId || tmpCurrentGroupId > iCurrentGroupId + 1)
                        {
                            isValid = false;
                            break;
                        }
                        iCurrentGroupId = tmpCurrentGroupId;
                    }
                    else
                    {
                        isValid = false;
                        break;
                    }
                }
                if (!isValid)
                {
                    errorMessage = ErrorStrings.AcqxImport_InjNotSequentialError;
                    return false;
                }

                //check groupids in the group parameters, numbers exist inside injections
                var orderedGroupIds = groupIds.OrderBy(x => Convert.ToInt32(x));
                // Keys are sorted numerically. The largest key has to equal the highest injection
                // group, and the key count has to equal it as well. For example, injections
                // reaching 3 need keys "1","2","3". A non-numeric key makes Convert.ToInt32 throw
                // here, which the catch reports as a group-parameter error.
                if (!iCurrentGroupId.ToString().Equals(orderedGroupIds.LastOrDefault()) ||
                    iCurrentGroupId != orderedGroupIds.Count())
                {
                    errorMessage = ErrorStrings.AcqxImport_GroupMismatchError;
                    isValid = false;
                }

                if (isValid)
                {
                    // for each injection, compare the acq methods with the group parameters
                    isValid = ValidateInjectionsWithGroupParameters(injections, groupParams, out errorMessage);
                }
            }
            catch (Exception e)
            {
                // This also catches KeyNotFoundException from the method check when an injection's
                // group ID has no key, and reports it as a group-parameter error.
                isValid = false;
                _logger.LogError(e.Message);
                errorMessage = ErrorStrings.AcqxImport_GroupParamError;
            }
            return isValid;
        }
        /// <summary>
        /// Checks non-AgileDataStrategy data: exactly one group, each template injection's method
        /// matching it, and each standard injection using either of that group's two methods. There
        /// is no try here, so lookup failures surface in ImportExperiment's general catch.
        /// </summary>
        private bool ValidateImportedExperimentForLegacy(Dictionary<string, AcquireXGroupParameters> groupParams, List<Injection> injections, List<Injection> stdInjections, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (injections == null || !injections.Any() || groupParams == null || !groupParams.Keys.Any())
            {
                errorMessage = ErrorStrings.AcqxImport_DefaultImportError;
                return false;
            }
            // for legacy experiments, groupParams only has 1 entry
            if(groupParams.Keys.Count > 1)
            {
                errorMessage = ErrorStrings.AcqxImport_GroupParamError;
                return false;
            }
            bool isValid = ValidateInjectionsWithGroupParameters(injections, groupParams, out errorMessage);
            // also, check if instrumentmethod of standad injections match the fullscan/msntemplate methods in group params
            if (isValid && stdInjections != null && stdInjections.Any())
            {
                foreach (var injection in stdInjections)
                {
                    // Standard injections may use either the full-scan or the MSn template method,
                    // whatever their sample type.
                    if (!injection.InstMethod.Equals(groupParams[injection.GroupId].FullScanMethod) &&
                        !injection.InstMethod.Equals(groupParams[injection.GroupId].MsnTemplateMethod))
                    {
                        isValid = false;
                        break;
                    }
                }
            }
            if (!isValid)
            {
                // Any failure, whether from the template or the standard injections, ends with the
                // same injection read error.
                errorMessage = ErrorStrings.AcqxImport_InjReadError;
            }
            return isValid;
        }

        /// <summary>
        /// Checks each injection's instrument method against its group's methods according to
        /// sample type, and stops at the first mismatch. Lookups by GroupId throw if the group has
        /// no key, so callers handle the exception.
        /// </summary>
        private bool ValidateInjectionsWithGroupParameters(List<Injection> injections, Dictionary<string, AcquireXGroupParameters> groupParams, out string errorMessage)
        {
            bool isValid = true;
            errorMessage = string.Empty;
            if (injections == null || !injections.Any() || groupParams == null || !groupParams.Keys.Any())
            {
                errorMessage = ErrorStrings.AcqxImport_DefaultImportError;
                return false;
            }
            foreach (var injection in injections)
            {
                switch (injection.AcquireXSampleType)
                {
                    // Calibration-response injections may use either of the group's two methods.
                    case AcquireXSampleType.MeasureCalibrationResponse:
                        if ((injection.InstMethod != groupParams[injection.GroupId].FullScanMethod) &&
                            (injection.InstMethod != groupParams[injection.GroupId].MsnTemplateMethod))
                        {
                            isValid = false;
                        }
                        break;
                    // Reliability runs have to use the MSn template method.
                    case AcquireXSampleType.ReliabilityRun:
                        if (injection.InstMethod != groupParams[injection.GroupId].MsnTemplateMethod)
                        {
                            isValid = false;
                        }
                        break;
                    // Every other sample type has to use the full-scan method.
                    default:
                        if (injection.InstMethod != groupParams[injection.GroupId].FullScanMethod)
                        {
                            isValid = false;
                        }
                        break;
                }
                if (!isValid)
                {
                    break;
                }
            }
            if (!isValid)
            {
                errorMessage = ErrorStrings.AcqxImport_InjReadError;
            }
            return isValid;
        }

        /// <summary>
        /// Builds the group dictionary from the dynamic rows. Each row starts from XsldHelper
        /// defaults and overwrites only the columns it names, so values a type does not export keep
        /// their defaults. A parse failure or duplicate key makes the whole result null.
        /// </summary>
        private Dictionary<string, AcquireXGroupParameters> GetParametersDictionary(AcquireXExperimentType expType, List<dynamic> importParameters)
        {
            if(importParameters == null || !importParameters.Any())
            {
                return null;
            }
            Dictionary<string, AcquireXGroupParameters> parametersDictionary = new Dictionary<string, AcquireXGroupParameters>();
            try
            {
                foreach (object parameter in importParameters)
                {
                    // Rows that are not ExpandoObject instances are skipped without error.
                    var parameterDict = parameter as ExpandoObject;
                    if(parameterDict != null)
                    {
                        var parameterList = parameterDict.ToList();
                        // For AgileDataStrategy the first column is read as the group key and
                        // skipped by the offset below. Every other type uses the default group ID,
                        // so a second row for those types hits a duplicate key in Add.
                        string key = expType == AcquireXExperimentType.AgileDataStrategy ? (string)parameterList[0].Value : ConstantStrings.DefaultGroupId.ToString();
                        // add default processing params
                        int pspOffset = expType == AcquireXExperimentType.AgileDataStrategy ? 1 : 0;
                        var processingParameters = _xsldHelper.GetDefaultProcessingParameters();
                        var aqParam = new AcquireXGroupParameters(string.Empty, string.Empty, processingParameters);
                        // Columns are matched by header name, not by position. Columns with
                        // unknown names fall to the default case and are ignored.
                        for (int i = pspOffset; i < parameterList.Count; i++)
                        {
                            switch (parameterList[i].Key)
                            {
                                case "FullScanMethod":
                                    aqParam.FullScanMethod = (string)parameterList[i].Value;
                                    break;
                                case "MsnTemplateMethod":
                                    aqParam.MsnTemplateMethod = (string)parameterList[i].Value;
                                    break;

                                case "ExclusionIntensityFactor":
                                    // int.Parse, double.Parse and bool.Parse throw on text they
                                    // cannot parse, for example "1.5" for an int field. The catch
                                    // then returns null for the whole dictionary.
                                    aqParam.ProcessingParameters.ExclusionIntensityFactor = int.Parse((string)parameterList[i].Value);
                                    break;
                                case "SelectedPreferredIons":
                                    aqParam.ProcessingParameters.SelectedPreferredIons = (string)parameterList[i].Value;
                                    break;
                                case "ExclusionWindowSeconds":
                                    aqParam.ProcessingParameters.ExclusionWindowSeconds = double.Parse((string)parameterList[i].Value);
                                    break;
                                case "AutomaticallyAddIsotopes":
                                    aqParam.ProcessingParameters.AutomaticallyAddIsotopes = bool.Parse((string)parameterList[i].Value);
                                    break;
                                case "ExclusionPeakWindowExtension":
                                    aqParam.ProcessingParameters.ExclusionPeakWindowExtension = int.Parse((string)parameterList[i].Value);
                                    break;
                                case "InclusionPeakWindowExtension":
                                    aqParam.ProcessingParameters.InclusionPeakWindowExtension = int.Parse((string)parameterList[i].Value);
                                    break;
                                case "InclusionIntensityFactor":
                                    aqParam.ProcessingParameters.InclusionIntensityFactor = int.Parse((string)parameterList[i].Value);
                                    break;
                                case "ExclusionListIntensityThreshold":
                                    aqParam.ProcessingParameters.ExclusionListIntensityThreshold = (string)parameterList[i].Value;
                                    break;
                                case "InclusionListIntensityThreshold":
                                    aqParam.ProcessingParameters.InclusionListIntensityThreshold = (string)parameterList[i].Value;
                                    break;
                                case "MzTolerance":
                                    aqParam.ProcessingParameters.MzTolerance = int.Parse((string)parameterList[i].Value);
                                    break;
                                default:
                                    break;
                            }
                        }
                        // Dictionary.Add throws on a repeated key, so two rows with the same group
                        // ID also make the result null.
                        parametersDictionary.Add(key, aqParam);
                    }
                }
                return parametersDictionary;
            }
            catch (Exception e)
            {
                // Only the message is logged. The caller turns the null result into the
                // group-parameter error.
                _logger.LogError(e.Message);
                return null;
            }
        }
    }
}
