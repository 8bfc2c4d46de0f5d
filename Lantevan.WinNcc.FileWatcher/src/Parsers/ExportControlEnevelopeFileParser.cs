/*
 * Processes export control envelopes. It accepts an envelope only if it came from an Ncc sender in
 * a known network and is addressed to the own network. It then writes the envelope's table files
 * out as a single file and can wrap that file in an incoming package. The overrides plug into
 * CommonEnvelopeParserBase: CreateView wraps the envelope, AnalyzeEnvelope accepts or rejects it,
 * and PrepareToSend produces the output. Network lookups go through DataService, keyed by the
 * network number held in the top four hex digits of an address.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Envelopes;
using Lantevan.WinNcc.FileWatcher.Analyzers;
using Lantevan.WinNcc.FileWatcher.Attributes;
using Lantevan.WinNcc.FileWatcher.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Lantevan.WinNcc.FileWatcher.Parsers
{
    [FileParser(FileMask = "*.ctl", Tag = "export")]
    public class ExportControlEnevelopeFileParser : CommonEnvelopeParserBase<ControlEnvelope, ControlEnvelopeView>
    {
        public ExportControlEnevelopeFileParser(IDataService dataService, IFileTransferService fileTransferService) : base(dataService, fileTransferService)
        {
        }

        protected override Contracts.Packages.IncomingPackageKind PackageType
        {
            get { return Contracts.Packages.IncomingPackageKind.ControlInfo; }
        }

        protected override EnvelopeAnalyzerResult AnalyzeEnvelope(ControlEnvelopeView envelopeView)
        {
            EnvelopeViewNodeInfo nodeInfo = envelopeView.Sender;

            // The expected Ncc value is passed to Failed as a byte.
            if (nodeInfo.AppliedTask != AppliedTaskNumber.Ncc)
                return Failed(Resources.SenderRoleNumberDoesNotEqual, (byte)AppliedTaskNumber.Ncc);

            // Zero receivers passes this check, but the own-network check below then fails because
            // Any over an empty sequence is false.
            if (envelopeView.ReceiversCount > 1)
                return Failed(Resources.ReceiverCountIsMoreThanOne, envelopeView.ReceiversCount);

            // The sender's network must exist in the data store; its role is not checked here.
            if (GetNetwork(envelopeView.Sender.NetworkAddress) == null)
                return Failed(Resources.NetworkAddressDoesNotEqualToTrustedNetworkNumber);

            // One receiver resolving to a network flagged IsOwnNetwork is enough; unknown receiver
            // networks give null and are skipped.
            if (!envelopeView.Receivers.Select(item => GetNetwork(item.NetworkAddress)).Any(n => n != null && n.IsOwnNetwork))
                return Failed(Resources.NetworkAddressDoesNotEqualToOwnNetworkNumber);

            // Reached only after all header checks pass, so file contents are checked last.
            return AnalyzeFilesInsideEnvelope(envelopeView);
        }

        protected override ControlEnvelopeView CreateView(ControlEnvelope envelope)
        {
            return new ControlEnvelopeView(envelope);
        }

        protected override PackageToSendResult PrepareToSend(ControlEnvelopeView envelopeView)
        {
            string tempFileName = null;

            // Lazy query, evaluated again by Any, Count and Single below. Every file except .dat
            // counts as a table file, compared without regard to case.
            var tableFiles = envelopeView.Files.Where(x => !Path.GetExtension(ControlEnvelopeView.GetFileName(x)).Equals(".dat", StringComparison.OrdinalIgnoreCase));

            if (!tableFiles.Any())
                throw new ArgumentException("В конверте не содрежатся файлы или содержится только dat-файл");

            // Определяем сетевой номер своей сети
            var ownNetwork = DataService.GetOwnNetwork();

            // Формируем имя по маске ssssdddd.lzh
            var outputArchiveName = string.Format("{0:X4}{1:X4}.lzh", envelopeView.Sender.NetworkNumber, ownNetwork.Number);

            // With several table files, an archive is built from the envelope's files.
            // GetFileContainersFromEnvelope starts from all files, not tableFiles, so .dat files
            // are included too.
            if (tableFiles.Count() > 1)
            {
                var fileContainers = GetFileContainersFromEnvelope(envelopeView, outputArchiveName);
                var outputArchive = ArchiveHelper.CreateArchiveForFileList(fileContainers, outputArchiveName);

                var outFileName = Path.Combine(DirectoryName, outputArchiveName);
                using (var outfs = new FileStream(outFileName, FileMode.Create, FileAccess.Write))
                {
                    outputArchive.Content.CopyTo(outfs);
                }
            }
            else
            {
                var outFileName = Path.Combine(DirectoryName, outputArchiveName);
                // A lone table file is written as-is under the archive name, without being
                // archived.
                File.WriteAllBytes(outFileName, tableFiles.Single()[FileBody.Body]);
            }

            // When packages are disabled, tempFileName stays null and only the written file is
            // reported.
            if (CanCreatePackages)
            {
                tempFileName = GetTempPackageName();
                using (var fs = File.Create(tempFileName))
                using (var package = Contracts.Packages.IncomingPackage.Create(fs, PackageType))
                {
                    package.Info.EnvelopeName = Path.GetFileName(FileToParse);
                    package.Info.ContentName = outputArchiveName;
                    package.Info.SenderAddress = envelopeView.Sender.NetworkAddress;
                    // The package content is read back from the file just written, so that file
                    // must be complete before this point.
                    using (var sourceStream = File.OpenRead(Path.Combine(DirectoryName, outputArchiveName)))
                    using (var dstStream = package.GetContent())
                    {
                        sourceStream.CopyTo(dstStream);
                    }
                    package.Flush();
                }
            }

            return new PackageToSendResult
            {
                CreatedFilePath = Path.Combine(DirectoryName, outputArchiveName),
                PackageFilePath = tempFileName
            };
        }

        /// <summary>
        /// Skips any envelope file already named like the output archive, so it is not packed into
        /// itself.
        /// </summary>
        private static IEnumerable<FileContainer> GetFileContainersFromEnvelope(ControlEnvelopeView envelopeView, string archiveName)
        {
            return envelopeView.Files
                               .Where(fb => !ControlEnvelopeView.GetFileName(fb).Equals(archiveName, StringComparison.OrdinalIgnoreCase))
                               .Select(ControlEnvelopeView.CreateFileContainer);
        }

        /// <summary>
        /// The address is formatted as at least 12 hex digits, and the first four give the network
        /// number. For example, 0x00120000ABCD becomes "00120000ABCD", then "0012", which is 18.
        /// </summary>
        private static int GetNetworkNumber(long networkAddress)
        {
            var networkString = networkAddress.ToString("X12");

            return int.Parse(networkString.Substring(0, 4), NumberStyles.HexNumber);
        }

        /// <summary>
        /// Проверяем файлы внутри конверта
        /// </summary>
        /// <param name="envelopeView">Контрольный конверт</param>
        private EnvelopeAnalyzerResult AnalyzeFilesInsideEnvelope(CommonEnvelopeView<ControlEnvelope> envelopeView)
        {
            // The analyzer works on the raw envelope, not the view.
            var result = new FilesInsideEnvelopeAnalyzer(envelopeView.Envelope).Analyze();
            if (!result)
                return Failed("Повреждены файлы внутри конверта");

            return Succeeded();
        }

        /// <summary>
        /// Looks up a Network entity whose Number equals the number taken from the address. Returns
        /// the first NetworkDto, or null if none is found, and the callers above treat null as an
        /// unknown network.
        /// </summary>
        private NetworkDto GetNetwork(long networkAddress)
        {
            var query = new QueryObject
            {
                TargetType = DomainModel.Network
            };

            query.Filters["Number"] = GetNetworkNumber(networkAddress);

            return DataService.GetEntityObjectsByQuery(new RetrieveRequest(query)).OfType<NetworkDto>().FirstOrDefault();
        }
    }
}
