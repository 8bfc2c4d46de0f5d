/*
 * Copies per-network import and export status from the legacy Exnets table into the domain model.
 * DoWork reads each row of [Import].Exnets once, after resolving the column ordinals by name. For
 * each row, the two ...FromDosNcc methods queue an ImportInfo and/or ExportInfo in the instance
 * lists, but only when the network number parses, the network is in LocalCache and the status
 * column is not null. After the reader is closed, each queued record is written in its own
 * ReadCommitted transaction: integer status codes are mapped to enums and the matching DOS date
 * sets ChangeStatusDate, then the cached network is refreshed and a message reported. A failing
 * row or record is logged and reported without stopping the others.
 */
namespace Lantevan.WinNcc.DosNccConverter
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Stubs.SqlServer;
    using Contracts;
    using Core;
    using Edm;
    using Edm.NHibernate.Utils;
    using EventHandling.Common;
    using Properties;

    [TempExportConvertionDescription("GatewayForInformationAboutTrustedNetworks", "GatewayForInformationAboutTrustedNetworks")]
    internal class NetworkInteractionInformationConverter : BaseConverter
    {
        /// <summary>
        /// Maps DOS export status codes to ExportStatus; both 0 and 4 become NoExport. A code
        /// outside 0–4 makes the indexer throw KeyNotFoundException in ProcessExportInfo, where it
        /// is caught and that record is reported as an error.
        /// </summary>
        private readonly IDictionary<int, ExportStatus> ExportStatusMapping = new Dictionary<int, ExportStatus>
                                                                                  {
                                                                                      {0, ExportStatus.NoExport},
                                                                                      {1, ExportStatus.Sent},
                                                                                      {2, ExportStatus.Delivered},
                                                                                      {3, ExportStatus.Processed},
                                                                                      {4, ExportStatus.NoExport}
                                                                                  };

        /// <summary>
        /// Maps DOS import codes 0–3 to ImportStatus; any other code fails the lookup in
        /// ProcessImportInfo and that record is reported as an error.
        /// </summary>
        private readonly IDictionary<int, ImportStatus> ImportStatusMapping = new Dictionary<int, ImportStatus>
                                                                                  {
                                                                                      {0, ImportStatus.NoImport},
                                                                                      {1, ImportStatus.RequireProcessing},
                                                                                      {2, ImportStatus.Rejected},
                                                                                      {3, ImportStatus.Accepted}
                                                                                  };

        /// <summary>
        /// Filled during the read loop in DoWork and consumed only after the reader has been
        /// disposed, so the per-record transactions run with no open reader on the connection.
        /// </summary>
        private readonly IList<ExportInfo> exportInfos = new List<ExportInfo>();
        private readonly IList<ImportInfo> importInfos = new List<ImportInfo>();
        /// <summary>
        /// Column ordinals stay -1 until DoWork resolves them; the ...FromDosNcc methods index the
        /// reader with these and depend on that having happened first.
        /// </summary>
        private int exportEnvelopeFileNameColumnId = -1;
        private int exportProcessDateColumnId = -1;
        private int exportReceiveDateColumnId = -1;
        private int exportSendDateColumnId = -1;
        private int exportStatusColumnId = -1;
        private int importEnvelopeFileNameColumnId = -1;
        private int importProcessDateColumnId = -1;
        private int importReceiveDateColumnId = -1;
        private int importStatusColumnId = -1;
        private int netNumberColumnId = -1;

        public NetworkInteractionInformationConverter(string winNccConnectionString, SqlConnection winNccConnection, Edm.ILicenseContainer licenseContainer, ILocalCache localCache) : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        public override void DoWork()
        {
            try
            {
                // Uses a command timeout of 600 for the single whole-table read.
                using (var command = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection, 600))
                {
                    command.CommandText = "SELECT * FROM [Import].Exnets";
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // GetOrdinal throws if a named column is absent, which jumps to the outer
                        // catch and ends the conversion before any row is read or saved.
                        netNumberColumnId = reader.GetOrdinal("NetNumber");
                        exportStatusColumnId = reader.GetOrdinal("EXPLastAction");
                        exportEnvelopeFileNameColumnId = reader.GetOrdinal("EXPFileName");
                        exportReceiveDateColumnId = reader.GetOrdinal("EXPReceiveDate");
                        exportProcessDateColumnId = reader.GetOrdinal("EXPProcessDate");
                        exportSendDateColumnId = reader.GetOrdinal("EXPSendDate");
                        importStatusColumnId = reader.GetOrdinal("IMPLastAction");
                        importEnvelopeFileNameColumnId = reader.GetOrdinal("IMPFileName");
                        importReceiveDateColumnId = reader.GetOrdinal("IMPReceiveDate");
                        importProcessDateColumnId = reader.GetOrdinal("IMPProcessDate");
                        while (reader.Read())
                        {
                            // Import is queued before export for each row. Both methods parse
                            // NetNumber independently, so an unparseable number is logged as a
                            // warning twice.
                            ProcessImportInfoFromDosNcc(reader);
                            ProcessExportInfoFromDosNcc(reader);
                        }
                    }
                }

                // Every import record is saved before any export record is processed.
                foreach (ImportInfo importInfo in importInfos)
                {
                    ProcessImportInfo(importInfo);
                }

                foreach (ExportInfo exportInfo in exportInfos)
                {
                    ProcessExportInfo(exportInfo);
                }
            }
            catch (Exception error)
            {
                // Reached only for failures outside the per-row and per-record handlers, such as
                // the query or the ordinal lookups.
                WinNccLogger.WriteError(error, "Converter");
                WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.General, ConverterMessageType.Error,
                                                   Resources.AnErrorOccurredWhileConvertingInformationOnNetworkInteraction + error.Message));
            }
        }

        /// <summary>
        /// Reuses the network's existing Export, or creates one linked through SetNetwork, so
        /// converting again updates that Export in place.
        /// </summary>
        private Export GetExport(Network network)
        {
            if (network.Export != null)
            {
                return network.Export;
            }

            var export = new Export();
            export.SetNetwork(network);
            return export;
        }

        private void ProcessExportInfo(ExportInfo exportInfo)
        {
            using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                try
                {
                    // The network is loaded through the repository inside this transaction,
                    // whereas ProcessImportInfo attaches the instance held in LocalCache.
                    Network network = repository.GetNetworkByNumber(exportInfo.NetworkNumber);

                    Export export = GetExport(network);
                    export.ExportStatus = ExportStatusMapping[exportInfo.ExportStatus];
                    export.EnvelopeName = exportInfo.ExportEnvelopeFileName;
                    // Both network numbers are written as four-digit uppercase hex, local first.
                    // For example, local 26 and remote 300 give "001A012C.lzh".
                    export.FileName = string.Format("{0:X4}{1:X4}.lzh", LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber, exportInfo.NetworkNumber);
                    int dosDateTime = 0;
                    // Picks the date column that matches the status: receive date for Delivered,
                    // process date for Processed, send date for Sent. NoExport leaves dosDateTime
                    // at 0, so no date is set.
                    switch (export.ExportStatus)
                    {
                        case ExportStatus.Delivered:
                            dosDateTime = DosNccFieldParser.ConvertToInteger(exportInfo.ExportReceiveDate, true);
                            break;
                        case ExportStatus.Processed:
                            dosDateTime = DosNccFieldParser.ConvertToInteger(exportInfo.ExportProcessDate, true);
                            break;
                        case ExportStatus.Sent:
                            dosDateTime = DosNccFieldParser.ConvertToInteger(exportInfo.ExportSendDate, true);
                            break;
                    }

                    // A zero DOS value is treated as no date, and ChangeStatusDate keeps whatever
                    // value the Export already had.
                    if (dosDateTime != 0)
                    {
                        export.ChangeStatusDate = DosTimeHelper.GetWindowsTime(dosDateTime, false);
                    }

                    // If Save throws, control goes to the catch, and neither the cache refresh nor
                    // the success message happens. The cache is updated only after Complete.
                    repository.Save();
                    scope.Complete();

                    LocalCache.SetNetwork(network);

                    // The event identifies the record by network number under the Network domain
                    // model.
                    var @event = new ObjectEventProxy(Resources.ExportInformation, exportInfo.NetworkNumber.ToString(), DomainModel.Network);
                    WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.General, ConverterObjectType.ExportInfo, MessageBuilder.Quote(exportInfo.NetworkNumber.ToString()), @event));
                }
                catch (Exception error)
                {
                    WinNccLogger.WriteError(error, "Converter");
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, ConverterObjectType.ExportInfo, null, errorMessage: error.Message));
                }
            }
        }

        /// <summary>
        /// Queues the export half of the current row. Nothing is queued when the network number
        /// doesn't parse, when LocalCache has no such network, or when EXPLastAction is null. The
        /// optional file name and date columns become null when empty in the database.
        /// </summary>
        private void ProcessExportInfoFromDosNcc(IDataReader reader)
        {
            try
            {
                int networkNumber;
                if (!DosNccFieldParser.TryConvertToInteger(reader.GetString(netNumberColumnId), out networkNumber, false))
                {
                    // Logs the raw NetNumber text and skips the row for export; the import half
                    // has already run for the same row.
                    WinNccLogger.WriteWarning(string.Format("<{0}> не является номером сети", reader.GetString(netNumberColumnId)), "Converter");
                    return;
                }

                Network network = LocalCache.GetNetwork(networkNumber);
                if (network != null && !reader.IsDBNull(exportStatusColumnId))
                {
                    // If this conversion or a GetString call throws, the catch below reports the
                    // row and the read loop moves on to the next row.
                    int exportStatus = DosNccFieldParser.ConvertToInteger(reader.GetString(exportStatusColumnId), false);
                    string envelopeFileName = !reader.IsDBNull(exportEnvelopeFileNameColumnId) ? reader.GetString(exportEnvelopeFileNameColumnId) : null;
                    string receiveDate = !reader.IsDBNull(exportReceiveDateColumnId) ? reader.GetString(exportReceiveDateColumnId) : null;
                    string processDate = !reader.IsDBNull(exportProcessDateColumnId) ? reader.GetString(exportProcessDateColumnId) : null;
                    string sendDate = !reader.IsDBNull(exportSendDateColumnId) ? reader.GetString(exportSendDateColumnId) : null;
                    exportInfos.Add(new ExportInfo(exportStatus, envelopeFileName, receiveDate, processDate, sendDate, networkNumber));
                }
            }
            catch (Exception error)
            {
                WinNccLogger.WriteError(error, "Converter");
                WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, ConverterObjectType.ExportInfo, null, errorMessage: error.Message));
            }
        }

        /// <summary>
        /// Always creates a new Import for the network rather than reusing one, unlike exports. The
        /// network comes from LocalCache and is attached to this repository's session. The read
        /// phase queued only networks found in the cache.
        /// </summary>
        private void ProcessImportInfo(ImportInfo importInfo)
        {
            using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                try
                {
                    Network network = LocalCache.GetNetwork(importInfo.NetworkNumber);
                    repository.Attach(network);
                    var import = new Import(network);
                    import.ImportStatus = ImportStatusMapping[importInfo.ImportStatus];
                    import.EnvelopeName = importInfo.ImportEnvelopeFileName;
                    int dosDateTime = 0;
                    // Rejected and Accepted take the process date and RequireProcessing takes the
                    // receive date. NoImport leaves dosDateTime at 0, so no date is set.
                    if (import.ImportStatus == ImportStatus.Rejected || import.ImportStatus == ImportStatus.Accepted)
                    {
                        dosDateTime = DosNccFieldParser.ConvertToInteger(importInfo.ImportProcessDate, true);
                    }
                    else if (import.ImportStatus == ImportStatus.RequireProcessing)
                    {
                        dosDateTime = DosNccFieldParser.ConvertToInteger(importInfo.ImportReceiveDate, true);
                    }
                    if (dosDateTime != 0)
                    {
                        import.ChangeStatusDate = DosTimeHelper.GetWindowsTime(dosDateTime, false);
                    }

                    repository.Save();
                    scope.Complete();

                    // The cache is refreshed only after the transaction has been completed.
                    LocalCache.SetNetwork(network);

                    var @event = new ObjectEventProxy(Resources.InformationAboutImports, importInfo.NetworkNumber.ToString(), DomainModel.Import);
                    WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.General, ConverterObjectType.ImportInfo, MessageBuilder.Quote(importInfo.NetworkNumber.ToString()), @event));
                }
                catch (Exception error)
                {
                    WinNccLogger.WriteError(error, "Converter");
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, ConverterObjectType.ImportInfo, null, errorMessage: error.Message));
                }
            }
        }

        /// <summary>
        /// Import counterpart of ProcessExportInfoFromDosNcc. It reads the IMP columns, has no send
        /// date, and is skipped when IMPLastAction is null.
        /// </summary>
        private void ProcessImportInfoFromDosNcc(IDataReader reader)
        {
            try
            {
                int networkNumber;
                if (!DosNccFieldParser.TryConvertToInteger(reader.GetString(netNumberColumnId), out networkNumber, false))
                {
                    WinNccLogger.WriteWarning(string.Format("<{0}> не является номером сети", reader.GetString(netNumberColumnId)), "Converter");
                    return;
                }

                Network network = LocalCache.GetNetwork(networkNumber);
                // A row can queue an import without an export, or the reverse, since each half
                // checks its own status column.
                if (network != null && !reader.IsDBNull(importStatusColumnId))
                {
                    int importStatus = DosNccFieldParser.ConvertToInteger(reader.GetString(importStatusColumnId), false);
                    string envelopeFileName = !reader.IsDBNull(importEnvelopeFileNameColumnId) ? reader.GetString(importEnvelopeFileNameColumnId) : null;
                    string receiveDate = !reader.IsDBNull(importReceiveDateColumnId) ? reader.GetString(importReceiveDateColumnId) : null;
                    string processDate = !reader.IsDBNull(importProcessDateColumnId) ? reader.GetString(importProcessDateColumnId) : null;
                    importInfos.Add(new ImportInfo(importStatus, envelopeFileName, receiveDate, processDate, networkNumber));
                }
            }
            catch (Exception error)
            {
                WinNccLogger.WriteError(error, "Converter");
                WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, ConverterObjectType.ImportInfo, null, errorMessage: error.Message));
            }
        }

        /// <summary>
        /// Snapshot of one row's export columns. The status is kept as the raw DOS code and the
        /// dates as unparsed strings; mapping and date parsing happen later in ProcessExportInfo.
        /// </summary>
        private class ExportInfo
        {
            public readonly string ExportEnvelopeFileName;
            public readonly string ExportProcessDate;
            public readonly string ExportReceiveDate;
            public readonly string ExportSendDate;
            public readonly int ExportStatus;
            public readonly int NetworkNumber;

            public ExportInfo(int exportStatus, string exportEnvelopeFileName, string exportReceiveDate, string exportProcessDate, string exportSendDate, int networkNumber)
            {
                ExportStatus = exportStatus;
                ExportEnvelopeFileName = exportEnvelopeFileName;
                ExportReceiveDate = exportReceiveDate;
                ExportProcessDate = exportProcessDate;
                NetworkNumber = networkNumber;
                ExportSendDate = exportSendDate;
            }
        }

        /// <summary>
        /// Snapshot of one row's import columns with the raw status code and unparsed date strings,
        /// consumed by ProcessImportInfo.
        /// </summary>
        private class ImportInfo
        {
            public readonly string ImportEnvelopeFileName;
            public readonly string ImportProcessDate;
            public readonly string ImportReceiveDate;
            public readonly int ImportStatus;
            public readonly int NetworkNumber;

            public ImportInfo(int importStatus, string importEnvelopeFileName, string importReceiveDate, string importProcessDate, int networkNumber)
            {
                ImportStatus = importStatus;
                ImportEnvelopeFileName = importEnvelopeFileName;
                ImportReceiveDate = importReceiveDate;
                ImportProcessDate = importProcessDate;
                NetworkNumber = networkNumber;
            }
        }
    }
}
