namespace Lantevan.WinNcc.Tests.FileWatcher
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Threading;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Interfaces;
    using Lantevan.WinNcc.Contracts.Packages;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Envelopes;
    using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;
    using Xunit;

    /// <summary>
    /// Each test gets its own instance and so its own temporary tree under root, which Dispose
    /// deletes with everything the watcher wrote into it.
    /// </summary>
    public class FileWatcherTests : IDisposable
    {
        private const long Sender = 0x001200010002, Ncc = 0x01A000010001;

        /// <summary>
        /// Directory.Delete throws when root does not exist, so every test must create it, as
        /// WriteEnvelope does with the in directory.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        static FileWatcherTests()
        {
            // A static constructor runs once per application domain, so these process-wide
            // registrations are made once and are in place before any test starts a watcher. The
            // state service answers true to EnableServerBlock and null to every other call.
            ServiceLocator.Current.RegisterInstance(Fake<IServerStateService>.Create(call => call.MethodName == "EnableServerBlock" ? (object)true : null));
            ServiceLocator.Current.RegisterInstance(Fake<IFileTransferService>.Create(call => null));
            // The NCC's address is given as 12 hex digits. GetOwnNetwork gives the own network,
            // and every other call gives a one-element array holding that same network.
            ServiceLocator.Current.RegisterInstance(Fake<IDataService>.Create(call =>
                call.MethodName == "GetNetworAddressOfNccInOwnNetwork" ? Ncc.ToString("X12")
                : call.MethodName == "GetOwnNetwork" ? new NetworkDto { Number = 0x1A0, IsOwnNetwork = true }
                : (object)new BaseDto[] { new NetworkDto { Number = 0x1A0, IsOwnNetwork = true } }));
            ServiceLocator.Current.RegisterType<IStatisticsController<StatisticsKeyForFileWatcher>, EmptyStatisticsController<FileWatcherStatisticsRow, StatisticsKeyForFileWatcher>>();
        }

        public void Dispose()
        {
            Directory.Delete(this.root, true);
        }

        [Fact]
        public void ControlEnvelopeBecomesArchiveInDestinationAndPackage()
        {
            var archive = Archive();
            WriteEnvelope("in/ab12cd34.ctl", new Dictionary<string, byte[]> { { "export.lzh", archive } });

            // Done once the watcher has taken the envelope out of the in directory.
            Watch(() => !File.Exists(At("in/ab12cd34.ctl")));

            Assert.Equal(archive, File.ReadAllBytes(At("export/001201A0.lzh")));
            // Single throws unless the watcher made exactly one package.
            using (var stream = File.Open(Directory.GetFiles(At("packages"), "*.pak").Single(), FileMode.Open, FileAccess.ReadWrite))
            using (var package = IncomingPackage.Open(stream))
            {
                Assert.Equal(IncomingPackageKind.ControlInfo, package.Info.PackageType);
                Assert.Equal("ab12cd34.ctl", package.Info.EnvelopeName);
                Assert.Equal("001201A0.lzh", package.Info.ContentName);
                Assert.Equal(Sender, package.Info.SenderAddress);
                var content = new MemoryStream();
                package.GetContent().CopyTo(content);
                Assert.Equal(archive, content.ToArray());
            }
        }

        /// <summary>
        /// The first case cuts the end off an envelope that holds a valid archive. The second
        /// writes a whole envelope whose content is not an archive.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void CorruptEnvelopeIsMovedAsideAndForeignFileLeft(bool truncated, bool brokenArchive)
        {
            var envelope = WriteEnvelope("in/corrupt.ctl", new Dictionary<string, byte[]> { { "export.lzh", brokenArchive ? new byte[] { 1, 2, 3 } : Archive() } });
            if (truncated)
            {
                // Dropping the last 5 bytes leaves the file no longer a complete envelope.
                File.WriteAllBytes(At("in/corrupt.ctl"), envelope.Take(envelope.Length - 5).ToArray());
            }

            // A .ctl file that is not an envelope must be left where it is, not moved aside.
            File.WriteAllText(At("in/notes.ctl"), "not an envelope");

            Watch(() => File.Exists(At("corrupt/corrupt.ctl")));

            Assert.False(File.Exists(At("in/corrupt.ctl")));
            Assert.True(File.Exists(At("in/notes.ctl")));
            Assert.Empty(Directory.GetFiles(At("export")));
        }

        private static byte[] Archive()
        {
            return ArchiveHelper.CreateArchiveForFileList(new[] { new FileContainer("nodes.txt", new MemoryStream(new byte[] { 1, 2, 3 })) }, "export.lzh").Content.ToByteArray();
        }

        private string At(string name)
        {
            return Path.Combine(this.root, name);
        }

        private byte[] WriteEnvelope(string name, IDictionary<string, byte[]> files)
        {
            var envelope = new ControlEnvelope(new NetworkNodeInfo(Sender, 1), new[] { new NetworkNodeInfo(Ncc, 1) }, files, EnvelopeCommandType.SendExportFiles, Path.GetFileName(name));
            Directory.CreateDirectory(At("in"));
            using (var stream = File.Create(At(name)))
            {
                envelope.WriteToStream(stream);
            }

            // Returns the bytes as written, so the caller can rewrite a shortened copy.
            return File.ReadAllBytes(At(name));
        }

        /// <summary>
        /// Polls every 100 ms, up to 100 times (about 10 seconds). The watcher is disposed before
        /// the final check, so done must still hold after it stops.
        /// </summary>
        private void Watch(Func<bool> done)
        {
            using (var watcher = new Lantevan.WinNcc.FileWatcher.FileWatcher())
            {
                watcher.Start(At("in"), At("other"), false, At("packages"), At("corrupt"), new Dictionary<string, string> { { "export", At("export") } });
                for (var i = 0; i < 100 && !done(); i++)
                {
                    Thread.Sleep(100);
                }
            }

            Assert.True(done());
        }

        /// <summary>
        /// A transparent proxy for the interface T. Every call is answered by the given function,
        /// and no out arguments are returned.
        /// </summary>
        private sealed class Fake<T> : RealProxy
        {
            private readonly Func<IMethodCallMessage, object> answer;

            private Fake(Func<IMethodCallMessage, object> answer)
                : base(typeof(T))
            {
                this.answer = answer;
            }

            public static T Create(Func<IMethodCallMessage, object> answer)
            {
                return (T)new Fake<T>(answer).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                return new ReturnMessage(this.answer(call), null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
