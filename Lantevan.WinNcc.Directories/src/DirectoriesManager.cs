/*
 * Builds directory files and hands them to INodeInformationService for storage.
 * CreateCommonDictionaries builds network-wide files: a node-name file always, and an NMATRIX file
 * when the repository reports a positive count for the NMatrix task numbers. CreateDirectories
 * asks GetDictionaries for a node's file list, generates each file in list order, and saves the
 * set only if every file succeeds. The injected builders are kept for the manager's lifetime and
 * reused for every node it processes. ApnCrgFile must stay last in the list, because its Generate
 * reads the names and values of files generated before it.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories.DataFormation;
using Lantevan.WinNcc.Directories.Files;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Licensing;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    ///     Класс отвечает за генерацию файлов для доставки на рабочие места.
    /// </summary>
    public class DirectoriesManager : IDisposable
    {
        #region Private fields

        /// <summary>
        /// Each builder is passed to the matching file object in GetDictionaries, so one builder
        /// instance serves every node.
        /// </summary>
        private readonly ApaBuilder apaBuilder;
        private readonly ApcBuilder apcBuilder;
        private readonly ApiBuilder apiBuilder;
        private readonly ApnBuilder apnBuilder;
        private readonly ApsBuilder apsBuilder;
        private readonly ApuBuilder apuBuilder;
        private readonly DnsBuilder dnsBuilder;
        private readonly ExtNetBuilder extNetBuilder;
        private readonly NodeMapGraph graphForNodeMap;
        private readonly IpLirBuilder ipLirBuilder;
        private readonly DrametecXmlBuilder drametecXmlBuilder;
        /// <summary>
        /// Passed to every NMatrixDatFile and NodeMapFile this manager creates.
        /// </summary>
        private readonly int networkId;
        private readonly INodeInformationService nodeInformationService;
        private readonly NodeXnwBuilder xnwBuilder;

        #endregion Private fields

        #region Constructors

        /// <summary>
        ///     Создаем новый экземпляр класса <see cref="DirectoriesManager" />.
        /// </summary>
        /// <param name="service">Внешний сервис, предоставляющий информацию об агенте.</param>
        /// <param name="ipLirBuilder">Построитель записей для файла IPLIR.ADR.</param>
        /// <param name="extNetBuilder">Построитель записей для файла EXTNET.TXT.</param>
        /// <param name="xnwBuilder">Построитель XNW.</param>
        /// <param name="apnBuilder">Построитель APN.</param>
        /// <param name="graphForNodeMap">Граф.</param>
        /// <param name="apaBuilder">Построитель записей для файла APA.TXT.</param>
        /// <param name="apuBuilder">Построитель записей для файла APU.TXT.</param>
        /// <param name="apcBuilder">Построитель записей для файла APC.TXT.</param>
        /// <param name="apsBuilder">Построитель записей для файла APS.TXT.</param>
        /// <param name="dnsBuilder">Построитель записей для файла DNS.TXT.</param>
        /// <param name="apiBuilder">Построитель записей для файла API.TXT.</param>
        /// <param name="drametecXmlBuilder">Построитель записей для файла DRAMETEC.XML.</param>
        /// <param name="networkId">Идентификатор сети.</param>
        public DirectoriesManager(INodeInformationService service, IpLirBuilder ipLirBuilder, NodeXnwBuilder xnwBuilder,
            ApnBuilder apnBuilder, NodeMapGraph graphForNodeMap, ApaBuilder apaBuilder, ApuBuilder apuBuilder,
            ApcBuilder apcBuilder, ApsBuilder apsBuilder, DnsBuilder dnsBuilder, ApiBuilder apiBuilder,
            DrametecXmlBuilder drametecXmlBuilder, int networkId, ExtNetBuilder extNetBuilder)
        {
            this.graphForNodeMap = graphForNodeMap;
            this.apuBuilder = apuBuilder;
            this.ipLirBuilder = ipLirBuilder;
            nodeInformationService = service;
            this.apaBuilder = apaBuilder;
            this.xnwBuilder = xnwBuilder;
            this.apnBuilder = apnBuilder;
            this.apcBuilder = apcBuilder;
            this.apsBuilder = apsBuilder;
            this.apiBuilder = apiBuilder;
            this.drametecXmlBuilder = drametecXmlBuilder;
            this.dnsBuilder = dnsBuilder;
            this.networkId = networkId;
            this.extNetBuilder = extNetBuilder;
        }
        #endregion Constructors

        #region Public methods

        /// <summary>
        /// Returns whatever SaveCommonDictionaries returns. Every file is generated for all nodes
        /// before anything is saved.
        /// </summary>
        public bool CreateCommonDictionaries(IEnumerable<int> nodeIds, IEntityRepository repository)
        {
            var nodeNameDocFile = new NodeNameDocFile();
            nodeNameDocFile.GenerateForAllNodes();
            List<AafRecord> records = new List<AafRecord> {nodeNameDocFile};
            // The enum values are converted to their integer codes for the repository call.
            int[] appliedTaskNumbers =
                GetAppliedTasksForNMatrix().Select(x => (int) x).ToArray();
            // The NMATRIX file is added only when this count for the given node ids is positive;
            // otherwise only the node-name file is saved.
            if (repository.GetCoordinatorsCountExceptRoles(nodeIds, appliedTaskNumbers ) > 0)
            {
                var nmatrixdatFile = new NMatrixDatFile(new NMatrixBuilder(), networkId);
                nmatrixdatFile.GenerateForAllNodes();
                records.Add(nmatrixdatFile);

            }
            return nodeInformationService.SaveCommonDictionaries(records, repository);
        }


        /// <summary>
        ///     Создает справочники для указанного узла и сохраняет в БД.
        /// </summary>
        /// <param name="node">Узел сети, для которого нужно создать справочники.</param>
        /// <param name="repository">Репозиторий, предоставляющий данные о агентах ТРАНЗИТ.</param>
        public void CreateDirectories(NetworkNode node, IEntityRepository repository)
        {
            // The list is rebuilt on every call, so file objects are never shared between nodes.
            List<AafRecord> fileRecords = GetDictionaries(node, repository);

            foreach (AafRecord record in fileRecords)
            {
                // Any failure is logged and rethrown. The remaining files are then skipped and
                // nothing is saved for this node.
                try
                {
                    record.Generate(node);
                    WinNccLogger.WriteDebug(string.Format("Создан справочник {0} для узла с id={1}", record.DictionaryType, node.Id), "Dictionary");
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "Dictionary");
                    // A bare throw keeps the original stack trace.
                    throw;
                }
            }
            // Runs only after every file has generated, so the saved set is always complete for
            // the node.
            nodeInformationService.SaveDictionariesForNode(node, fileRecords, repository);
            WinNccLogger.WriteDebug(string.Format("Справочники для узла с id={0} сохранены в БД", node.Id), "Dictionary");
        }

        /// <summary>
        /// Освобождает ресурсы.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion

        #region Priavte methods


        /// <summary>
        /// ConfigXmlFile is added for a node only when it registers this single task.
        /// </summary>
        private static AppliedTaskNumber[] GetAppliedTasksForConfigXml()
        {
            return new[] {AppliedTaskNumber.ServerRemoteAdministration};
        }

        /// <summary>
        /// A node registering any of these tasks gets the XML file built by drametecXmlBuilder.
        /// </summary>
        private static AppliedTaskNumber[] GetAppliedTasksForDrametecXml()
        {
            return new[]
            {
                AppliedTaskNumber.LectorNtp,
                AppliedTaskNumber.LookUpTableNtp,
                AppliedTaskNumber.SignServer,
                AppliedTaskNumber.DocServer,
                AppliedTaskNumber.DocServerSocks,
                AppliedTaskNumber.PacketSwitchSocks,
                AppliedTaskNumber.CryptoServer,
                AppliedTaskNumber.KrippServerKasko,
                AppliedTaskNumber.KripConverterServer,
                AppliedTaskNumber.StmpGate,
                AppliedTaskNumber.ReceiptServer
            };
        }

        /// <summary>
        /// Used twice: as the task filter for the common NMATRIX count, and as the per-node test in
        /// GetDictionaries. Changing the list affects both.
        /// </summary>
        private static AppliedTaskNumber[] GetAppliedTasksForNMatrix()
        {
            return new[]
                   {
                       AppliedTaskNumber.ExtNetServer,
                       AppliedTaskNumber.IntraNetGrKantor,
                       AppliedTaskNumber.IntraNetGrReg,
                       AppliedTaskNumber.IntraNetGrOno,
                       AppliedTaskNumber.IntraNetGrOf,
                       AppliedTaskNumber.IntraNetGrFt,
                       AppliedTaskNumber.IntraNetGr,
                       AppliedTaskNumber.IntraNetGrPk,
                       AppliedTaskNumber.IntraNetGrVi
                   };
        }

        /// <summary>
        /// Возвращает набор файлов для узла сети.
        /// </summary>
        /// <param name="node">Узел сети.</param>
        /// <param name="repository">Репозиторий объектов модели.</param>
        /// <returns>Набор файлов справочников.</returns>
        private List<AafRecord> GetDictionaries(NetworkNode node, IEntityRepository repository)
        {
            // These eleven files are added for every node, in this order, ahead of the
            // task-dependent ones.
            var result = new List<AafRecord>();
            result.Add(new ApiTxtFile(apiBuilder));
            result.Add(new DnsTxtFile(dnsBuilder));
            result.Add(new ApnTxtFile(apnBuilder));
            result.Add(new ApuTxtFile(apuBuilder));
            result.Add(new ApaTxtFile(apaBuilder));
            result.Add(new ApcTxtFile(apcBuilder));
            result.Add(new AplTxtFile());
            result.Add(new ApsTxtFile(apsBuilder));
            result.Add(new NodeTunFile(new NodeTunBuilder()));
            result.Add(new ExtNetTxtFile(extNetBuilder));
            result.Add(new IplirAddrTxtFile(ipLirBuilder));
            // The license generator comes from the service locator on every call, together with
            // the repository's Basic-group task numbers.
            result.Add(new ZalvodorReFile(ServiceLocator.Current.Resolve<ILicenseGenerator>(),
                                         repository.GetAppliedTaskNumbersByAppliedTaskGroup(
                                             AppliedTaskGroup.Basic)));
            // Each task-dependent file costs one repository query through IsFileNecessary.
            if (IsFileNecessary(node.Id, GetAppliedTasksForDrametecXml(), repository))
            {
                result.Add(new DrametecXmlFile(drametecXmlBuilder));
            }
            if (IsFileNecessary(node.Id, GetAppliedTasksForConfigXml(), repository))
            {
                result.Add(new ConfigXmlFile());
            }
            // Besides the network-wide NMATRIX file from CreateCommonDictionaries, a node with an
            // NMatrix task also gets its own copy.
            if (IsFileNecessary(node.Id, GetAppliedTasksForNMatrix(), repository))
            {
                result.Add(new NMatrixDatFile(new NMatrixBuilder(), networkId));
            }
            // Only coordinators get the node map and XNW files.
            if (node is Coordinator)
            {
                result.Add(new NodeMapFile(graphForNodeMap, new NodeMapBuilder(), networkId));
                result.Add(new NodeXNWFile(xnwBuilder));
            }
            // Must be added last. The constructor snapshots the list as it stands, excluding
            // itself, and CreateDirectories generates files in list order, so every listed file is
            // generated before the CRG file reads them.
            result.Add(new ApnCrgFile(result, node));
            return result;
        }


        /// <summary>
        /// Определяет необходимость формирования нужного файла для указанного узла сети.
        /// </summary>
        /// <param name="networkNodeId">Идентификатор узла сети.</param>
        /// <param name="taskNumbers">Номера задач.</param>
        /// <param name="repository">Репозиторий объектов модели.</param>
        /// <returns>Признак необходимости формирования файла.</returns>
        private bool IsFileNecessary(int networkNodeId, IEnumerable<AppliedTaskNumber> taskNumbers, IEntityRepository repository)
        {
            // Looks for any task registration on the node whose AppliedTaskCode is one of
            // taskNumbers. Any returns as soon as one match is found.
            var query = new QueryObject(DomainModel.AppliedTaskRegistration);
            query.Filters.AddProperty("AppliedTaskCode", taskNumbers, FilterOperator.In);
            query.Filters["NetworkNode"] = networkNodeId;
            return repository.GetEntityObjectsByQuery(query).Cast<AppliedTaskRegistration>().Any();
        }

        #endregion
    }
}
