namespace CALBETO.Visual.Components.Localization.Properties
{
    /// <summary>
    /// The library's message texts. Placeholders are filled by the callers with string.Format.
    /// </summary>
    internal static class Resources
    {
        /// <summary> {0} file, {1} version found, {2} highest version read. </summary>
        internal const string Components_ERR_CpiVersionCheck = "The file '{0}' has version {1}; versions up to {2} can be read.";
        /// <summary> {0} file, {1} start time. </summary>
        internal const string Components_TXT_ReadingFile = "Reading file '{0}' at {1}";
        /// <summary> {0} end time, {1} elapsed time. </summary>
        internal const string Components_TXT_ReadingFileFinishedElapsedTime = "Reading file finished at {0}, elapsed time {1}";
        internal const string Components_TXT_WritingFileFailed = "Writing the file '{0}' failed.";
        internal const string Components_TXT_FileAccessFailed = "The file '{0}' cannot be accessed.";
        internal const string Components_TXT_OpeningDataFileFailed = "Opening the data file '{0}' failed.";
        internal const string Components_TXT_ClosingDataFileFailed = "Closing the data file '{0}' failed.";
        internal const string Components_TXT_ReadingIndexFileFailed = "Reading the index file '{0}' failed.";
        internal const string Components_TXT_WritingIndexFileFailed = "Writing the index file '{0}' failed.";
        internal const string Components_TXT_IdNotUnique = "The ID '{0}' is not unique.";
        // No placeholders: these texts are joined into format strings.
        internal const string Components_TXT_FileSize = "File size";
        internal const string Components_TXT_MemoryUsed = "Memory used";
        internal const string Components_TXT_MemoryAvailable = "Memory available";
        internal const string Components_TXT_Details = "Details:";
        internal const string Components_TXT_EmptyId = "An ID is empty.";
        internal const string Components_TXT_MaxBufferSizeExceeded = "The entry is larger than the buffer reserved for it.";
    }
}
