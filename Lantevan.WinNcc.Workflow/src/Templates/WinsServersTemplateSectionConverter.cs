using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate;

namespace Lantevan.WinNcc.Workflow.Templates
{
    /// <summary>
    /// Конвертирует секцию шаблона со списком WINS-серверов в список операций.
    /// </summary>
    internal class WinsServersTemplateSectionConverter : TemplateSectionConverter
    {
        private readonly TemplateContainer template;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="WinsServersTemplateSectionConverter"/>.
        /// </summary>
        /// <param name="section">Секция шаблона со списком WINS-серверов</param>
        /// <param name="template">Шаблон системы</param>
        /// <param name="repository">Репозиторий</param>
        public WinsServersTemplateSectionConverter(TemplateSection section, TemplateContainer template, IEntityRepository repository)
            : base(section, repository)
        {
            this.template = template;
        }

        /// <summary>
        /// Возвращает список операций на основе секции шаблона.
        /// </summary>
        /// <param name="networkNodes">Список сетевых узлов</param>
        /// <returns>Список операций</returns>
        public override IEnumerable<IOperation> GetOperations(IEnumerable<NetworkNode> networkNodes)
        {
            var operations = new List<OperationBase>();
            var nodeOperations = networkNodes.Select(x => CreateRetrieveOperation(x.Id, DomainModel.NetworkNode)).ToList();
            nodeOperations.ForEach(x => operations.Add(x));
            var winsServerOperations = template.WinsServers.Select(x => CreateRetrieveOperation(x.Id, DomainModel.WinsServer)).ToList();
            winsServerOperations.ForEach(x => operations.Add(x));
            // Node and server retrievals are added before any assign step. For example, 2 nodes
            // and 3 servers give 2 + 3 + 2 = 7 operations.
            foreach (var networkNodeOperation in nodeOperations)
            {
                var operation = new OperationBase(DomainModel.WinsServer, OperationMode.Update, "WinsServers");
                // This refers to the node's retrieve operation by its Id, so that retrieve
                // operation must stay in the returned list.
                operation.OperationData.Add("NetworkNode", networkNodeOperation.Id);
                // Every node operation gets the same list object of server retrieve operations,
                // not server ids, so changing that list after this point affects every node
                // operation.
                operation.OperationData.Add("WinsServer", winsServerOperations);
                // With no servers in the template, RemoveOldData still goes out together with an
                // empty server list.
                operation.OperationData.Add("RemoveOldData", Section.RemoveOldData);
                operations.Add(operation);
            }

            return operations;
        }
    }
}
