/*
 * Test variant of the builder that writes envelopes to a Transport folder resolved against the
 * current working directory.
 */
using System.IO;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Envelopes.Receipt;
using Lantevan.WinNcc.Envelopes.Sok;
using Lantevan.WinNcc.NativeInterop;

namespace Lantevan.WinNcc.Envelopes.EnvelopeBuilder {
    /// <summary>
    /// Реализация сервиса для создания конвертов
    /// </summary>
    public class TestEnvelopeBuilderBase : EnvelopeBuilderBase {
        /// <summary>
        /// Для тестов
        /// </summary>
        public const string TransportCatalogPath = "Transport";

        /// <summary>
        /// Creates the folder when it is absent and returns its absolute path, which
        /// WriteEnvelopeToTransportCatalog combines with the envelope name.
        /// </summary>
        public override string GetTransportCatalogPath() {
            if (!Directory.Exists(TransportCatalogPath)) {
                Directory.CreateDirectory(TransportCatalogPath);
            }
            DirectoryInfo info = new DirectoryInfo(TransportCatalogPath);
            return info.FullName;
        }



    }

}
