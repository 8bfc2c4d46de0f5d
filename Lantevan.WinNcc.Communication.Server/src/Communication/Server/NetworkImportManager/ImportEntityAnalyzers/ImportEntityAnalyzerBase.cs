using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Базовый класс анализаторов данных импорта: доступ к разнице файлов с отсевом строк объектов,
    /// признанных ошибочными при проверке импорта, и общие сведения о шлюзе и узле НЦУ доверенной сети.
    /// </summary>
    public abstract class ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Коды прикладных задач в файле регистраций задач (номер задачи в виде четырёх шестнадцатеричных цифр).
        /// </summary>
        protected static readonly string NccCode = Code(AppliedTaskNumber.Ncc),
            IpLirCode = Code(AppliedTaskNumber.IPLir),
            IpAddrServerCode = Code(AppliedTaskNumber.IPAddrServer),
            EndpointCode = Code(AppliedTaskNumber.CoordinatorEndpoint),
            EndpointWithOpenInternetCode = Code(AppliedTaskNumber.CoordinatorEndpointWithOpenInternet),
            ClientForLinuxCode = Code(AppliedTaskNumber.ClientForLinux),
            MobileCode = Code(AppliedTaskNumber.ClientIOS);

        /// <summary>
        /// Номер сети (N) и идентификатор шлюза (L) в файле шлюза.
        /// </summary>
        private static readonly Regex GatewayRegex = new Regex("(?s)N\\s+(?<NetNumber>\\d+).*?L\\s+(?<ServerId>\\d+)", RegexOptions.Compiled);

        private readonly HashSet<string> currentInvalidFields;

        private readonly HashSet<string> previousInvalidFields;

        /// <summary>
        /// Строки файла сетевых узлов текущего и предыдущего импорта (идентификатор узла продублирован в поле Id_NO).
        /// </summary>
        protected readonly List<IDictionary<string, string>> newNetworkNodes, prevNetworkNodes;

        /// <summary>
        /// Идентификаторы оконечных узлов импорта, которые в БД описаны как Endpoint.
        /// </summary>
        protected readonly HashSet<string> workstationToEndpointSet;

        /// <summary>
        /// Инициализирует анализатор.
        /// </summary>
        /// <param name="deltaContainer">Контейнер данных импорта</param>
        /// <param name="operationCache">Кэш операций импорта</param>
        /// <param name="currentErrorData">Ошибки текущего импорта</param>
        /// <param name="previousErrorData">Ошибки предыдущего импорта</param>
        protected ImportEntityAnalyzerBase(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache,
            IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData)
        {
            DeltaContainer = deltaContainer;
            OperationCache = operationCache;
            OperationFactory = new OperationFactory();
            currentInvalidFields = GetInvalidFields(currentErrorData);
            previousInvalidFields = GetInvalidFields(previousErrorData);

            var gateway = DeltaContainer[ImportFileType.Gateway];
            TrustedGateway = ParseGateway(gateway.GetCurrentStreamContent());
            PreviousTrustedGateway = ParseGateway(gateway.GetPreviousStreamContent());
            NccInnerNetworkIdentifier = GetAllLinesForCurrentFile(ImportFileType.BanClir)
                .Where(x => x["Id_App"] == NccCode).Select(x => x["Id_NO"]).FirstOrDefault();

            newNetworkNodes = WithNodeIdentifier(GetAllLinesForCurrentFile(ImportFileType.NetworkNode));
            prevNetworkNodes = WithNodeIdentifier(GetAllLinesForPreviousFile(ImportFileType.NetworkNode));
            workstationToEndpointSet = OperationCache.GetWorkstationToEndpointSet(GetCurrentEndpointIdentifiers());
        }

        /// <summary>
        /// Контейнер данных импорта.
        /// </summary>
        protected IImportDeltaContainer DeltaContainer { get; private set; }

        /// <summary>
        /// Кэш операций импорта.
        /// </summary>
        protected IImportOperationCache OperationCache { get; private set; }

        /// <summary>
        /// Фабрика операций.
        /// </summary>
        protected OperationFactory OperationFactory { get; private set; }

        /// <summary>
        /// Шлюз доверенной сети из текущего импорта: номер сети, идентификатор шлюза и его внутрисетевой идентификатор.
        /// </summary>
        protected Tuple<int, int, string> TrustedGateway { get; private set; }

        /// <summary>
        /// Шлюз доверенной сети из предыдущего импорта (null, если его не было).
        /// </summary>
        protected Tuple<int, int, string> PreviousTrustedGateway { get; private set; }

        /// <summary>
        /// Внутрисетевой идентификатор узла с задачей НЦУ в доверенной сети.
        /// </summary>
        protected string NccInnerNetworkIdentifier { get; private set; }

        /// <summary>
        /// Осуществляет анализ данных импорта и создает набор операций для обновления данных конечной модели.
        /// </summary>
        public abstract IOperationContainer Analyze();

        protected IEnumerable<IDictionary<string, string>> GetAllLinesForCurrentFile(ImportFileType fileType)
        {
            return DeltaContainer[fileType].GetAllLinesForCurrentFile();
        }

        protected IEnumerable<IDictionary<string, string>> GetAllLinesForPreviousFile(ImportFileType fileType)
        {
            return DeltaContainer[fileType].GetAllLinesForPreviousFile();
        }

        /// <summary>
        /// Добавленные строки без строк объектов с ошибками текущего импорта.
        /// </summary>
        protected IEnumerable<IDictionary<string, string>> GetFilteredAddedLines(ImportFileType fileType)
        {
            return Filter(DeltaContainer[fileType].GetAddedLines(), currentInvalidFields);
        }

        /// <summary>
        /// Удалённые строки без строк объектов с ошибками предыдущего импорта (они не были разнесены).
        /// </summary>
        protected IEnumerable<IDictionary<string, string>> GetFilteredDeletedLines(ImportFileType fileType)
        {
            return Filter(DeltaContainer[fileType].GetDeletedLines(), previousInvalidFields);
        }

        /// <summary>
        /// Строки текущего импорта без строк объектов с ошибками.
        /// </summary>
        protected IEnumerable<IDictionary<string, string>> GetFilteredCurrentImportData(IEnumerable<IDictionary<string, string>> lines)
        {
            return Filter(lines, currentInvalidFields);
        }

        /// <summary>
        /// Условие отбора строк файла сетевых узлов по типу узла (S, G, A).
        /// </summary>
        protected static Func<IDictionary<string, string>, bool> NodeByType(string type)
        {
            return line => line["Type"] == type;
        }

        /// <summary>
        /// Проверяет, есть ли узел из строки файла сетевых узлов в БД.
        /// </summary>
        protected bool ExistsInDB(IDictionary<string, string> line)
        {
            return OperationCache.GetNetworkNodeFromDbCache(line["Ident_2"]) != null;
        }

        /// <summary>
        /// Признак наличия предыдущего обработанного импорта.
        /// </summary>
        protected bool HasPreviousImport()
        {
            return DeltaContainer.PrevFilesHashes.Any();
        }

        /// <summary>
        /// Возвращает id операции координатора узла по сетевому адресу узла (N_Address_8):
        /// адрес координатора совпадает с адресом узла без номера на координаторе.
        /// </summary>
        protected Guid GetCoordinatorFromNetworkAddress(string networkAddress)
        {
            return OperationCache.GetNetworkNodeByNetworkAddress(networkAddress.Substring(0, 12) + "0000");
        }

        /// <summary>
        /// Идентификаторы узлов текущего импорта, зарегистрированных в задаче оконечного узла.
        /// </summary>
        protected HashSet<string> GetCurrentEndpointIdentifiers()
        {
            var identifiers = OperationCache.GetCurrentEndpointIdentifiers();
            if (identifiers == null)
            {
                OperationCache.SetCurrentEndpointIdentifiers(new HashSet<string>(GetAllLinesForCurrentFile(ImportFileType.BanClir)
                    .Where(x => x["Id_App"] == EndpointCode || x["Id_App"] == EndpointWithOpenInternetCode)
                    .Select(x => x["Id_NO"])));
                identifiers = OperationCache.GetCurrentEndpointIdentifiers();
            }

            return identifiers;
        }

        private static string Code(AppliedTaskNumber task)
        {
            return ((int)task).ToString("X4");
        }

        private static Tuple<int, int, string> ParseGateway(string content)
        {
            var match = GatewayRegex.Match(content ?? string.Empty);
            if (!match.Success)
            {
                return null;
            }

            int networkNumber = int.Parse(match.Groups["NetNumber"].Value);
            int gatewayId = int.Parse(match.Groups["ServerId"].Value);
            return Tuple.Create(networkNumber, gatewayId, string.Format("{0:X4}{1:X4}", networkNumber, gatewayId));
        }

        private static List<IDictionary<string, string>> WithNodeIdentifier(IEnumerable<IDictionary<string, string>> lines)
        {
            return lines.Select(line => (IDictionary<string, string>)new Dictionary<string, string>(line) { ["Id_NO"] = line["Ident_2"] }).ToList();
        }

        /// <summary>
        /// Поля строк, ссылающиеся на объекты с ошибками: "поле:идентификатор".
        /// </summary>
        private static HashSet<string> GetInvalidFields(IEnumerable<ImportErrorDescription> errors)
        {
            var result = new HashSet<string>();
            foreach (var error in (errors ?? Enumerable.Empty<ImportErrorDescription>()).Where(x => x.ObjectData != null))
            {
                string identifier;
                if (error.ObjectData.TryGetValue("CollectiveTypeIdentifier", out identifier))
                {
                    result.Add("Id_UG:" + identifier);
                }
                else if (error.ObjectData.TryGetValue("InnerNetworkIdentifier", out identifier))
                {
                    foreach (var field in error.ObjectType == DomainModel.User ? new[] { "Id_Abn" } : new[] { "Id_NO", "Ident_2", "IdElement" })
                    {
                        result.Add(field + ":" + identifier);
                    }
                }
            }

            return result;
        }

        private static IEnumerable<IDictionary<string, string>> Filter(IEnumerable<IDictionary<string, string>> lines, HashSet<string> invalidFields)
        {
            return invalidFields.Count == 0 ? lines : lines.Where(line => !line.Any(field => invalidFields.Contains(field.Key + ":" + field.Value)));
        }
    }
}
