namespace Lantevan.WinNcc.DosNccConverter
{
    #region Using directives.

    using System;
    using System.Collections.Generic;
    using Stubs.SqlServer;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using Entities = Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.DosNccConverter.Properties;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.Exceptions;
    using Lantevan.WinNcc.Workflow.IpLirConverter;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.NHibernate.Utils;
    using Lantevan.WinNcc.Workflow;

    #endregion
        
    /// <summary>
    /// Шаг конвертации таблицы параметры до сетевых узлов InterNetwork терминального состояния
    /// (iplir.adr.doc)
    /// </summary>
    [TempExportConvertionDescription("OnTerminalSettings", "OnTerminalSettings")]
    internal class TerminalSettingsConverter : BaseConvertingStep
    {
        private readonly IpLirTerminalSettingsConverter converter;

        /// <summary>
        /// Поток, описывающий файл iplir.adr.doc
        /// </summary>
        private readonly Stream fileStream;

        /// <summary>
        /// The second hex column is matched but not captured. Only the address (the first column)
        /// and the rest of the line (the settings) are used.
        /// </summary>
        private readonly Regex lineRegex = new Regex("^(?<address>[0-9a-f]+)\\s+([0-9a-f]+)\\s+(?<settings>.+)$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TerminalSettingsConverter"/> 
        /// </summary>
        /// <param name="winNccConnectionString">
        /// Строка подключения к WinNcc
        /// </param>
        /// <param name="licenseContainer">
        /// Контейнер для данных о лицензии
        /// </param>
        /// <param name="localCache">
        /// Локальный кеш объектов
        /// </param>
        /// <param name="fileStream">
        /// Поток, описывающий файл iplir.adr.doc
        /// </param>
        public TerminalSettingsConverter(string winNccConnectionString, ILicenseContainer licenseContainer, ILocalCache localCache, Stream fileStream)
            : base(winNccConnectionString, licenseContainer, localCache)
        {
            this.fileStream = fileStream;
            this.converter = new IpLirTerminalSettingsConverter();
            // Messages from the parser are forwarded as this step's conversion events.
            this.converter.ConvertorMessageGenerated += this.OnParserMessageGenerated;
        }

        #endregion

        #region Реализация IConvertingStep

        /// <summary>
        /// Запускает шаг преобразования
        /// </summary>
        public override void DoWork()
        {
            List<string> lines = new List<string>();
            string fileLine = string.Empty;
            // A missing file is logged and the step does nothing. ShouldContinue is not affected.
            if (this.fileStream == null)
            {
                WinNccLogger.WriteError("Отсутствует файл ipliradr.doc", "Converter");
                return;
            }

            // The stream is rewound because the caller may already have read it.
            this.fileStream.Position = 0;    // Перемещаем курсор в начало файла
            StreamReader reader = new StreamReader(this.fileStream, Encoding.GetEncoding(1251));
            // Reading stops at the first empty line, not only at the end of the file, so any lines
            // after a blank line are ignored.
            while (!string.IsNullOrEmpty(fileLine = reader.ReadLine()))
            {
                lines.Add(fileLine.Trim()); 
            }

            // Lines are grouped per address, keeping all setting lines for each node. The OrderBy
            // on a bool places non-coordinators (false) before coordinators (true).
            var dataFiltered = lines.Select(line => lineRegex.Match(line))
                .Where(x => x.Groups["address"].Success && x.Groups["settings"].Success)
                .GroupBy(m => m.Groups["address"].Value, m => m.Groups["settings"].Value)
                .OrderBy(x => IsCoordinator(x.Key)).ToList();

            foreach (var nodeSettings in dataFiltered)
            {
                string nodeAddress = nodeSettings.Key;
                var settings = nodeSettings.ToList();
                this.ProcessNetworkNode(nodeAddress, settings);
            }
        }

        #endregion

        private Entities.NetworkNode GetNodeByNetworkAddress(string address, Entities.IEntityRepository repository)
        {
            Entities.NetworkNode node = null;
            try
            {
                // The address is read as hex-digit fields: chars 0–3 are the network number and
                // 4–7 the object number. For example "12340005" gives network 0x1234 and object 5,
                // and an 8-character address gives numberOnCoordinator 0.
                int networkNumber = DosNccFieldParser.ConvertToInteger(address, 0, 4);
                int numberInsideNetwork = DosNccFieldParser.ConvertToInteger(address, 4, 4);

                int numberOnCoordinator = 0;
                // For 12-character addresses, chars 8–11 give the number on the coordinator. A
                // value of 0 there means the coordinator itself.
                if (address.Length == 12)
                {
                    // для оконечных узлов есть старший разряд 
                    numberOnCoordinator = DosNccFieldParser.ConvertToInteger(address, 8, 4);
                }

                Entities.Network network = repository.GetNetworkByNumber(networkNumber);
                node = GetTargetNode(network, numberInsideNetwork, numberOnCoordinator, repository);
            }
            catch (Exception ex)
            {
                // Parse or lookup errors are logged and turned into a null node, which the caller
                // reports as "not found".
                WinNccLogger.WriteError(ex, "Converter");
            }

            return node;
        }

        private Entities.NetworkNode GetTargetNode(
            Entities.Network network, 
            int numberInsideNetwork, 
            int numberOnCoordinator, 
            Entities.IEntityRepository repository)
        {
            // If network is null, network.Id throws NullReferenceException, which the caller's
            // catch logs.
            Entities.Coordinator coordinator = repository.GetCoordinatorByNumberInsideNetworkAndNetworkId(network.Id, numberInsideNetwork);
            if (coordinator == null)
            {
                return null;
            }

            Entities.NetworkNode target = numberOnCoordinator == 0
                                              ? coordinator
                                              : repository.GetWorkstationByCoordinatorAndNumberOnCoordinator(coordinator, numberOnCoordinator);
            return target;
        }

        /// <summary>
        /// Проверяет, является ли объект координатором
        /// </summary>
        /// <param name="address">
        /// Адрес объекта
        /// </param>
        /// <returns>
        /// <c>True</c>, если объект координатор, иначе <c>false</c>
        /// </returns>
        private bool IsCoordinator(string address)
        {
            // A coordinator is a 12-character address whose last four digits are zero, for example
            // "123400050000". Any 8-character address returns false.
            return address.Length == 12 && DosNccFieldParser.ConvertToInteger(address, 8, 4) == 0;
        }
        
        /// <summary>
        /// Обработчик сообщений корнвертора
        /// </summary>
        /// <param name="sender">
        /// Объект, сгенерировавший сообщение
        /// </param>
        /// <param name="messageEventArgs">
        /// Сообщение
        /// </param>
        private void OnParserMessageGenerated(object sender, MessageEventArgs messageEventArgs)
        {
            this.RaiseConversionGeneratedEvent(messageEventArgs);
        }

        /// <summary>
        /// Обработка данных для координатора и АРМ
        /// </summary>
        /// <param name="nodeAddress">
        /// Адрес сетевого узла
        /// </param>
        /// <param name="nodeSettings">
        /// Информация о сетевом узле из файла
        /// </param>
        private void ProcessNetworkNode(string nodeAddress, IEnumerable<string> nodeSettings)
        {
           
            try
            {
                // A fresh repository is used per node, so a failure on one node is logged and does
                // not stop the remaining nodes.
                using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
                {
                    Entities.NetworkNode node = this.GetNodeByNetworkAddress(nodeAddress, repository);
                    
                    if (node == null)
                    {
                        WinNccLogger.WriteError(string.Format("Не найден узел с сетевым адресом '{0}'", nodeAddress), "Converter");
                        return;
                    }
               
                    // No Save is called here, so persisting the changes is left to the parser.
                    this.converter.Parse(nodeSettings, node, repository, false, false);
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
            }
        }     
    }
}
