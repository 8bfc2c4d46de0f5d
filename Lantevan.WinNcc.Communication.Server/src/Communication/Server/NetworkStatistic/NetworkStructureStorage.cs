/*
 * Builds the path of the network structure XML report in the server data catalog, opens an
 * XmlWriter that creates or overwrites that file, and opens the same file for reading.
 */
using Lantevan.WinNcc.Contracts;
using System.IO;
using System.Text;
using System.Xml;

namespace Lantevan.WinNcc.Communication.Server.NetworkStatistic
{
    public class NetworkStructureStorage
    {
        /// Имя файла отчета со структурой сети
        private static readonly string reportFileName = "network_structure_report.xml";

        /// Путь к файлу отчета со структурой сети
        public string ReportFilePath
        {
            get { return Path.Combine(ApplicationCatalogConstants.ServerDataCatalog, reportFileName); }
        }

        public XmlWriter CreateXmlWriter()
        {
            XmlWriterSettings settings = new XmlWriterSettings();

            settings.ConformanceLevel = ConformanceLevel.Document;
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            // With CloseOutput set, disposing the writer also closes the file, which releases it
            // for Read.
            settings.CloseOutput = true;
            return XmlWriter.Create(ReportFilePath, settings);
        }

        public Stream Read()
        {
            // FileMode.Open throws if no report has been written yet; the caller must dispose the
            // returned stream.
            return new FileStream(ReportFilePath, FileMode.Open, FileAccess.Read);
        }
    }
}
