namespace Lantevan.WinNcc.Tests.Envelopes
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Lantevan.WinNcc.Envelopes;
    using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
    using Lantevan.WinNcc.Envelopes.Receipt;
    using Lantevan.WinNcc.Envelopes.Sok;
    using Xunit;

    public class EnvelopeTests
    {
        private class TempBuilder : EnvelopeBuilderBase
        {
            public readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            public override string GetTransportCatalogPath()
            {
                Directory.CreateDirectory(Dir);
                return Dir;
            }
        }

        private static readonly NetworkNodeInfo Sender = new NetworkNodeInfo(0x1A2B00010000, 1);
        private static readonly NetworkNodeInfo NodeA = new NetworkNodeInfo(0x1A2B00010002, 2);
        private static readonly NetworkNodeInfo NodeB = new NetworkNodeInfo(0x1A2B00030000, 3);

        private static T Read<T>(string dir, string name, Func<Stream, string, T> reader)
        {
            using (var stream = File.OpenRead(Path.Combine(dir, name)))
            {
                return reader(stream, name);
            }
        }

        [Fact]
        public void ControlEnvelopeIsWrittenToTransportAndReadBackAndUnpacked()
        {
            var builder = new TempBuilder();
            var files = new Dictionary<string, byte[]> { { "ap1a2b.lzh", new byte[] { 1, 2, 3 } }, { "ap1a2b.dtm", new byte[12] } };

            var info = builder.CreateAndSendControlEnvelopeFile(files, new[] { NodeA, NodeB }, Sender);

            Assert.Equal(new[] { Path.Combine(builder.Dir, info.Name) }, Directory.GetFiles(builder.Dir, "*.ctl"));
            var envelope = Read(builder.Dir, info.Name, (s, n) => new ControlEnvelope(s, n));
            Assert.Equal(new[] { "1A2B00010002", "1A2B00030000" }, envelope.GetEnvelopeInformation().PrivateHeaderInformation.Select(h => h.NetworkAdress));
            Assert.Equal(EnvelopeKind.ControlRequest, (EnvelopeKind)envelope.InitialHeader[InitialHeader.EnvelopeTypeField][0]);
            Assert.Equal(Sender.NetworkAddress, BitConverter.ToInt64(envelope.CommonHeader[CommonHeader.NetworkAddressFieldName], 0));

            var target = Path.Combine(builder.Dir, "unpacked");
            Assert.True(EnvelopeHelper.Unpack(envelope, target));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(target, "ap1a2b.lzh")));
            Assert.Equal(2, Directory.GetFiles(target).Length);
        }

        [Fact]
        public void ControlEnvelopeBuiltThroughTheInterfaceSendsFilesByDefault()
        {
            var builder = new TempBuilder();

            var info = ((IEnvelopeBuilder)builder).CreateAndSendControlEnvelopeFile(new Dictionary<string, byte[]> { { "ap1a2b.lzh", new byte[] { 1 } } }, new[] { NodeA }, Sender);

            var envelope = Read(builder.Dir, info.Name, (s, n) => new ControlEnvelope(s, n));
            Assert.Equal((byte)EnvelopeCommandType.SendFiles, envelope.CommonHeader[CommonHeader.AppliedEnvelopeTypeFieldName][0]);
        }

        [Fact]
        public void UnpackRefusesAFileNameLeadingOutOfTheDirectory()
        {
            var envelope = new ControlEnvelope(Sender, new[] { NodeA }, new Dictionary<string, byte[]> { { "../evil.txt", new byte[] { 9 } } },
                EnvelopeCommandType.SendFiles, EnvelopeHelper.CreateUniqueEnvelopeName());
            var stream = new MemoryStream();
            envelope.WriteToStream(stream);
            stream.Position = 0;
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "in");

            Assert.False(EnvelopeHelper.Unpack(new ControlEnvelope(stream, "x"), dir));
            Assert.False(File.Exists(Path.Combine(dir, "..", "evil.txt")));
        }

        [Fact]
        public void ReceiptEnvelopeCarriesTheNameOfTheEnvelopeItAnswers()
        {
            var builder = new TempBuilder();

            var info = builder.CreateAndSendReceiptEnvelopeFile(Sender, new[] { NodeA }, "0A0B0C0D.ctl");

            var receipt = Read(builder.Dir, info.Name, (s, n) => new ReceiptEnvelope(s, n));
            Assert.Equal("0A0B0C0D.ctl", Encoding.GetEncoding(866).GetString(receipt.Body[ReceiptBody.EnvelopeName]));
            Assert.Equal(info.Name, receipt.GetEnvelopeInformation().PrivateHeaderInformation.Single().TransportEnvelopeName.TrimEnd('\0'));
        }

        [Fact]
        public void SokEnvelopeRoundTripsItsContentAndATruncatedOneIsRefused()
        {
            var builder = new TempBuilder();
            var content = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();

            var info = builder.CreateAndSendSokEnvelopeFile(Sender, new[] { NodeA }, content);

            var sok = Read(builder.Dir, info.Name, (s, n) => new SokEnvelope(s, n));
            Assert.Equal(content, sok.Body[SokBody.FileContent]);
            var bytes = File.ReadAllBytes(Path.Combine(builder.Dir, info.Name));
            Assert.Throws<InvalidDataException>(() => new SokEnvelope(new MemoryStream(bytes, 0, bytes.Length - 100), info.Name));
        }
    }
}
