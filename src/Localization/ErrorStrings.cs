/*
 * Messages containing {0} are format strings that need one argument through string.Format; the
 * others are used as written.
 */
namespace BrimerelFisher.Xcalibur.Localization
{
    /// <summary>
    /// The messages that export and import of experiments show to the user.
    /// </summary>
    public static class ErrorStrings
    {
        public const string AcqxExport_DefaultExportError = "The experiment could not be exported.";
        public const string AcqxImport_DefaultImportError = "The experiment could not be imported.";
        /// <summary>
        /// {0} takes the file name, so "in.csv" gives "The file in.csv was not found."
        /// </summary>
        public const string AcqxImport_FileNotFoundError = "The file {0} was not found.";
        public const string AcqxImport_FileInUseError = "The file {0} is in use by another program.";
        public const string AcqxImport_InvalidExperimentFile = "The file is not an experiment file.";
        public const string AcqxImport_VersionMissingError = "The Version row is missing.";
        public const string AcqxImport_ExpHeaderError = "The experiment header has no Version row.";
        public const string AcqxImport_ExpTypeMissingError = "The ExperimentType row is missing.";
        public const string AcqxImport_UnsupportedExpTypeError = "The experiment type {0} is not supported.";
        public const string AcqxImport_IncompatibleExperimentType = "The file holds an experiment of another type.";
        public const string AcqxImport_StorageFolderError = "The StorageFolder row is missing or empty.";
        public const string AcqxImport_ExpNameError = "The ExperimentName row is missing or empty.";
        public const string AcqxImport_UseNameExtError = "The UseNameExtension row is missing or empty.";
        public const string AcqxImport_DisplayCommentColumnError = "The IsDisplayCommentColumn row is missing or empty.";
        public const string AcqxImport_ParamReadError = "The experiment parameters could not be read.";
        public const string AcqxImport_NoGroupParamError = "The file has no group parameters.";
        public const string AcqxImport_GroupParamError = "The group parameters are not valid.";
        public const string AcqxImport_NoInjError = "The file has no injections.";
        /// <summary>
        /// One message covers both a read failure and an instrument method that is neither its
        /// group's full-scan method nor its MSn template method.
        /// </summary>
        public const string AcqxImport_InjReadError = "The injections could not be read, or an instrument method is not one of its group's methods.";
        /// <summary>
        /// {0} takes the limit, so 500 gives "An experiment can have at most 500 injections."
        /// </summary>
        public const string AcqxImport_MaxInjectionError = "An experiment can have at most {0} injections.";
        public const string AcqxImport_MaxGroupError = "An experiment can have at most {0} groups.";
        /// <summary>
        /// For example, group ids 1, 1, 2, 3 pass; 1, 3 fails because it skips a group, and 2, 3
        /// fails because it does not start at 1.
        /// </summary>
        public const string AcqxImport_InjNotSequentialError = "The group ids of the injections must start at 1 and rise by at most 1.";
        /// <summary>
        /// Applies when the group ids of the injections differ from those of the group parameters,
        /// for example injections in groups 1 and 2 with parameters only for group 1.
        /// </summary>
        public const string AcqxImport_GroupMismatchError = "The groups of the injections do not match the group parameters.";
    }
}
