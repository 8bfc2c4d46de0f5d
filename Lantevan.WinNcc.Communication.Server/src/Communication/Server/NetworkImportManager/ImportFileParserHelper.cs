/*
 * Builds once, through reflection, a parser for every ImportFileType member that has
 * ImportFileTypeAttribute, using that attribute's regex pattern, and returns the parsers by file
 * type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    public static class ImportFileParserHelper
    {
        private static readonly Dictionary<ImportFileType, ImportDeltaRecordParser> fileParsers =
            typeof(ImportFileType).GetFields().Where(x => x.IsDefined(typeof(ImportFileTypeAttribute), false))
                .Select(x => new {fileType = (ImportFileType) x.GetValue(null), regexPatternString = (((ImportFileTypeAttribute) x.GetCustomAttributes(typeof (ImportFileTypeAttribute), false).First())).RegexPatternString })
                .ToDictionary(x => x.fileType, x => new ImportDeltaRecordParser(x.regexPatternString));

        /// <summary>
        /// Returns the shared dictionary itself, so any change a caller makes is seen by every
        /// later lookup.
        /// </summary>
        public static Dictionary<ImportFileType,ImportDeltaRecordParser> GetFileParsers()
        {
            return fileParsers;
        }
        
        public static ImportDeltaRecordParser GetImportParserByFileType(ImportFileType fileType)
        {
            // Throws KeyNotFoundException for a file type that lacks the attribute.
            return fileParsers[fileType];
        }

    }
}
