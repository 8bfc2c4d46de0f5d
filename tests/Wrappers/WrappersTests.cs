namespace Lantevan.WinNcc.Tests.Wrappers
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Directories;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Repositories;
    using Lantevan.WinNcc.Envelopes;
    using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
    using Lantevan.WinNcc.Exceptions;
    using Lantevan.WinNcc.Journals;
    using Lantevan.WinNcc.NativeInterop;
    using Lantevan.WinNcc.Tests.Directories;
    using Lantevan.WinNcc.Wrappers;
    using Xunit;

    /// <summary>
    /// Конверты с ключевой информацией и обновлениями: собранные обертками и прочитанные обратно, и правила отправки.
    /// </summary>
    public class WrappersTests
    {
        static WrappersTests()
        {
            // Runs once before the first test here, so every test builds its entities after the
            // ids are registered.
            EntityIds.Register();
        }

        [Fact]
        public void DictionaryIsSentAsAnArchiveWithItsDatesAndReadBack()
        {
            var network = new Network { IsOwnNetwork = true };
            var ncc = Coordinator(network, 1);
            var node = Coordinator(network, 2);
            // The node is in the state the dictionary is sent from: the key set has gone and the
            // dictionary is loaded. The last assert checks that wrapping moves the dictionary to
            // Sent.
            node.SetKeySetStatus(KeyInformationStatus.Sent, false);
            node.SetDictionaryStatus(KeyInformationStatus.Loaded);
            node.SummaryKeyInfoState = SummaryKeyInfoState.ReadyToSend;
            var created = new DateTime(2024, 3, 5, 10, 30, 44);
            var builder = new TempBuilder();
            var wrapper = new EnvelopeWrapperBase(Repository(network, ncc, node), NodeInformation(new KeyInfoPack { Name = "apn0002.txt", Content = new byte[] { 5, 6 }, DateCreated = created }),
                builder, Fake.Of<IEnvelopeLogger>((call, args) => null), null);

            wrapper.CreateDirectoriesAndKeysEnvelope(node.Id, DateTime.Now, false);

            string name = Path.GetFileName(Directory.GetFiles(builder.Dir, "*.ctl").Single());
            ControlEnvelope envelope;
            using (var stream = File.OpenRead(Path.Combine(builder.Dir, name)))
            {
                envelope = new ControlEnvelope(stream, name);
            }
            // The envelope has exactly one private header, addressed to the node (number 2), not
            // to the coordinator (number 1).
            Assert.Equal(new[] { "000000020000" }, envelope.GetEnvelopeInformation().PrivateHeaderInformation.Select(h => h.NetworkAdress));
            string unpacked = Path.Combine(builder.Dir, "in");
            Assert.True(EnvelopeHelper.Unpack(envelope, unpacked));
            string stem = Path.GetFileNameWithoutExtension(Directory.GetFiles(unpacked, "*.lzh").Single());
            // Beside the archive, the stem's .cnf file holds the single byte 1.
            Assert.Equal(new byte[] { 1 }, File.ReadAllBytes(Path.Combine(unpacked, stem + ".cnf")));
            // The .dtm file keeps the pack's creation time as a DOS time in the four bytes from
            // offset 4.
            Assert.Equal(DosTimeHelper.GetDosTime(created), BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(unpacked, stem + ".dtm")), 4));
            // Extract reports success as 0; the archive holds the pack under its own name and
            // bytes.
            Assert.Equal(0, Archiver.Extract(Path.Combine(unpacked, stem + ".lzh"), Path.Combine(unpacked, "lzh")));
            Assert.Equal(new byte[] { 5, 6 }, File.ReadAllBytes(Path.Combine(unpacked, "lzh", "apn0002.txt")));
            Assert.Equal(KeyInformationStatus.Sent, node.DictionaryStatus);
        }

        [Fact]
        public void RefusesToSendWhenTheNodeHasNoTransportCatalog()
        {
            var network = new Network { IsOwnNetwork = true };
            var ncc = Coordinator(network, 1);
            var wrapper = new EnvelopeWrapperBase(Repository(network, ncc, Coordinator(network, 2)), NodeInformation(), new NoTransportBuilder(),
                Fake.Of<IEnvelopeLogger>((call, args) => null), null);

            // An empty transport catalog path is refused with a business rule error; no file is
            // given to write.
            var error = Assert.Throws<BusinessRuleException>(() => wrapper.CreateCrlEnvelope(new[] { new FileContainer("0000.crl", new MemoryStream()) }));

            // Only a message is required, not its text.
            Assert.False(string.IsNullOrEmpty(error.Message));
        }

        [Fact]
        public void DpiIsTakenOutOfTheUpdateAndLeftForThePolicyManager()
        {
            var created = new List<string>();
            // Every file exists and reads as one byte. Extracting yields a container named after
            // the asked-for entry. CreateFile only records the name it was given.
            var fileManager = Fake.Of<IFileManager>((call, args) =>
            {
                switch (call.MethodName)
                {
                    case "FileExists": return true;
                    case "OpenRead": return new MemoryStream(new byte[] { 1 });
                    case "ExtractFile": return new FileContainer((string)args[1], new MemoryStream(new byte[] { 2 }));
                    case "CreateFile": created.Add((string)args[1]); return null;
                    default: return null;
                }
            });

            // Only the xF100 update carries a DPI classifier; for HW1000 Send throws.
            new DpiDistributionWrapper(fileManager).Send(new SoftwareUpdate(SoftwareUpdateType.xF100));
            Assert.Throws<WinNccException>(() => new DpiDistributionWrapper(fileManager).Send(new SoftwareUpdate(SoftwareUpdateType.HW1000)));

            // Exactly one file is created, so the throwing call must create none.
            Assert.EndsWith(Path.Combine("DPI", "Classificator", "ipoque_PACE2_dpid.xml"), Assert.Single(created));
        }

        private static Coordinator Coordinator(Network network, int number)
        {
            var coordinator = new Coordinator { NumberInsideNetwork = number };
            coordinator.AddToNetwork(network);
            return coordinator;
        }

        private static IEntityRepository Repository(Network network, Coordinator ncc, Coordinator node)
        {
            return Fake.Of<IEntityRepository>((call, args) =>
            {
                switch (call.MethodName)
                {
                    case "GetOwnNetwork": return network;
                    case "IsTaskRegisteredInNetwork":
                        // Fills the out argument, so the coordinator number 1 is the one
                        // registered for the Ncc task.
                        args[2] = ncc.Id;
                        return (AppliedTaskNumber)args[0] == AppliedTaskNumber.Ncc;
                    case "GetById":
                        // Only NetworkNode lookups are answered; an unknown id makes First throw.
                        return call.MethodBase.GetGenericArguments()[0] == typeof(NetworkNode) ? (object)new[] { ncc, node }.First(x => x.Id == (int)args[0]) : null;
                    case "GetPreviousListForNewCoordinator": return new PreviousCoordinator[0];
                    case "GetCrlDistributionList": return new List<NetworkNode> { node };
                    default: return null;
                }
            });
        }

        private static INodeInformationService NodeInformation(params KeyInfoPack[] packs)
        {
            return Fake.Of<INodeInformationService>((call, args) => call.MethodName == "GetKeyInformationForNode" ? packs.ToList() : null);
        }

        private class TempBuilder : EnvelopeBuilderBase
        {
            /// <summary>
            /// A fresh folder per builder keeps tests that run at once apart; it is never deleted.
            /// </summary>
            public readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            public override string GetTransportCatalogPath()
            {
                // The folder is made only when the catalog path is first asked for.
                Directory.CreateDirectory(Dir);
                return Dir;
            }
        }

        private sealed class NoTransportBuilder : EnvelopeBuilderBase
        {
            public override string GetTransportCatalogPath()
            {
                return string.Empty;
            }
        }
    }
}
