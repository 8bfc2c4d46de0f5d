/*
 * Declares how each import file type is parsed and loaded. Each LoadInformation attribute pairs a
 * regex with named groups with a destination table, a necessity flag and a file type.
 * ConvertersCache reads those attributes once through reflection and builds one loader for each.
 * It then adds UC, DC and License entries in code. Callers look up a loader by ImportFileType or
 * enumerate all of them, and Convert hands a stream to the base class, which writes it into that
 * loader's table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Stubs.SqlServer;
using System.IO;
using System.Linq;

using Lantevan.WinNcc.DosNccConverter;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    // Each attribute becomes one cache entry keyed by FileType, so these FileType values must be
    // distinct from each other and from UC, DC and License.
    [LoadInformation(
        RegexPatternString = @"(?<Id_Abn>[0-9a-fA-F]+)\s+(?<Alias>.+)",
        DestinationTableName = "[Import].[UserAlias]",
        FilePrefix = "AL",
        IsFileNecessary = true,
        FileType = ImportFileType.UserAlias)]
    [LoadInformation(
        RegexPatternString = @"(?<Id_Abn>[0-9a-fA-F]+)\s+(?<Name_Abn>.+)",
        DestinationTableName = "[Import].[Aboname]",
        FilePrefix = "AN",
        IsFileNecessary = true,
        FileType = ImportFileType.Aboname)]
    [LoadInformation(
        RegexPatternString = @"(?<Id_NO>[0-9a-fA-F]{8})0\s+(?<Count>[0-9]+)",
        DestinationTableName = "[Import].Tunnel",
        FilePrefix = "TU",
        IsFileNecessary = true,
        FileType = ImportFileType.Tunnel)]
    [LoadInformation(
        RegexPatternString = @"(?<IdGroup>[0-9a-fA-F]{8})\s+(?<IdElement>[0-9a-fA-F]{8})\s+(?<TypElement>[AaGg]{1})",
        DestinationTableName = "[Import].[NodeGrp]",
        FilePrefix = "NG",
        IsFileNecessary = false,
        FileType = ImportFileType.NodeGrp)]
    [LoadInformation(
        RegexPatternString = @"(?<Name>.+)\s+(?<On>1|0)\s+(?<Type>S|G|A)\s+(?<N_Address_8>[0-9A-Fa-f]+)\s+(?<Ident_2>[0-9A-Fa-f]+)",
        DestinationTableName = "[Import].[NodeName]",
        FilePrefix = "NN",
        IsFileNecessary = false,
        FileType = ImportFileType.NetworkNode)]
    [LoadInformation(
        RegexPatternString = @"(?<Id_App>[0-9a-fA-F]{4})\s+(?<Id_NO>[0-9a-fA-F]{8})\s+(?<BankType>.+)",
        DestinationTableName = "[Import].[BanClir]",
        FilePrefix = "BC",
        IsFileNecessary = true,
        FileType = ImportFileType.BanClir)]
    [LoadInformation(
        RegexPatternString = @"(?<Id_Abn>[0-9a-fA-F]{8})\s+(?<Id_UG>[0-9a-fA-F]{8})\s+(?<Id_NO>[0-9a-fA-F]{8})\s+(?<Main>[01]{1})\s+(?<Open>[01]{1})",
        DestinationTableName = "[Import].[UserList]",
        FilePrefix = "UL",
        IsFileNecessary = true,
        FileType = ImportFileType.UserList)]
    [LoadInformation(
        RegexPatternString = @"(?<Name_UG>.+)\s+(?<Id_UG>[0-9a-fA-F]{8})\s+(?<Id_NO>[0-9a-fA-F]{8})\s+(?<Type_NO>[AaGgSs]{1})",
        DestinationTableName = "[Import].[UserName]",
        FilePrefix = "UN",
        IsFileNecessary = true,
        FileType = ImportFileType.UserName)]
    public class DataLoaderFromImportFiles : DataLoaderFromFiles
    {
        // Set only by the constructor; for attribute-built loaders it comes from IsFileNecessary
        // on the attribute.
        private readonly bool isFileNecessary;
        public bool IsFileNecessary
        {
            get
            {
                return this.isFileNecessary;
            }
        }

        // Among the entries built here, only the License entry sets this to true.
        public bool UseFilePrefixAsFileName { get; set; }

        public DataLoaderFromImportFiles(string regexPatternString, string destinationTableName, bool isFileNecessary)
            : base(regexPatternString, destinationTableName, null)
        {
            this.isFileNecessary = isFileNecessary;
        }

        // Each call builds a new table with CreateDataTable and passes it, with the stream and
        // connection, to WriteExportToDb.
        public override void Convert(SqlConnection connection, Stream fileStream)
        {
            base.WriteExportToDb(base.CreateDataTable(), fileStream, connection);
        }
    }


    internal class ConvertersCache : IEnumerable<KeyValuePair<ImportFileType, DataLoaderFromImportFiles>>
    {
        /// <summary>
        /// Built in the static initializer, so any exception in the constructor below makes the
        /// type unusable for the rest of the process.
        /// </summary>
        public static readonly ConvertersCache Instance = new ConvertersCache();

        private readonly IDictionary<ImportFileType, DataLoaderFromImportFiles> converters = new Dictionary<ImportFileType, DataLoaderFromImportFiles>();

        private ConvertersCache()
        {
            var type = typeof(DataLoaderFromImportFiles);
            // GetCustomAttributes(true) also returns inherited attributes, and Cast throws if any
            // of them is not a LoadInformationAttribute.
            var attributes = type.GetCustomAttributes(true).Cast<LoadInformationAttribute>().ToList();

            foreach (var attr in attributes)
            {
                // Dictionary.Add throws ArgumentException on a duplicate FileType, so two
                // attributes with the same type stop construction.
                converters.Add(
                    attr.FileType,
                    new DataLoaderFromImportFiles(
                    attr.RegexPatternString,
                    attr.DestinationTableName,
                    attr.IsFileNecessary));
            }

            // The lambda appends " 1" to each string it receives. For example, "0000000A 0000000B"
            // becomes "0000000A 0000000B 1", so a string holding only the two identifiers still
            // matches with IsTrustedLink 1.
            converters.Add(ImportFileType.UC, new DataLoaderFromImportFiles(
                @"(?<ID_UG_1>[0-9a-fA-F]{8})\s+(?<ID_UG_2>[0-9a-fA-F]{8})\s+(?<IsTrustedLink>[0-3]{1})",
                "[Import].[UserCros]", true) { ConvertFileString = s => s + " " + 1 });

            // Uses the same pattern and string conversion as UC; only the destination table
            // differs.
            converters.Add(ImportFileType.DC, new DataLoaderFromImportFiles(
                @"(?<ID_UG_1>[0-9a-fA-F]{8})\s+(?<ID_UG_2>[0-9a-fA-F]{8})\s+(?<IsTrustedLink>[0-3]{1})",
                "[Import].[DelUserCros]", true) { ConvertFileString = s => s + " " + 1 });

            // The License loader is built in code rather than from an attribute; it must derive
            // from DataLoaderFromImportFiles to be stored here.
            converters.Add(ImportFileType.License, new LicenseFileLoader(false) { UseFilePrefixAsFileName = true });
        }

        public DataLoaderFromImportFiles this[ImportFileType key]
        {
            get
            {
                // A type that was never registered throws KeyNotFoundException, not null.
                return converters[key];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return converters.GetEnumerator();
        }

        /// <summary>
        /// Enumeration follows the dictionary's order, which the code does not tie to the order of
        /// registration.
        /// </summary>
        public IEnumerator<KeyValuePair<ImportFileType, DataLoaderFromImportFiles>> GetEnumerator()
        {
            return converters.GetEnumerator();
        }
    }
}
